/*
 * Appends one text value to column A of a named sheet, in the row just below the last row that
 * column A reports. RunCommand first evaluates the instance, sheet name and value against the
 * engine. It then reads column A to count its rows, builds the target cell address from that
 * count, and sends an append request that inserts a row. Render adds the value input to the base
 * editor controls, and GetDisplayValue summarises the settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using Google.Apis.Sheets.v4.Data;
using static Google.Apis.Sheets.v4.SpreadsheetsResource.ValuesResource;
using RenlaTo.Commands.GoogleWorkspace.Library;
using RenlaTo.Commands.GoogleWorkspace.Library.BaseClass.Sheets;
using RenlaTo.Core.Attributes.PropertyAttributes;
using RenlaTo.Core.Interfaces;
using RenlaTo.Core.Model.ApplicationModel;
using RenlaTo.Core.Utilities.CommonUtilities;
using RenlaTo.Core.Enums;

namespace RenlaTo.Commands.GoogleWorkspace.Sheets.Cell
{
    [Serializable]
    [Category("Google Workspace Commands\\Sheets\\Cell")]
    [Description("This command appends a cell to the first column after the last row in an Sheets Sheet.")]
    public class SheetsAppendCellCommand : SheetsCommand
    {
        /// <summary>
        /// Holds an expression, not the final text; RunCommand evaluates it against the engine and
        /// casts the result to string.
        /// </summary>
        [Required]
        [DisplayName("Cell Value")]
        [Description("Enter the text value that will be set in the appended cell.")]
        [SampleUsage("\"Hello World\" || vText")]
        [Remarks("")]
        [Editor("VariableHelper", typeof(UIHelperType))]
        [CompatibleTypes(new Type[] { typeof(string) })]
        public string v_TextToSet { get; set; }

        public SheetsAppendCellCommand()
        {
            CommandName = "SheetsAppendCellCommand";
            SelectionName = "Sheets Append Cell";
            CommandEnabled = true;
        }

        public async override Task RunCommand(object sender)
        {
            var engine = (IAutomationEngineInstance)sender;

            var vSheetsInstance = (OBAppInstance)await v_InstanceName.EvaluateCode(engine);
            OBSheetsInstance sheetsInstance = (OBSheetsInstance)vSheetsInstance.Value;
            // The spreadsheet is fetched synchronously, and only its SpreadsheetId is used by the
            // requests below.
            Spreadsheet googleSpreadsheet = sheetsInstance.Service.Spreadsheets.Get(sheetsInstance.GoogleSpreadsheet.SpreadsheetId).Execute();

            //extract sheet name and text to set from user input
            string sheetName = (string)await v_SheetName.EvaluateCode(engine);
            string textToSet = (string)await v_TextToSet.EvaluateCode(engine);

            //get number of rows at sheet
            var rowCount = 0;
            // Reading "Sheet!A:A" returns column A's rows up to its last non-empty cell. A column
            // with no values returns null Values, which leaves rowCount at 0.
            var values = sheetsInstance.Service.Spreadsheets.Values.Get(googleSpreadsheet.SpreadsheetId, sheetName + "!A:A").Execute().Values;
            if (values != null)
            {
                rowCount = values.Count;
            }

            // Example: if column A has values in rows 1 to 5, rowCount is 5 and the range is
            // "Sheet1!A6". An empty column gives "Sheet1!A1".
            var range = sheetName + "!A" + (rowCount + 1).ToString();
            var valueRange = new List<IList<object>>();
            IList<object> userInput = new List<object>
            {
                textToSet
            };
            // The value range holds one row with one cell, so the request writes a single cell.
            valueRange.Add(userInput);

            AppendRequest appendRequest = sheetsInstance.Service.Spreadsheets.Values.Append(new ValueRange() { Values = valueRange }, googleSpreadsheet.SpreadsheetId, range);
            // INSERTROWS makes the API insert a new row for the data rather than overwrite cells.
            // USERENTERED parses the text as if it were typed, so "12" becomes a number and text
            // starting with "=" becomes a formula.
            appendRequest.InsertDataOption = AppendRequest.InsertDataOptionEnum.INSERTROWS;
            appendRequest.ValueInputOption = AppendRequest.ValueInputOptionEnum.USERENTERED;
            await appendRequest.ExecuteAsync();
        }

        public override void Render(IfrmCommandEditor editor, ICommandControls commandControls)
        {
            base.Render(editor, commandControls);
            commandControls.CreateDefaultInputGroupFor(nameof(v_TextToSet), this, editor);
        }

        public override string GetDisplayValue()
        {
            // Shows the stored expressions, such as "vText", not their evaluated values.
            return base.GetDisplayValue() + $" [Sheet '{v_SheetName}' - Cell Value '{v_TextToSet}' - Instance Name '{v_InstanceName}']";
        }
    }
}
