// Stand-in for the RenlaTo SDK: the base class of every automation command.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using RenlaTo.Core.Interfaces;

namespace RenlaTo.Core.Command
{
    [Serializable]
    public abstract class ScriptCommand
    {
        [NonSerialized] private List<Control> _renderedControls = new List<Control>();
        [NonSerialized] private Dictionary<string, List<Control>> _controlGroups = new Dictionary<string, List<Control>>();

        public string CommandName { get; set; }
        public string SelectionName { get; set; }
        public bool CommandEnabled { get; set; }
        public Image CommandIcon { get; set; }

        /// <summary>True once the editor has rendered this command's controls.</summary>
        public bool HasRendered { get; set; }

        /// <summary>Every control rendered for this command, in the order it was created.</summary>
        public List<Control> RenderedControls => _renderedControls ?? (_renderedControls = new List<Control>());

        /// <summary>Runs the command; sender is the IAutomationEngineInstance. The base does nothing.</summary>
        public virtual async Task RunCommand(object sender)
        {
        }

        /// <summary>Creates the command's input controls through commandControls. The base renders nothing.</summary>
        public virtual void Render(IfrmCommandEditor editor, ICommandControls commandControls)
        {
        }

        /// <summary>Called by the editor after rendering, once the controls exist.</summary>
        public virtual void Shown()
        {
        }

        /// <summary>The line that shows the command in a script; the base gives the SelectionName.</summary>
        public virtual string GetDisplayValue()
        {
            return SelectionName;
        }

        /// <summary>Shows every control of the properties in show and hides those in hide; either may be null.
        /// Names with no rendered controls are ignored.</summary>
        public void SwapControls(string[] show, string[] hide)
        {
            SetGroupsVisible(hide, false);
            SetGroupsVisible(show, true);
        }

        /// <summary>Records the controls rendered for a property, for RenderedControls and SwapControls.</summary>
        public void AddRenderedControls(string propertyName, IEnumerable<Control> controls)
        {
            if (!ControlGroups.TryGetValue(propertyName, out var group))
                ControlGroups[propertyName] = group = new List<Control>();
            foreach (var control in controls)
            {
                group.Add(control);
                RenderedControls.Add(control);
            }
        }

        /// <summary>Forgets the rendered controls, before the command is rendered again.</summary>
        public void ClearRenderedControls()
        {
            RenderedControls.Clear();
            ControlGroups.Clear();
            HasRendered = false;
        }

        private Dictionary<string, List<Control>> ControlGroups => _controlGroups ?? (_controlGroups = new Dictionary<string, List<Control>>());

        private void SetGroupsVisible(string[] propertyNames, bool visible)
        {
            if (propertyNames == null)
                return;
            foreach (var name in propertyNames)
                if (name != null && ControlGroups.TryGetValue(name, out var group))
                    foreach (var control in group)
                        control.Visible = visible;
        }
    }
}
