using RenlaTo.Commands.GoogleWorkspace.Library;
using RenlaTo.Commands.GoogleWorkspace.Library.BaseClass.Sheets;
using Google.Apis.Sheets.v4.Data;
using RenlaTo.Core.Attributes.PropertyAttributes;
using RenlaTo.Core.Command;
using RenlaTo.Core.Interfaces;
using RenlaTo.Core.Model.ApplicationModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using RenlaTo.Core.Utilities.CommonUtilities;
using static Google.Apis.Sheets.v4.SpreadsheetsResource.ValuesResource.GetRequest;

namespace RenlaTo.Commands.GoogleWorkspace.Sheets.Row
{
    /// <summary>
    /// Removes every row of the range that holds no values at all.
    /// </summary>
    [Serializable]
    [Category("Google Workspace Commands\\Sheets\\Row")]
    [Description("\"This command deletes all empty Rows from a given range in an Sheets Sheet.")]
    public class SheetsDeleteEmptyRowsCommand : SheetsRangeCommand
    {
        public SheetsDeleteEmptyRowsCommand()
        {
            CommandName = "SheetsDeleteEmptyRowsCommand";
            SelectionName = "Sheets Delete Empty Rows";
            CommandEnabled = true;
        }

        public override async Task RunCommand(object sender)
        {
            var engine = (IAutomationEngineInstance)sender;

            var sheetsInstance = (((OBAppInstance)(await VariableMethods.EvaluateCode(this.v_InstanceName, engine))).Value as OBSheetsInstance);
            var sheetName = (string)await VariableMethods.EvaluateCode(this.v_SheetName, engine);
            var inputRangeString = (string)await VariableMethods.EvaluateCode(this.v_Range, engine);

            //get selected spreadsheet
            var spreadsheet = sheetsInstance.Service.Spreadsheets.Get(sheetsInstance.GoogleSpreadsheet.SpreadsheetId).Execute();

            var range = SheetsHelper.ValidateRange(sheetName, inputRangeString);

            var sheetId = SheetsHelper.GetSheetId(spreadsheet, sheetName);

            var request = sheetsInstance.Service.Spreadsheets.Values.Get(spreadsheet.SpreadsheetId, range);
            // Formatted values are read so that any cell showing text counts as content.
            request.ValueRenderOption = ValueRenderOptionEnum.FORMATTEDVALUE;
            request.DateTimeRenderOption = DateTimeRenderOptionEnum.SERIALNUMBER;
            //Determine if A1 notation values are ordered by row or column.
            request.MajorDimension = MajorDimensionEnum.ROWS;
            //get range values
            var responseValues = request.Execute();

            var rowIndexesToDelete = new List<int>();
            // The counter starts at the range's first row, so it matches sheet rows.
            var indexCounter = int.Parse(Regex.Match(range.Substring(range.LastIndexOf('!') + 1), @"\d+").Value) - 1;
            // A row the API returns with no cells is treated as empty.
            foreach(var row in responseValues.Values ?? new List<IList<object>>())
            {
                if (row.Count == 0) 
                {
                    rowIndexesToDelete.Add(indexCounter);
                }
                indexCounter++;
            }
            // Trailing empty rows are left out of the response, so the rows after the last one
            // returned, up to a last row the range names, are empty too.
            var lastRow = Regex.Match(inputRangeString.Split(':').Last(), @"\d+");
            for (; lastRow.Success && indexCounter < int.Parse(lastRow.Value); indexCounter++)
                rowIndexesToDelete.Add(indexCounter);
            //reverse list to ensure index to delete is not changed
            rowIndexesToDelete.Reverse();
      
            // Deleting from the bottom up keeps the remaining indexes pointing at the same rows,
            // since each delete shifts everything below it up by one.
            foreach (var rowIndex in rowIndexesToDelete)
            {
                //Create the dimension range object
                var dimensionRange = new DimensionRange()
                {
                    SheetId = sheetId,
                    Dimension = "ROWS",
                    StartIndex = rowIndex,
                    EndIndex = rowIndex + 1
                };

                //Create delete dimension request
                var deleteDimensionReq = new DeleteDimensionRequest()
                {
                    Range = dimensionRange
                };

                //Create a Request object
                var requestObj = new Google.Apis.Sheets.v4.Data.Request()
                {
                    DeleteDimension = deleteDimensionReq
                };

                SheetsHelper.UpdateSpreadsheetRequest(requestObj, sheetsInstance.Service, spreadsheet);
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
