/*
 * Deletes the columns of a sheet range that hold no values. RunCommand reads the range column by
 * column and records the sheet column index of each returned column that has no cells. It then
 * adds any trailing columns the response omitted, up to the last column the range names. The
 * recorded columns are deleted one request at a time, highest first. The command has no settings
 * beyond sheet, range and instance, so Render shows only the base controls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Google.Apis.Sheets.v4.Data;
using static Google.Apis.Sheets.v4.SpreadsheetsResource.ValuesResource;
using RenlaTo.Commands.GoogleWorkspace.Library;
using RenlaTo.Commands.GoogleWorkspace.Library.BaseClass.Sheets;
using RenlaTo.Core.Interfaces;
using RenlaTo.Core.Model.ApplicationModel;
using RenlaTo.Core.Utilities.CommonUtilities;

namespace RenlaTo.Commands.GoogleWorkspace.Sheets.Column
{
    [Serializable]
    [Category("Google Workspace Commands\\Sheets\\Column")]
    [Description("\"This command deletes all empty Columns from a given range in an Sheets Sheet.")]
    public class SheetsDeleteEmptyColumnsCommand : SheetsRangeCommand
    {
        public SheetsDeleteEmptyColumnsCommand()
        {
            CommandName = "SheetsDeleteEmptyColumnsCommand";
            SelectionName = "Sheets Delete Empty Columns";
            CommandEnabled = true;
        }

        public async override Task RunCommand(object sender)
        {
            var engine = (IAutomationEngineInstance)sender;

            var vSheetsInstance = (OBAppInstance)await v_InstanceName.EvaluateCode(engine);
            OBSheetsInstance sheetsInstance = (OBSheetsInstance)vSheetsInstance.Value;

            string sheetName = (string)await v_SheetName.EvaluateCode(engine);
            string rangeValue = (string)await v_Range.EvaluateCode(engine);

            Spreadsheet googleSpreadsheet = sheetsInstance.Service.Spreadsheets.Get(sheetsInstance.GoogleSpreadsheet.SpreadsheetId).Execute();
            string range = SheetsHelper.ValidateRange(sheetName, rangeValue);
            // The sheet's numeric id, looked up from the fetched metadata by name, is what
            // DimensionRange needs; the sheet name is not used there.
            var sheetId = SheetsHelper.GetSheetId(googleSpreadsheet, sheetName);

            var valueRequest = sheetsInstance.Service.Spreadsheets.Values.Get(
                googleSpreadsheet.SpreadsheetId, range);
            valueRequest.ValueRenderOption = GetRequest.ValueRenderOptionEnum.FORMATTEDVALUE;
            valueRequest.DateTimeRenderOption = GetRequest.DateTimeRenderOptionEnum.SERIALNUMBER;
            // COLUMNS makes each inner list one column, so the loop below steps one sheet column
            // per item.
            valueRequest.MajorDimension = GetRequest.MajorDimensionEnum.COLUMNS;

            var values = valueRequest.Execute();

            //Iterate through the results
            var columnIndicies = new List<int>();
            // Values were read with COLUMNS as the major dimension; the count starts at the
            // range's first column, so indices match sheet columns.
            int column = SheetsHelper.NumberFromSheetsColumn(Regex.Match(range.Substring(range.LastIndexOf('!') + 1), "[A-Za-z]+").Value) - 1;
            // A null Values, returned for a range with no data, skips the loop and leaves column
            // at the range's first column.
            foreach (var item in values.Values ?? new List<IList<object>>())
            {
                // Only a column with zero returned cells counts as empty. A column with a blank
                // cell before a filled one comes back with entries, so it is kept.
                if (item.Count == 0)
                {
                    columnIndicies.Add(column);
                }
                column++;
            }
            // Trailing empty columns are left out of the response, so the columns after the last
            // one returned, up to a last column the range names, are empty too.
            var lastColumn = Regex.Match(rangeValue.Split(':').Last(), "[A-Za-z]+");
            // Example: for the range value "B1:E10", if the response holds only columns B and C,
            // column ends at 3 and "E" gives 5, so indices 3 and 4 (D and E) are added. A range
            // ending with ":" and no letters fails the match and adds nothing.
            for (; lastColumn.Success && column < SheetsHelper.NumberFromSheetsColumn(lastColumn.Value); column++)
                columnIndicies.Add(column);

            // Remove them in reverse so they don't effect eachother's column indeces
            columnIndicies.Reverse();
            // One delete request per column; descending order keeps the remaining indices valid.
            foreach (int columnIndex in columnIndicies)
            {
                // Indices are 0-based and EndIndex is exclusive, so columnIndex 3 deletes exactly
                // column D.
                DimensionRange columnsDimensionRange = new DimensionRange()
                {
                    SheetId = sheetId,
                    Dimension = "COLUMNS",
                    StartIndex = columnIndex,
                    EndIndex = columnIndex + 1
                };

                DeleteDimensionRequest delcolumns = new DeleteDimensionRequest
                {
                    Range = columnsDimensionRange
                };

                var deleteColumnsRequest = new Request
                {
                    DeleteDimension = delcolumns
                };
                // Each column is removed by a separate update call; if a call fails partway,
                // earlier deletions remain.
                SheetsHelper.UpdateSpreadsheetRequest(deleteColumnsRequest, sheetsInstance.Service, googleSpreadsheet);
            }
        }

        public override void Render(IfrmCommandEditor editor, ICommandControls commandControls)
        {
            base.Render(editor, commandControls);
        }

        public override string GetDisplayValue()
        {
            return base.GetDisplayValue() + $" [Sheet '{v_SheetName}' - Range '{v_Range}' - Instance Name '{v_InstanceName}']";
        }
    }
}
