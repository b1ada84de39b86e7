/*
 * Deletes one or more whole rows, given by 1-based row number, from a named sheet. RunCommand
 * evaluates the row input as a list of ints, so a single number or a list works. It looks up the
 * sheet's id and then sends one DeleteDimension request per row, going from the highest row number
 * down. Each row number n becomes the zero-based range n - 1 to n.
 */
using RenlaTo.Commands.GoogleWorkspace.Library;
using RenlaTo.Commands.GoogleWorkspace.Library.BaseClass.Sheets;
using Google.Apis.Sheets.v4.Data;
using RenlaTo.Core.Attributes.PropertyAttributes;
using RenlaTo.Core.Command;
using RenlaTo.Core.Enums;
using RenlaTo.Core.Interfaces;
using RenlaTo.Core.Model.ApplicationModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using RenlaTo.Core.Utilities.CommonUtilities;
using System.ComponentModel.DataAnnotations;

namespace RenlaTo.Commands.GoogleWorkspace.Sheets.Row
{
    [Serializable]
    [Category("Google Workspace Commands\\Sheets\\Row")]
    [Description("This command deletes a specific row in an Sheets Sheet.")]
    public class SheetsDeleteRowCommand : SheetsCommand
    {
        /// <summary>
        /// Evaluated through EvaluateListCode&lt;int&gt;, so an int, a List&lt;int&gt; or a
        /// variable holding either is accepted.
        /// </summary>
        [Required]
        [DisplayName("Row Number")]
        [Description("Enter the number of the row to be deleted.")]
        [SampleUsage("1 || new List<int>() { 1, 2 } || vRowList")]
        [Remarks("")]
        [Editor("VariableHelper", typeof(UIHelperType))]
        [CompatibleTypes(new Type[] { typeof(int), typeof(List<int>) })]
        public string v_RowNumber { get; set; }

        public SheetsDeleteRowCommand()
        {
            CommandName = "SheetsDeleteRowCommand";
            SelectionName = "Sheets Delete Row";
            CommandEnabled = true;
        }

        public override async Task RunCommand(object sender)
        {
            var engine = (IAutomationEngineInstance)sender;

            var sheetsInstance = (((OBAppInstance)(await VariableMethods.EvaluateCode(this.v_InstanceName, engine))).Value as OBSheetsInstance);
            var sheetName = (string)await VariableMethods.EvaluateCode(this.v_SheetName, engine);
            // A single int comes back as a one-item list, letting the loop below treat both input
            // forms the same way.
            var rows = await VariableMethods.EvaluateListCode<int>(this.v_RowNumber, engine);

            //get selected spreadsheet
            var spreadsheet = sheetsInstance.Service.Spreadsheets.Get(sheetsInstance.GoogleSpreadsheet.SpreadsheetId).Execute();

            // The sheet id, not the name, is what DimensionRange needs to target the sheet.
            var sheetId = SheetsHelper.GetSheetId(spreadsheet, sheetName);

            // Deleting from the bottom up keeps the numbers still to be deleted pointing at their
            // original rows. For {2, 5}, row 5 (index 4) goes first, then row 2 (index 1); in
            // ascending order the second delete would hit the old row 6. A repeated number such as
            // {3, 3} deletes row 3 and then the row that moved into its place.
            foreach (int row in rows.OrderByDescending(r => r))
            {
                //Create the dimension range object
                var range = new DimensionRange()
                {
                    SheetId = sheetId,
                    Dimension = "ROWS",
                    StartIndex = row - 1,
                    EndIndex = row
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

                // Each row is sent as its own update call, so the order chosen above is the order
                // in which the sheet changes.
                SheetsHelper.UpdateSpreadsheetRequest(requestObj, sheetsInstance.Service, spreadsheet);
            }
        }

        public override void Render(IfrmCommandEditor editor, ICommandControls commandControls)
        {
            base.Render(editor, commandControls);
            // The base Render draws the instance and sheet inputs; this adds the row number box.
            commandControls.CreateDefaultInputGroupFor("v_RowNumber", this, editor);
        }

        public override string GetDisplayValue()
        {
            // The raw property text is shown, so a variable name appears rather than the rows it
            // holds.
            return base.GetDisplayValue() + $" [Sheet '{v_SheetName}' - Row '{v_RowNumber}' - Instance Name '{v_InstanceName}']";
        }
    }
}
