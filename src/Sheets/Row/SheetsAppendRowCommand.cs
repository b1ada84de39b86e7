/*
 * Appends one row of values below the filled part of a named sheet in the spreadsheet held by the
 * session instance. RunCommand evaluates the instance, sheet name and row expressions. It then
 * reads the sheet's values to count the rows in use, turns a DataRow or List<string> into a single
 * row of objects, and sends that row as one append request. Render adds the row input after
 * whatever the base Render draws. GetDisplayValue shows the raw expressions, not their evaluated
 * values.
 */
using Google.Apis.Sheets.v4;
using Google.Apis.Sheets.v4.Data;
using RenlaTo.Commands.GoogleWorkspace.Library;
using RenlaTo.Commands.GoogleWorkspace.Library.BaseClass.Sheets;
using RenlaTo.Core.Attributes.PropertyAttributes;
using RenlaTo.Core.Enums;
using RenlaTo.Core.Interfaces;
using RenlaTo.Core.Model.ApplicationModel;
using RenlaTo.Core.Utilities.CommonUtilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Threading.Tasks;

namespace RenlaTo.Commands.GoogleWorkspace.Sheets.Row
{
    [Serializable]
    [Category("Google Workspace Commands\\Sheets\\Row")]
    [Description("This command appends a row after the last row of an Sheets Sheet.")]

    public class SheetsAppendRowCommand : SheetsCommand
    {
        /// <summary>
        /// Holds an expression, not the row itself; at run time it must evaluate to a DataRow or a
        /// List&lt;string&gt;, the only two types the run step converts.
        /// </summary>
        [Required]
        [DisplayName("Row")]
        [Description("Enter the row value to append.")]
        [SampleUsage("new List<string>() { \"Hello\", \"World\" } || vList || vDataRow")]
        [Remarks("")]
        [Editor("VariableHelper", typeof(UIHelperType))]
        [CompatibleTypes(new Type[] { typeof(DataRow), typeof(List<string>) })]
        public string v_RowToSet { get; set; }

        public SheetsAppendRowCommand()
        {
            CommandName = "SheetsAppendRowCommand";
            SelectionName = "Sheets Append Row";
            CommandEnabled = true;
        }

        public async override Task RunCommand(object sender)
        {
            var engine = (IAutomationEngineInstance)sender;

            // The evaluated instance must be an OBAppInstance whose Value is an OBSheetsInstance;
            // either cast throws InvalidCastException for any other object.
            var sheetsInstance = (OBSheetsInstance)((OBAppInstance)await v_InstanceName.EvaluateCode(engine)).Value;
            var sheetName = (string)await v_SheetName.EvaluateCode(engine);
            var newRow = await v_RowToSet.EvaluateCode(engine);

            Spreadsheet googleSpreadsheet = sheetsInstance.Service.Spreadsheets.Get(sheetsInstance.GoogleSpreadsheet.SpreadsheetId).Execute();
            // Reading the whole sheet gives the number of rows in use, counted up to the last
            // filled row; an empty sheet comes back without values and starts on row 1.
            var rowValue = sheetsInstance.Service.Spreadsheets.Values.Get(googleSpreadsheet.SpreadsheetId, sheetName).Execute();
            // With 4 filled rows on sheet "Data", size is 4 and the range becomes "Data!A4", the
            // anchor from which the append request looks for the table to extend.
            var size = rowValue.Values?.Count ?? 1;
            var range = sheetName + "!A" + size.ToString();
            var valueRange = new ValueRange();
            valueRange.Values = new List<IList<object>>();
            var valueRow = new List<Object>();

            // Each cell goes through ToString, so numbers and dates are sent as text and a DBNull
            // cell becomes an empty string.
            if (newRow != null && newRow is DataRow)
            {
                foreach (var item in ((DataRow)newRow).ItemArray)
                {
                    valueRow.Add(item.ToString());
                }
            }
            else if (newRow != null && newRow is List<string>)
            {
                valueRow.AddRange((List<string>)newRow);
            }

            // Any other value, or null, leaves valueRow empty, and an empty row is still sent.
            valueRange.Values.Add(valueRow);
            SpreadsheetsResource.ValuesResource.AppendRequest appendRequest = sheetsInstance.Service.Spreadsheets.Values.Append(valueRange, googleSpreadsheet.SpreadsheetId, range);
            // RAW stores the values as given, so a string such as "=1+1" stays text instead of
            // being parsed as a formula.
            appendRequest.ValueInputOption = Google.Apis.Sheets.v4.SpreadsheetsResource.ValuesResource.AppendRequest.ValueInputOptionEnum.RAW;
            // INSERTROWS makes room by inserting new rows rather than writing over cells that lie
            // below the table.
            appendRequest.InsertDataOption = Google.Apis.Sheets.v4.SpreadsheetsResource.ValuesResource.AppendRequest.InsertDataOptionEnum.INSERTROWS;
            await appendRequest.ExecuteAsync();
        }

        public override void Render(IfrmCommandEditor editor, ICommandControls commandControls)
        {
            base.Render(editor, commandControls);
            commandControls.CreateDefaultInputGroupFor("v_RowToSet", this, editor);
        }

        public override string GetDisplayValue()
        {
            return base.GetDisplayValue() + $" [Sheet '{v_SheetName}' - Row '{v_RowToSet}' - Instance Name '{v_InstanceName}']";
        }
    }
}
