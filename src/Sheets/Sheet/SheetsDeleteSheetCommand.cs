/*
 * Deletes one sheet, picked by title, from the spreadsheet held by the session instance.
 * RunCommand fetches the spreadsheet only to look up the sheet id for that title. It then sends a
 * DeleteSheet request through SheetsHelper.UpdateSpreadsheetRequest, passing the instance's stored
 * spreadsheet rather than the fetched copy.
 */
using Google.Apis.Sheets.v4.Data;
using RenlaTo.Commands.GoogleWorkspace.Library;
using RenlaTo.Commands.GoogleWorkspace.Library.BaseClass.Sheets;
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
    [Description("This command deletes a specific Sheet in an Sheets Spreadsheet.")]

    public class SheetsDeleteSheetCommand : SheetsCommand
    {
        public SheetsDeleteSheetCommand()
        {
            CommandName = "SheetsDeleteSheetCommand";
            SelectionName = "Sheets Delete Sheet";
            CommandEnabled = true;
        }

        public async override Task RunCommand(object sender)
        {
            var engine = (IAutomationEngineInstance)sender;

            var sheetsInstance = (OBSheetsInstance)((OBAppInstance)await v_InstanceName.EvaluateCode(engine)).Value;
            Spreadsheet googleSpreadsheet = sheetsInstance.Service.Spreadsheets.Get(sheetsInstance.GoogleSpreadsheet.SpreadsheetId).Execute();

            var sheetName = (string)await v_SheetName.EvaluateCode(engine);
            var sheetId = SheetsHelper.GetSheetId(googleSpreadsheet, sheetName);

            // The request names the sheet by id, so the title is used only for the lookup above.
            var deleteSheetRequest = new DeleteSheetRequest() { SheetId = sheetId };
            SheetsHelper.UpdateSpreadsheetRequest(new Request() { DeleteSheet = deleteSheetRequest }, sheetsInstance.Service, sheetsInstance.GoogleSpreadsheet);
        }

        public override void Render(IfrmCommandEditor editor, ICommandControls commandControls)
        {
            // No inputs beyond those the base Render draws.
            base.Render(editor, commandControls);
        }

        public override string GetDisplayValue()
        {
            return base.GetDisplayValue() + $" [Sheet '{v_SheetName}' - Instance Name '{v_InstanceName}']";
        }
    }
}
