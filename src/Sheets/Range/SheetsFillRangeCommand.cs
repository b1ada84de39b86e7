using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using RenlaTo.Commands.GoogleWorkspace.Library;
using RenlaTo.Commands.GoogleWorkspace.Library.BaseClass.Sheets;
using RenlaTo.Core.Attributes.PropertyAttributes;
using RenlaTo.Core.Command;
using RenlaTo.Core.Enums;
using RenlaTo.Core.Interfaces;
using RenlaTo.Core.Model.ApplicationModel;
using RenlaTo.Core.Utilities.CommonUtilities;
using Google.Apis.Sheets.v4;
using Google.Apis.Sheets.v4.Data;
using static Google.Apis.Sheets.v4.SpreadsheetsResource.ValuesResource.UpdateRequest;
using System.Text.RegularExpressions;

namespace RenlaTo.Commands.GoogleWorkspace.Sheets.Range
{
    [Serializable]
    [Category("Google Workspace Commands\\Sheets\\Range")]
    [Description("This command sets the value of all cells in a range in an Sheets Sheet.")]
    public class SheetsFillRangeCommand : SheetsRangeCommand
    {
        [Required]
        [DisplayName("Fill Value")]
        [Description("Enter the text value that will fill the given range.")]
        [SampleUsage("\"Hello World\" || vText")]
        [Remarks("")]
        [Editor("VariableHelper", typeof(UIHelperType))]
        [CompatibleTypes(new Type[] { typeof(string) })]
        public string v_TextToSet { get; set; }

        public SheetsFillRangeCommand()
        {
            //Setup command UI
            CommandName = "SheetsFillRangeCommand";
            SelectionName = "Sheets Fill Range";
            CommandEnabled = true;
        }

        public async override Task RunCommand(object sender)
        {
            //Setup Engine
            var engine = (IAutomationEngineInstance)sender;

            //Get Service Account Object
            var sheetsInstance = (OBSheetsInstance)((OBAppInstance)await v_InstanceName.EvaluateCode(engine)).Value;

            //Evaluate input strings
            var sheetName = (string)await v_SheetName.EvaluateCode(engine);
            var inputRangeString = (string)await v_Range.EvaluateCode(engine);

            //Evaluate text to set
            var textToSet = (string)await v_TextToSet.EvaluateCode(engine);

            //Get the sheet information
            var googleSheetsFile = sheetsInstance.Service.Spreadsheets.Get(sheetsInstance.GoogleSpreadsheet.SpreadsheetId).Execute();

            // Only the first two parts of the split are read, so "A1:B2:C3" fills A1:B2. A range
            // without a colon leaves rangesplit with one element and is handled as a single cell.
            string[] rangesplit = inputRangeString.Split(':');

            //Regex to parse alphabet only to get column names
            var firstColumn = Regex.Replace(rangesplit[0], @"[^A-Za-z]+", string.Empty);

            //Regex to parse integers only to get row numbers
            int firstRow = int.Parse(Regex.Match(rangesplit[0], @"\d+").Value);

            //Assume the range is single cell
            string lastColumn = firstColumn;
            int lastRow = firstRow;

            //If a range exist then parse the second string for the end of range
            if (rangesplit.Length == 2 && rangesplit[1] != "")
            {
                lastColumn = Regex.Replace(rangesplit[1], @"[^A-Za-z]+", string.Empty);
                // int.Parse throws when the end part holds no digits, so an open end like "A1:C"
                // fails here.
                lastRow = int.Parse(Regex.Match(rangesplit[1], @"\d+").Value);
            }

            //Get the Last Column to get range
            int lastCol = SheetsHelper.NumberFromSheetsColumn(lastColumn);

            //Validate the entered range
            string rangeToFill = SheetsHelper.ValidateRange(sheetName, firstColumn + firstRow.ToString() + ":" + lastColumn + lastRow.ToString());

            //Create a list to hold the rows to input within the range
            List<IList<object>> listOfObjects = new List<IList<object>>();

            // The loop bounds mix zero-based starts with one-based ends. For B2:D4, rows run from
            // 1 to 3 and columns from 1 to 3, which gives a 3 by 3 block.
            var rowStart = firstRow - 1;
            var colStart = SheetsHelper.NumberFromSheetsColumn(firstColumn) - 1;
            //Loop through the list to create a list of rows
            for (int k = rowStart; k < lastRow; k++)
            {
                //Create a list of objects to hold all the row cells
                IList<object> objectList = new List<object>();
                // If the end column lies left of the start column, or the end row lies above the
                // start row, no cells are built and the request carries no values.
                for (int j = colStart; j < lastCol; j++)
                {
                    // Every cell holds the same string; USERENTERED makes Sheets parse it as if
                    // typed, so "=1+1" becomes a formula and "5" becomes a number.
                    objectList.Add(textToSet);
                }

                //Add the list as a row in the range
                listOfObjects.Add(objectList);
            }

            var valueRange = new ValueRange();
            //Create a value range for the list of data rows
            valueRange.Values = listOfObjects;

            // An update writes over the range's own cells; an append would place the data after
            // a table that Sheets detects in the range.
            var updateRequest = sheetsInstance.Service.Spreadsheets.Values.Update(valueRange, googleSheetsFile.SpreadsheetId, rangeToFill);
            updateRequest.ValueInputOption = ValueInputOptionEnum.USERENTERED;

            //Execut the request
            await updateRequest.ExecuteAsync();
        }

        public override void Render(IfrmCommandEditor editor, ICommandControls commandControls)
        {
            base.Render(editor, commandControls);

            commandControls.CreateDefaultInputGroupFor("v_TextToSet", this, editor);
        }

        public override string GetDisplayValue()
        {
            return base.GetDisplayValue() + $" [Sheet '{v_SheetName}' - Range '{v_Range}' - Value '{v_TextToSet}' - Instance Name '{v_InstanceName}']";
        }
    }
}
