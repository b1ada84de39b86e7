/*
 * A workflow command that reads one spreadsheet cell. At run time it resolves the Sheets instance
 * stored in an engine variable and refetches the spreadsheet by id. It then builds an A1 range
 * from the evaluated sheet name and cell location, reads that range row by row through
 * SheetsHelper.GetValuesRequest, and writes the first value to the output variable. The properties
 * hold expressions, which are evaluated only in RunCommand.
 */
using Google.Apis.Sheets.v4;
using RenlaTo.Commands.GoogleWorkspace.Library;
using RenlaTo.Commands.GoogleWorkspace.Library.BaseClass.Sheets;
using RenlaTo.Core.Attributes.PropertyAttributes;
using RenlaTo.Core.Command;
using RenlaTo.Core.Enums;
using RenlaTo.Core.Interfaces;
using RenlaTo.Core.Model.ApplicationModel;
using RenlaTo.Core.Utilities.CommonUtilities;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace RenlaTo.Commands.GoogleWorkspace.Sheets.Cell
{
    /// <summary>
    /// Reads one cell and stores its text, as the service returns it, in a text variable.
    /// </summary>
    [Serializable]
    [Category("Google Workspace Commands\\Sheets\\Cell")]
    [Description("This command gets text from a specific cell in an Sheets Sheet.")]
    public class SheetsGetCellCommand : SheetsCellCommand
    {
        [Required]
        [Editable(false)]
        [DisplayName("Output Cell Value Variable")]
        [Description("Create a new variable or select a variable from the list.")]
        [SampleUsage("vUserVariable")]
        [Remarks("New variables/arguments may be instantiated by utilizing the Ctrl+K/Ctrl+J shortcuts.")]
        [CompatibleTypes(new Type[] { typeof(string) })]
        public string v_OutputUserVariableName { get; set; }

        public SheetsGetCellCommand()
        {
            CommandName = "SheetsGetCellCommand";
            SelectionName = "Sheets Get Cell";
            CommandEnabled = true;
        }

        public async override Task RunCommand(object sender)
        {
            var engine = (IAutomationEngineInstance)sender;

            // The instance variable must hold an OBAppInstance whose Value is an OBSheetsInstance;
            // any other object makes the casts throw InvalidCastException.
            var instance = (OBSheetsInstance)((OBAppInstance)await v_InstanceName.EvaluateCode(engine)).Value;
            var googleSpreadsheet = instance.Service.Spreadsheets.Get(instance.GoogleSpreadsheet.SpreadsheetId).Execute();

            var sheetName = (string)await v_SheetName.EvaluateCode(engine);
            var cellLocation = (string)await v_CellLocation.EvaluateCode(engine);
            // The sheet name and cell are joined without quoting, so "Sheet1" and "B2" give
            // "Sheet1!B2".
            var range = sheetName + "!" + cellLocation;

            // ROWS puts each row in its own inner list, so for a range such as "B2:C3" the first
            // entry of the first list is B2, and every other value is dropped.
            var resultValueRange = SheetsHelper.GetValuesRequest(instance.Service, googleSpreadsheet.SpreadsheetId, range, SpreadsheetsResource.ValuesResource.GetRequest.MajorDimensionEnum.ROWS);
            // The first value of the answer is the cell's text; an empty cell (no values) yields an
            // empty string.
            var cleanResult = resultValueRange.Values?.FirstOrDefault()?.FirstOrDefault()?.ToString() ?? string.Empty;

            await cleanResult.SetVariableValue(engine, v_OutputUserVariableName);
        }

        public override void Render(IfrmCommandEditor editor, ICommandControls commandControls)
        {
            base.Render(editor, commandControls);
            // Adds the editor controls for the output variable after the base class has rendered
            // its own fields.
            commandControls.CreateDefaultOutputGroupFor("v_OutputUserVariableName", this, editor);
        }

        /// <summary>
        /// Shows the unevaluated expressions, so a variable appears by its name rather than its
        /// value.
        /// </summary>
        public override string GetDisplayValue()
        {
            return base.GetDisplayValue() + $" [Sheet '{v_SheetName}' - Cell '{v_CellLocation}' - Store Cell Value in '{v_OutputUserVariableName}' - Instance Name '{v_InstanceName}']";
        }
    }
}
