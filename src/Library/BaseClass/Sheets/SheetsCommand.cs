using RenlaTo.Commands.GoogleWorkspace.Properties;
using RenlaTo.Core.Attributes.PropertyAttributes;
using RenlaTo.Core.Command;
using RenlaTo.Core.Enums;
using RenlaTo.Core.Interfaces;
using RenlaTo.Core.Model.ApplicationModel;

namespace RenlaTo.Commands.GoogleWorkspace.Library.BaseClass.Sheets
{
    /// <summary>
    /// Base of the Sheets commands: the Sheets instance and the sheet they work on.
    /// </summary>
    [Serializable]
    public abstract class SheetsCommand : ScriptCommand
    {
        [Required]
        [DisplayName("Sheets Instance Name")]
        [Description("Enter the unique instance that was specified in the **Create Session** command.")]
        [SampleUsage("MySheetsInstance")]
        [Remarks("Failure to enter the correct instance or failure to first call the **Create Session** command will cause an error.")]
        [Editor("VariableHelper", typeof(UIHelperType))]
        [CompatibleTypes(new Type[] { typeof(OBAppInstance) })]
        public string v_InstanceName { get; set; }

        [Required]
        [DisplayName("Sheet Name")]
        [Description("Enter the name of the Sheet within the Spreadsheet.")]
        [SampleUsage("\"Sheet1\" || vSheetName")]
        [Remarks("")]
        [Editor("VariableHelper", typeof(UIHelperType))]
        [CompatibleTypes(new Type[] { typeof(string) })]
        public string v_SheetName { get; set; }

        public SheetsCommand()
        {
            CommandIcon = Resources.command_sheets;
        }

        public override void Render(IfrmCommandEditor editor, ICommandControls commandControls)
        {
            base.Render(editor, commandControls);
            commandControls.CreateDefaultInputGroupFor(nameof(v_InstanceName), this, editor);
            commandControls.CreateDefaultInputGroupFor(nameof(v_SheetName), this, editor);
        }
    }
}
