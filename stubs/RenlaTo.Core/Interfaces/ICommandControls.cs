// Stand-in for the RenlaTo SDK: builds the editor controls for a command's properties.
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using RenlaTo.Core.Command;

namespace RenlaTo.Core.Interfaces
{
    public interface ICommandControls
    {
        /// <summary>A label and a text box bound to the string property, then any additional controls.</summary>
        List<Control> CreateDefaultInputGroupFor(string propertyName, ScriptCommand command, IfrmCommandEditor editor, Control[] additionalControls = null);

        /// <summary>A label and a drop-down list bound to the string property, filled from the items given
        /// (each shown and stored as its ToString()) or else from the property's SelectionOption attributes.</summary>
        List<Control> CreateDefaultDropdownGroupFor(string propertyName, ScriptCommand command, IfrmCommandEditor editor, IEnumerable items = null);

        /// <summary>A label and a text box for the name of the variable the command writes to.</summary>
        List<Control> CreateDefaultOutputGroupFor(string propertyName, ScriptCommand command, IfrmCommandEditor editor);

        /// <summary>A link label that opens each of the urls when clicked.</summary>
        LinkLabel CreateLinkLabelFor(string text, string[] urls);
    }
}
