using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using RenlaTo.Commands.GoogleWorkspace.Library;
using RenlaTo.Commands.GoogleWorkspace.Library.BaseClass.Sheets;
using RenlaTo.Core.Attributes.PropertyAttributes;
using RenlaTo.Core.Interfaces;
using RenlaTo.Core.Model.ApplicationModel;
using RenlaTo.Core.Utilities.CommonUtilities;
using Color = System.Drawing.Color;

namespace RenlaTo.Commands.GoogleWorkspace.Sheets.Cell
{
    /// <summary>
    /// Stores the effective background color of one cell as a System.Drawing.Color variable.
    /// </summary>
    [Serializable]
    [Category("Google Workspace Commands\\Sheets\\Cell")]
    [Description("This command gets the color from a specific cell in an Sheets Sheet.")]
    public class SheetsGetCellColorCommand : SheetsCellCommand
    {
        [Required]
        [Editable(false)]
        [DisplayName("Output Color Variable")]
        [Description("Create a new variable or select a variable from the list.")]
        [SampleUsage("vUserVariable")]
        [Remarks("New variables/arguments may be instantiated by utilizing the Ctrl+K/Ctrl+J shortcuts.")]
        [CompatibleTypes(new Type[] { typeof(Color) })]
        public string v_OutputUserVariableName { get; set; }

        public SheetsGetCellColorCommand()
        {
            CommandName = "SheetsGetCellColorCommand";
            SelectionName = "Sheets Get Cell Color";
            CommandEnabled = true;
        }

        public async override Task RunCommand(object sender)
        {
            var engine = (IAutomationEngineInstance)sender;

            var vSheetsInstance = (OBAppInstance)await v_InstanceName.EvaluateCode(engine);
            OBSheetsInstance sheetsInstance = (OBSheetsInstance)vSheetsInstance.Value;

            var spreadSheet = sheetsInstance.Service.Spreadsheets.Get(sheetsInstance.GoogleSpreadsheet.SpreadsheetId).Execute();
            string sheetName = (string)await v_SheetName.EvaluateCode(engine);
            string cell = (string)await v_CellLocation.EvaluateCode(engine);

            var request = sheetsInstance.Service.Spreadsheets.Get(spreadSheet.SpreadsheetId);
            request.Ranges = sheetName + "!" + cell;
            // Grid data is needed; without it Sheets and Data come back without cell formats.
            request.IncludeGridData = true;
            var result = request.Execute();
            // Only the first sheet, row and value are read, so a multi-cell location yields the
            // top-left cell's color.
            var color = result.Sheets[0].Data[0].RowData[0].Values[0].EffectiveFormat.BackgroundColor;

            // Missing channels become 0. The channels are cast straight to int; the API gives them
            // as fractions from 0 to 1, so 1.0 becomes 1 and anything below 1 becomes 0, not a
            // 0-255 value.
            await VariableMethods.SetVariableValue(Color.FromArgb((int)(color.Alpha.HasValue ? (int)color.Alpha.Value : 0),
                                                                  (int)(color.Red.HasValue ? (int)color.Red.Value : 0),
                                                                  (int)(color.Green.HasValue ? (int)color.Green.Value : 0),
                                                                  (int)(color.Blue.HasValue ? (int)color.Blue.Value : 0)), engine, v_OutputUserVariableName);
        }

        public override void Render(IfrmCommandEditor editor, ICommandControls commandControls)
        {
            base.Render(editor, commandControls);
            commandControls.CreateDefaultOutputGroupFor(nameof(v_OutputUserVariableName), this, editor);
        }

        public override string GetDisplayValue()
        {
            return base.GetDisplayValue() + $" [Sheet '{v_SheetName}' - Cell '{v_CellLocation}' - Store Color in '{v_OutputUserVariableName}' - Instance Name '{v_InstanceName}']";
        }
    }
}
