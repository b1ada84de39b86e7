using RenlaTo.Core.Attributes.PropertyAttributes;
using RenlaTo.Core.Enums;
using RenlaTo.Core.Interfaces;

namespace RenlaTo.Commands.GoogleWorkspace.Library.BaseClass.Sheets
{
    /// <summary>
    /// Base of the Sheets commands that work on one cell.
    /// </summary>
    [Serializable]
    public abstract class SheetsCellCommand : SheetsCommand
    {
        [Required]
        [DisplayName("Cell Location")]
        [Description("Enter the location of the cell.")]
        [SampleUsage("\"A1\" || vCellLocation")]
        [Remarks("")]
        [Editor("VariableHelper", typeof(UIHelperType))]
        [CompatibleTypes(new Type[] { typeof(string) })]
        public string v_CellLocation { get; set; }

        public override void Render(IfrmCommandEditor editor, ICommandControls commandControls)
        {
            base.Render(editor, commandControls);
            commandControls.CreateDefaultInputGroupFor(nameof(v_CellLocation), this, editor);
        }
    }
}
