/*
 * A workflow command that writes one text value into a spreadsheet cell. It resolves the Sheets
 * instance from an engine variable, refetches the spreadsheet by id, and evaluates the sheet name,
 * text and cell location. It then sends a values update for the A1 range "sheet!cell". Only the
 * update call is awaited asynchronously; the spreadsheet fetch blocks.
 */
using Google.Apis.Sheets.v4;
using Google.Apis.Sheets.v4.Data;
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
    [Serializable]
    [Category("Google Workspace Commands\\Sheets\\Cell")]
    [Description("This command sets the value of a specific cell in an Sheets Sheet.")]
    public class SheetsWriteCellCommand : SheetsCellCommand
    {
        [Required]
        [DisplayName("Cell Value")]
        [Description("Enter the text value that will be set in the cell.")]
        [SampleUsage("\"Hello World\" || vText")]
        [Remarks("")]
        [Editor("VariableHelper", typeof(UIHelperType))]
        [CompatibleTypes(new Type[] { typeof(string) })]
        public string v_TextToSet { get; set; }

        public SheetsWriteCellCommand()
        {
            CommandName = "SheetsWriteCellCommand";
            SelectionName = "Sheets Write Cell";
            CommandEnabled = true;
        }

        public async override Task RunCommand(object sender)
        {
            var engine = (IAutomationEngineInstance)sender;

            // Any value other than an OBAppInstance wrapping an OBSheetsInstance makes the casts
            // throw InvalidCastException.
            var instance = (OBSheetsInstance)((OBAppInstance)await v_InstanceName.EvaluateCode(engine)).Value;
            var googleSpreadsheet = instance.Service.Spreadsheets.Get(instance.GoogleSpreadsheet.SpreadsheetId).Execute();

            var sheetName = (string)await v_SheetName.EvaluateCode(engine);
            var textToSet = (string)await v_TextToSet.EvaluateCode(engine);
            var cellLocation = (string)await v_CellLocation.EvaluateCode(engine);
            var range = sheetName + "!" + cellLocation;
            // The value is sent as a grid of one row and one column, so for a location that spans
            // several cells only the top-left cell receives it.
            var body = new ValueRange()
            {
                Values = new List<IList<object>>() { new List<object>() { textToSet } }
            };

            var updateRequest = instance.Service.Spreadsheets.Values.Update(body, googleSpreadsheet.SpreadsheetId, range);
            // USER_ENTERED makes the service parse the text as if it were typed into the sheet, so
            // "=A1+1" is stored as a formula and "42" as a number rather than as literal text.
            updateRequest.ValueInputOption = SpreadsheetsResource.ValuesResource.UpdateRequest.ValueInputOptionEnum.USERENTERED;
            await updateRequest.ExecuteAsync();
        }

        public override void Render(IfrmCommandEditor editor, ICommandControls commandControls)
        {
            base.Render(editor, commandControls);
            // Adds the input control for the cell value after the base class has rendered the
            // sheet, cell and instance fields.
            commandControls.CreateDefaultInputGroupFor("v_TextToSet", this, editor);
        }

        public override string GetDisplayValue()
        {
            // Shows the raw expressions, not their evaluated values.
            return base.GetDisplayValue() + $" [Sheet '{v_SheetName}' - Cell '{v_CellLocation}' - Cell Value '{v_TextToSet}' - Instance Name '{v_InstanceName}']";
        }
    }
}
