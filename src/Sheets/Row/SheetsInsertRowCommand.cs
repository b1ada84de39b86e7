/*
 * Inserts one empty row into a named sheet at a given 1-based row number. RunCommand evaluates the
 * instance, sheet name and row number, and looks up the sheet's id. It then sends a single
 * InsertDimension request covering the zero-based range row - 1 to row. The existing row at that
 * number and all rows below it move down by one.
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
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Forms;
using RenlaTo.Core.Utilities.CommonUtilities;
using System.ComponentModel.DataAnnotations;

namespace RenlaTo.Commands.GoogleWorkspace.Sheets.Row
{
    [Serializable]
    [Category("Google Workspace Commands\\Sheets\\Row")]
    [Description("This command inserts a specific row in an Sheets Sheet.")]
    public class SheetsInsertRowCommand : SheetsCommand
    {
        /// <summary>
        /// Only int is listed as compatible, and RunCommand unboxes the evaluated value straight to
        /// int.
        /// </summary>
        [Required]
        [DisplayName("Row Number")]
        [Description("Enter the number of the row to be inserted.")]
        [SampleUsage("1 || vRowNumber")]
        [Remarks("")]
        [Editor("VariableHelper", typeof(UIHelperType))]
        [CompatibleTypes(new Type[] { typeof(int) })]
        public string v_RowNumber { get; set; }

        public SheetsInsertRowCommand()
        {
            CommandName = "SheetsInsertRowCommand";
            SelectionName = "Sheets Insert Row";
            CommandEnabled = true;
        }

        public override async Task RunCommand(object sender)
        {
            var engine = (IAutomationEngineInstance)sender;

            var sheetsInstance = (((OBAppInstance)(await VariableMethods.EvaluateCode(this.v_InstanceName, engine))).Value as OBSheetsInstance);
            var sheetName = (string)await VariableMethods.EvaluateCode(this.v_SheetName, engine);
            // The evaluated value must be a boxed int; any other type makes this cast throw.
            var row = (int) await VariableMethods.EvaluateCode(this.v_RowNumber, engine);

            //get selected spreadsheet
            var spreadsheet = sheetsInstance.Service.Spreadsheets.Get(sheetsInstance.GoogleSpreadsheet.SpreadsheetId).Execute();

            // The sheet id, not its name, identifies the sheet in DimensionRange.
            var sheetId = SheetsHelper.GetSheetId(spreadsheet, sheetName);

            //Create the dimension range object
            var range = new DimensionRange()
            {
                SheetId = sheetId,
                Dimension = "ROWS",
                StartIndex = row - 1, 
                EndIndex = row
            };

            //Create insert dimension request
            var insertDimensionReq = new InsertDimensionRequest()
            {
                Range = range
            };

            //Create a Request object
            var requestObj = new Google.Apis.Sheets.v4.Data.Request()
            {
                InsertDimension = insertDimensionReq
            };

            // The insert is made with one update call.
            SheetsHelper.UpdateSpreadsheetRequest(requestObj, sheetsInstance.Service, spreadsheet);
        }

        public override void Render(IfrmCommandEditor editor, ICommandControls commandControls)
        {
            base.Render(editor, commandControls);
            // The base Render draws the instance and sheet inputs; this adds the row number box.
            commandControls.CreateDefaultInputGroupFor("v_RowNumber", this, editor);
        }
        public override string GetDisplayValue()
        {
            // The raw property text is shown, so a variable name appears rather than its value.
            return base.GetDisplayValue() + $" [Sheet '{v_SheetName}' - Row '{v_RowNumber}' - Instance Name '{v_InstanceName}']";
        }
    }
}
