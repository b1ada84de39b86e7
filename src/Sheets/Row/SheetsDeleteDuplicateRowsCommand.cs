/*
 * Deletes the rows of a sheet range whose values repeat, keeping the first or the last of each
 * repeated group. RunCommand evaluates the instance, sheet and range. It reads the range's values
 * into a DataTable and works out the range's first and last sheet rows and its first column
 * number. It hands these to SheetsHelper.GetDuplicateRowsIndex, which picks the row indexes to
 * remove, and then deletes each index with its own DeleteDimension request.
 */
using RenlaTo.Commands.GoogleWorkspace.Library;
using RenlaTo.Commands.GoogleWorkspace.Library.BaseClass.Sheets;
using Google.Apis.Sheets.v4.Data;
using Newtonsoft.Json;
using RenlaTo.Core.Attributes.PropertyAttributes;
using RenlaTo.Core.Command;
using RenlaTo.Core.Enums;
using RenlaTo.Core.Interfaces;
using RenlaTo.Core.Model.ApplicationModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using RenlaTo.Core.Utilities.CommonUtilities;
using System.ComponentModel.DataAnnotations;
using static Google.Apis.Sheets.v4.SpreadsheetsResource.ValuesResource.GetRequest;

namespace RenlaTo.Commands.GoogleWorkspace.Sheets.Row
{
    /// <summary>
    /// The instance, sheet and range inputs (v_InstanceName, v_SheetName, v_Range) come from
    /// SheetsRangeCommand; only the compare column and the keep choice are added here.
    /// </summary>
    [Serializable]
    [Category("Google Workspace Commands\\Sheets\\Row")]
    [Description("This command deletes all duplicate Rows in a Sheets Sheet.")]
    public class SheetsDeleteDuplicateRowsCommand : SheetsRangeCommand
    {
        /// <summary>
        /// Optional; when empty, RunCommand skips evaluating it and passes an empty string to the
        /// duplicate search.
        /// </summary>
        [DisplayName("Column Letter (Optional)")]
        [Description("Enter the letter of the column to be use to compare.")]
        [SampleUsage("\"A\" || vColumnLetter")]
        [Remarks("")]
        [Editor("VariableHelper", typeof(UIHelperType))]
        [CompatibleTypes(new Type[] { typeof(string) })]
        public string v_ColumnLetter { get; set; }

        /// <summary>
        /// The chosen option text itself is passed to the helper, so renaming an option changes the
        /// value the helper receives.
        /// </summary>
        [Required]
        [DisplayName("Keep Rows")]
        [SelectionOption("Keep First")]
        [SelectionOption("Keep Last")]
        [Description("'Keep First' keeps the first row. 'Keep Last' keeps the last row.")]
        [SampleUsage("")]
        [Remarks("")]
        public string v_KeepRows { get; set; }

        public SheetsDeleteDuplicateRowsCommand()
        {
            CommandName = "SheetsDeleteDuplicateRowsCommand";
            SelectionName = "Sheets Delete Duplicate Rows";
            CommandEnabled = true;
            // A default is set so the required dropdown starts with a valid choice.
            v_KeepRows = "Keep First";
        }

