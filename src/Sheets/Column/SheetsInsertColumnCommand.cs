/*
 * Inserts one empty column at a lettered position in a named sheet. RunCommand evaluates the
 * instance, sheet name and column letter, then turns the letter into a column number through
 * SheetsHelper.NumberFromSheetsColumn. It builds a one-column dimension range from that number and
 * sends an InsertDimension request, which moves the existing columns from that position to the
 * right. Render adds the letter input to the base editor controls.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using Google.Apis.Sheets.v4.Data;
using RenlaTo.Commands.GoogleWorkspace.Library;
using RenlaTo.Commands.GoogleWorkspace.Library.BaseClass.Sheets;
using RenlaTo.Core.Attributes.PropertyAttributes;
using RenlaTo.Core.Interfaces;
using RenlaTo.Core.Model.ApplicationModel;
using RenlaTo.Core.Utilities.CommonUtilities;
using RenlaTo.Core.Enums;

namespace RenlaTo.Commands.GoogleWorkspace.Sheets.Column
{
    [Serializable]
    [Category("Google Workspace Commands\\Sheets\\Column")]
    [Description("This command inserts a specific column in an Sheets Sheet.")]
    public class SheetsInsertColumnCommand : SheetsCommand
    {
        /// <summary>
        /// Evaluated at run time. The result must be a column letter such as "C", since it is
        /// converted to a column number.
        /// </summary>
        [Required]
        [DisplayName("Column Letter")]
        [Description("Enter the letter of the column to be inserted.")]
        [SampleUsage("\"A\" || vColumnLetter")]
        [Remarks("")]
        [Editor("VariableHelper", typeof(UIHelperType))]
        [CompatibleTypes(new Type[] { typeof(string) })]
        public string v_ColumnLetter { get; set; }

        public SheetsInsertColumnCommand()
        {
            CommandName = "SheetsInsertColumnCommand";
            SelectionName = "Sheets Insert Column";
            CommandEnabled = true;
        }

        public async override Task RunCommand(object sender)
        {
            var engine = (IAutomationEngineInstance)sender;

            var vSheetsInstance = (OBAppInstance)await v_InstanceName.EvaluateCode(engine);
            OBSheetsInstance sheetsInstance = (OBSheetsInstance)vSheetsInstance.Value;

            string sheetName = (string)await v_SheetName.EvaluateCode(engine);
            string columnLetter = (string)await v_ColumnLetter.EvaluateCode(engine);

            Spreadsheet googleSpreadsheet = sheetsInstance.Service.Spreadsheets.Get(sheetsInstance.GoogleSpreadsheet.SpreadsheetId).Execute();
            // The insert is addressed by the sheet's numeric id, which is found by name in the
            // freshly fetched spreadsheet metadata.
            var sheetId = SheetsHelper.GetSheetId(googleSpreadsheet, sheetName);
            // Example: "C" gives 3, so StartIndex is 2 and EndIndex is 3. One column is inserted
            // before the current column C, and the new blank column becomes C.
            var columnsDimensionRange = new DimensionRange()
            {
                SheetId = sheetId,
                Dimension = "COLUMNS",
                StartIndex = (SheetsHelper.NumberFromSheetsColumn(columnLetter) - 1),
                EndIndex = SheetsHelper.NumberFromSheetsColumn(columnLetter)
            };

            var insertColumnsRequest = new InsertDimensionRequest
            {
                Range = columnsDimensionRange
            };

            var requestObject = new Request
            {
                InsertDimension = insertColumnsRequest
            };
            // The single InsertDimension request is sent through SheetsHelper against the fetched
            // spreadsheet.
            SheetsHelper.UpdateSpreadsheetRequest(requestObject, sheetsInstance.Service, googleSpreadsheet);
        }

        public override void Render(IfrmCommandEditor editor, ICommandControls commandControls)
        {
            base.Render(editor, commandControls);
            commandControls.CreateDefaultInputGroupFor(nameof(v_ColumnLetter), this, editor);
        }

        public override string GetDisplayValue()
        {
            // Shows the stored expressions for sheet, column letter and instance, not their
            // evaluated values.
            return base.GetDisplayValue() + $" [Sheet '{v_SheetName}' - Column '{v_ColumnLetter}' - Instance Name '{v_InstanceName}']";
        }
    }
}
