// Stand-in for the RenlaTo SDK: the running engine as commands see it, holding the named variables.
using System.Collections.Generic;

namespace RenlaTo.Core.Interfaces
{
    public interface IAutomationEngineInstance
    {
        /// <summary>The variables by name; names are case-sensitive.</summary>
        Dictionary<string, object> Variables { get; }

        bool VariableExists(string name);

        /// <summary>Throws an Exception naming the variable when there is none by that name.</summary>
        object GetVariableValue(string name);

        /// <summary>Creates the variable or overwrites its value.</summary>
        void SetVariableValue(string name, object value);
    }
}