        public override async Task RunCommand(object sender)
        {
            var engine = (IAutomationEngineInstance)sender;

            // The evaluated instance must be an OBAppInstance; if its Value is not an
            // OBSheetsInstance, the `as` gives null and the later Service access throws.
            var sheetsInstance = (((OBAppInstance)(await VariableMethods.EvaluateCode(this.v_InstanceName, engine))).Value as OBSheetsInstance);
            var sheetName = (string)await VariableMethods.EvaluateCode(this.v_SheetName, engine);
            var inputRangeString = (string)await VariableMethods.EvaluateCode(this.v_Range, engine);

            //get selected spreadsheet
            var googleSpreadsheet = sheetsInstance.Service.Spreadsheets.Get(sheetsInstance.GoogleSpreadsheet.SpreadsheetId).Execute();

            var sheetId = SheetsHelper.GetSheetId(googleSpreadsheet, sheetName);

            // The row and column parsing below reads the text after the last '!' of this qualified
            // range as the A1 part.
            var qualifiedRange = SheetsHelper.ValidateRange(sheetName, inputRangeString);

            // The JSON round trip turns the API's nested value lists into List<List<object>>, the
            // shape GetRangeToDataTable takes.
            var serializedContent = JsonConvert.SerializeObject(SheetsHelper.GetValuesRequest(sheetsInstance.Service,
                                                                                            googleSpreadsheet.SpreadsheetId,
                                                                                            qualifiedRange,
                                                                                            MajorDimensionEnum.ROWS).Values);
            var getRangeValues = JsonConvert.DeserializeObject<List<List<object>>>(serializedContent);

            var columnLetter = "";
            if (!String.IsNullOrEmpty(v_ColumnLetter))
                columnLetter = (string)await VariableMethods.EvaluateCode(v_ColumnLetter, engine);

            var dataTable = SheetsHelper.GetRangeToDataTable(getRangeValues, "No");

            // The checked range always has a start row ("A:C" reads as "A1:C").
            var startEndRows = qualifiedRange.Substring(qualifiedRange.LastIndexOf('!') + 1).Split(':');
            // Only the digits are kept, so "B3" gives row 3.
            var startRow = int.Parse(Regex.Replace(startEndRows[0], "[^\\d]", string.Empty));
            // An open end like "A2:C" or "A2:", or a single cell, runs to the last row read.
            var endRow = startRow + dataTable.Rows.Count - 1;
            // Only an end part that contains a digit overrides the computed end. For example,
            // "A3:C10" gives endRow 10 whatever was read, while "A3:C" with five rows read gives 3
            // + 5 - 1 = 7.
            if (startEndRows.Length == 2 && Regex.IsMatch(startEndRows[1], "\\d"))
                endRow = int.Parse(Regex.Replace(startEndRows[1], "[^\\d]", string.Empty));

            // The letters of the start cell become the first column's number, so "B3" passes the
            // number for "B".
            var duplicateIndexes = SheetsHelper.GetDuplicateRowsIndex(dataTable, columnLetter, v_KeepRows, startRow, endRow,
                                                                      SheetsHelper.NumberFromSheetsColumn(Regex.Match(startEndRows[0], "[A-Za-z]+").Value));

            // Each delete is sent on its own, in the order the helper returns, and a delete moves
            // every row below it up one; later indexes are not adjusted here.
            foreach (var index in duplicateIndexes)
            {
                // DimensionRange is zero-based and half-open, so StartIndex index to EndIndex
                // index + 1 covers exactly one row.
                var endIndex = index + 1;

                //Create the dimension range object
                var range = new DimensionRange()
                {
                    SheetId = sheetId,
                    Dimension = "ROWS",
                    StartIndex = index,
                    EndIndex = endIndex
                };

                //Create delete dimension request
                var deleteDimensionReq = new DeleteDimensionRequest()
                {
                    Range = range
                };

                //Create a Request object
                var requestObj = new Google.Apis.Sheets.v4.Data.Request()
                {
                    DeleteDimension = deleteDimensionReq
                };

                // One update call is made per duplicate row.
                SheetsHelper.UpdateSpreadsheetRequest(requestObj, sheetsInstance.Service, googleSpreadsheet);
            }
        }

        public override void Render(IfrmCommandEditor editor, ICommandControls commandControls)
        {
            base.Render(editor, commandControls);
            // The base Render draws the shared instance, sheet and range inputs; these two lines
            // add the column box and the keep dropdown.
            commandControls.CreateDefaultInputGroupFor("v_ColumnLetter", this, editor);
            commandControls.CreateDefaultDropdownGroupFor("v_KeepRows", this, editor);
        }

        public override string GetDisplayValue()
        {
            // The raw property text is shown, so variable names appear rather than their evaluated
            // values.
            return base.GetDisplayValue() + $" [Sheet '{v_SheetName}' - Range '{v_Range}' - Instance Name '{v_InstanceName}']";
        }
    }
}
