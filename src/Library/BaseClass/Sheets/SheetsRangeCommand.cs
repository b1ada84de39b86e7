using RenlaTo.Core.Attributes.PropertyAttributes;
using RenlaTo.Core.Enums;
using RenlaTo.Core.Interfaces;

namespace RenlaTo.Commands.GoogleWorkspace.Library.BaseClass.Sheets
{
    /// <summary>
    /// Base of the Sheets commands that work on a range of cells.
    /// </summary>
    [Serializable]
    public abstract class SheetsRangeCommand : SheetsCommand
    {
        [Required]
        [DisplayName("Range")]
        [Description("Enter the location of the range in A1 notation.")]
        [SampleUsage("\"A1:B10\" || vRange")]
        [Remarks("")]
        [Editor("VariableHelper", typeof(UIHelperType))]
        [CompatibleTypes(new Type[] { typeof(string) })]
        public string v_Range { get; set; }

        public override void Render(IfrmCommandEditor editor, ICommandControls commandControls)
        {
            base.Render(editor, commandControls);
            commandControls.CreateDefaultInputGroupFor(nameof(v_Range), this, editor);
        }
    }
}
