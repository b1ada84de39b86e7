/*
 * Finds the last used row of one column in a named sheet and stores it in a variable as an int.
 * RunCommand evaluates the instance, sheet name and column letter, reads that whole column as an
 * A1 range, and takes the number of returned rows as the index. Render adds the column input and
 * the output variable control after the base controls.
 */
using Google.Apis.Sheets.v4.Data;
using RenlaTo.Commands.GoogleWorkspace.Library;
using RenlaTo.Commands.GoogleWorkspace.Library.BaseClass.Sheets;
using RenlaTo.Core.Attributes.PropertyAttributes;
using RenlaTo.Core.Enums;
using RenlaTo.Core.Interfaces;
using RenlaTo.Core.Model.ApplicationModel;
using RenlaTo.Core.Utilities.CommonUtilities;
using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace RenlaTo.Commands.GoogleWorkspace.Sheets.Sheet
{
    [Serializable]
    [Category("Google Workspace Commands\\Sheets\\Sheet")]
    [Description("This commands retrieves the index of the last row of a range in an Sheets Sheet.")]

    public class SheetsGetLastRowIndexCommand : SheetsCommand
    {
        /// <summary>
        /// The letter is pasted into the range as given, so "AA" reads "Sheet1!AA:AA"; it is not
        /// checked before the request is sent.
        /// </summary>
        [Required]
        [DisplayName("Column")]
        [Description("Enter the letter of the column to check.")]
        [SampleUsage("\"A\" || vColumnLetter")]
        [Remarks("")]
        [Editor("VariableHelper", typeof(UIHelperType))]
        [CompatibleTypes(new Type[] { typeof(string) })]
        public string v_ColumnLetter { get; set; }

        /// <summary>
        /// Names the variable that AssignVariable fills with the int row index.
        /// </summary>
        [Required]
        [Editable(false)]
        [DisplayName("Output Last Row Index Variable")]
        [Description("Create a new variable or select a variable from the list.")]
        [SampleUsage("vUserVariable")]
        [Remarks("New variables/arguments may be instantiated by utilizing the Ctrl+K/Ctrl+J shortcuts.")]
        [CompatibleTypes(new Type[] { typeof(int) })]
        public string v_OutputUserVariableName { get; set; }

        public SheetsGetLastRowIndexCommand()
        {
            CommandName = "SheetsGetLastRowIndexCommand";
            SelectionName = "Sheets Get Last Row Index";
            CommandEnabled = true;
            // The default is a quoted expression, so it evaluates to the text A rather than to a
            // variable named A.
            v_ColumnLetter = "\"A\"";
        }

        public async override Task RunCommand(object sender)
        {
            var engine = (IAutomationEngineInstance)sender;

            var sheetsInstance = (OBSheetsInstance)((OBAppInstance)await v_InstanceName.EvaluateCode(engine)).Value;
            var sheetName = (string)await v_SheetName.EvaluateCode(engine);
            var columnLetter = (string)await v_ColumnLetter.EvaluateCode(engine);

            Spreadsheet googleSpreadsheet = sheetsInstance.Service.Spreadsheets.Get(sheetsInstance.GoogleSpreadsheet.SpreadsheetId).Execute();
            // For sheet "Data" and column "C" the range is "Data!C:C", the full column starting at
            // row 1, which is why the row count equals the 1-based index of the last row.
            var valueRangeObj = sheetsInstance.Service.Spreadsheets.Values.Get(googleSpreadsheet.SpreadsheetId, sheetName + "!" + columnLetter + ":" + columnLetter).Execute();
            
            // The service trims trailing empty rows but keeps gaps, so cells in rows 1, 2 and 5
            // give 5. An empty column returns no values, which gives 0.
            await v_OutputUserVariableName.AssignVariable(engine, valueRangeObj.Values?.Count ?? 0);
        }

        public override void Render(IfrmCommandEditor editor, ICommandControls commandControls)
        {
            base.Render(editor, commandControls);

            commandControls.CreateDefaultInputGroupFor("v_ColumnLetter", this, editor);
            commandControls.CreateDefaultOutputGroupFor("v_OutputUserVariableName", this, editor);
        }

        public override string GetDisplayValue()
        {
            return base.GetDisplayValue() + $" [Sheet '{v_SheetName}' - Column '{v_ColumnLetter}' - Store Last Row Index in '{v_OutputUserVariableName}' - Instance Name '{v_InstanceName}']";
        }
    }
}
