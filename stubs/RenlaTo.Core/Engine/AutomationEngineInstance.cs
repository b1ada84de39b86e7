// Stand-in for the RenlaTo engine: holds the named variables the commands read and write.
using System;
using System.Collections.Generic;
using RenlaTo.Core.Interfaces;

namespace RenlaTo.Core.Engine
{
    public class AutomationEngineInstance : IAutomationEngineInstance
    {
        public Dictionary<string, object> Variables { get; } = new Dictionary<string, object>();

        /// <summary>Creates the variable or overwrites its value.</summary>
        public void AddVariable(string name, object value)
        {
            SetVariableValue(name, value);
        }

        public bool VariableExists(string name)
        {
            return name != null && Variables.ContainsKey(name);
        }

        public object GetVariableValue(string name)
        {
            if (!VariableExists(name))
                throw new Exception($"Variable '{name}' does not exist.");
            return Variables[name];
        }

        public void SetVariableValue(string name, object value)
        {
            if (string.IsNullOrWhiteSpace(name))
                throw new ArgumentException("A variable needs a name.", nameof(name));
            Variables[name] = value;
        }
    }
}
