/*
 * Deletes the columns within a sheet range whose values match another column in that range,
 * keeping the first or the last of each matching set. RunCommand reads the range column by column
 * as formatted text and finds every group of identical columns. It drops the kept index from each
 * group and deletes the remaining columns one request at a time, from the highest index down. The
 * indices are offset by the range's first column. The constructor defaults to the range "A1:" and
 * to "Keep First".
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Google.Apis.Sheets.v4.Data;
using static Google.Apis.Sheets.v4.SpreadsheetsResource.ValuesResource;
using RenlaTo.Commands.GoogleWorkspace.Library;
using RenlaTo.Commands.GoogleWorkspace.Library.BaseClass.Sheets;
using RenlaTo.Core.Attributes.PropertyAttributes;
using RenlaTo.Core.Interfaces;
using RenlaTo.Core.Model.ApplicationModel;
using RenlaTo.Core.Utilities.CommonUtilities;

namespace RenlaTo.Commands.GoogleWorkspace.Sheets.Column
{
    [Serializable]
    [Category("Google Workspace Commands\\Sheets\\Column")]
    [Description("This command deletes all duplicate Columns in a Sheets Sheet.")]
    public class SheetsDeleteDuplicateColumnsCommand : SheetsRangeCommand
    {
        /// <summary>
        /// This value is used as stored, not evaluated. Only the exact text "Keep First" keeps the
        /// leftmost column; any other value keeps the rightmost.
        /// </summary>
        [Required]
        [DisplayName("Keep Columns")]
        [SelectionOption("Keep First")]
        [SelectionOption("Keep Last")]
        [Description("'Keep First' keeps the first column. 'Keep Last' keeps the last column.")]
        [SampleUsage("")]
        [Remarks("")]
        public string v_KeepColumns { get; set; }

        public SheetsDeleteDuplicateColumnsCommand()
        {
            CommandName = "SheetsDeleteDuplicateColumnsCommand";
            SelectionName = "Sheets Delete Duplicate Columns";
            CommandEnabled = true;
            // Written as a quoted literal because v_Range is evaluated as an expression before
            // SheetsHelper.ValidateRange combines it with the sheet name.
            v_Range = "\"A1:\"";
            v_KeepColumns = "Keep First";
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
            var valueRequest = sheetsInstance.Service.Spreadsheets.Values.Get(
                googleSpreadsheet.SpreadsheetId, range);
            valueRequest.ValueRenderOption = GetRequest.ValueRenderOptionEnum.FORMATTEDVALUE;
            valueRequest.DateTimeRenderOption = GetRequest.DateTimeRenderOptionEnum.SERIALNUMBER;
            // With COLUMNS as the major dimension, values[i] is the i-th column of the range, and
            // its cells compare by formatted text, not by their underlying values.
            valueRequest.MajorDimension = GetRequest.MajorDimensionEnum.COLUMNS;

            // An empty range returns null Values; the empty list then leaves every loop idle, so
            // no delete request is sent.
            var values = valueRequest.Execute().Values ?? new List<IList<object>>();

            var indicesList = new List<List<int>>();
            // Each column i is compared with every other column. For each match, both i and j are
            // added, so a column with no equal partner ends up with an empty list.
            for (int i = 0; i < values.Count; i++)
            {
                List<int> columnIndexsList = new List<int>();
                for (int j = 0; j < values.Count; j++)
                {
                    if (i == j)
                    {
                        continue;
                    }
                    if (values[i].SequenceEqual(values[j]))
                    {
                        columnIndexsList.Add(i);
                        columnIndexsList.Add(j);
                    }
                }
                indicesList.Add(columnIndexsList);
            }

            foreach (var col in indicesList)
            {
                col.Sort();
            }

            // Example: if columns 0, 2 and 3 are equal, the sorted lists are [0,0,2,3], [0,2,2,3]
            // and [0,2,3,3]. Their keys differ, so the same set survives three times. Distinct
            // below reduces each list to [0,2,3], and the merged list later removes the repeats.
            List<List<int>> uniqueColumnList = indicesList.GroupBy(x => string.Join(",", x)).Select(x => x.First().ToList()).ToList();
            uniqueColumnList.Reverse();

            List<List<int>> listOfDupColumnIndices = new List<List<int>>();

            foreach (var col in uniqueColumnList)
            {
                listOfDupColumnIndices.Add(col.Distinct().ToList());

            }

            // Each group is sorted, then its smallest index (Keep First) or largest index (Keep
            // Last) is removed, so that column survives. Empty lists from unique columns are
            // skipped. With the example above, Keep First leaves [2,3] and Keep Last leaves [0,2].
            if (v_KeepColumns == "Keep First")
            {
                foreach (var col in listOfDupColumnIndices)
                {
                    if (col.Count > 0)
                    {
                        col.Sort();
                        col.Remove(col.First());
                    }
                }
            }
            else
            {
                foreach (var col in listOfDupColumnIndices)
                {
                    if (col.Count > 0)
                    {
                        col.Sort();
                        col.Remove(col.Last());
                    }
                }
            }

            List<int> mergedColumList = new List<int>();

            foreach (var col in listOfDupColumnIndices)
            {
                foreach (var column in col)
                {
                    mergedColumList.Add(column);
                }
            }

            // Sorting, Distinct and Reverse give each column to delete exactly once, in descending
            // order; for example, [2,3,2,3] becomes [3,2].
            mergedColumList.Sort();
            mergedColumList = mergedColumList.Distinct().ToList();
            // Remove them in reverse so they don't effect eachother's column indices
            mergedColumList.Reverse();
            var sheetId = SheetsHelper.GetSheetId(googleSpreadsheet, sheetName);

            // Each index is one column deleted in its own request, highest first, so earlier
            // deletions never shift the columns still to go. Indices count from the start of the
            // fetched values, so the range's first column is added to them.
            int firstColumn = SheetsHelper.NumberFromSheetsColumn(Regex.Match(range.Substring(range.LastIndexOf('!') + 1), "[A-Za-z]+").Value) - 1;
            // Example: for the range "Sheet1!C2:F9", the letters "C" give 3, so firstColumn is 2.
            // Index 1 then deletes StartIndex 3, which is column D; EndIndex is exclusive.
            foreach (int columnIndex in mergedColumList)
            {
                DimensionRange columnsDimensionRange = new DimensionRange()
                {
                    SheetId = sheetId,
                    Dimension = "COLUMNS",
                    StartIndex = firstColumn + columnIndex,
                    EndIndex = firstColumn + columnIndex + 1
                };

                DeleteDimensionRequest delColumns = new DeleteDimensionRequest
                {
                    Range = columnsDimensionRange
                };

                var deleteColumnsRequest = new Request
                {
                    DeleteDimension = delColumns
                };
                // Each deletion is its own update call, so if a call fails partway, the columns
                // already deleted stay deleted.
                SheetsHelper.UpdateSpreadsheetRequest(deleteColumnsRequest, sheetsInstance.Service, googleSpreadsheet);
            }
        }

        public override void Render(IfrmCommandEditor editor, ICommandControls commandControls)
        {
            base.Render(editor, commandControls);
            commandControls.CreateDefaultDropdownGroupFor(nameof(v_KeepColumns), this, editor);
        }

        public override string GetDisplayValue()
        {
            // The range is shown as the stored expression, and the keep choice is not shown.
            return base.GetDisplayValue() + $" [Sheet '{v_SheetName}' - Range '{v_Range}' - Instance Name '{v_InstanceName}']";
        }
    }
}
