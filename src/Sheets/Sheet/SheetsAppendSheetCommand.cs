/*
 * Adds a new sheet with a chosen title to the spreadsheet held by the session instance. RunCommand
 * fetches the spreadsheet and evaluates the title. It then hands a single AddSheet request,
 * together with the freshly fetched spreadsheet, to SheetsHelper.UpdateSpreadsheetRequest.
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
    [Description("This command appends a new Sheet to an Sheets Spreadsheet.")]

    public class SheetsAppendSheetCommand : SheetsCommand
    {
        public SheetsAppendSheetCommand()
        {
            CommandName = "SheetsAppendSheetCommand";
            SelectionName = "Sheets Append Sheet";
            CommandEnabled = true;
        }

        public async override Task RunCommand(object sender)
        {
            var engine = (IAutomationEngineInstance)sender;

            var sheetsInstance = (OBSheetsInstance)((OBAppInstance)await v_InstanceName.EvaluateCode(engine)).Value;
            Spreadsheet googleSpreadsheet = sheetsInstance.Service.Spreadsheets.Get(sheetsInstance.GoogleSpreadsheet.SpreadsheetId).Execute();

            var newSheetName = (string)await v_SheetName.EvaluateCode(engine);
            // Only the title is set; position, grid size and the other properties are left for the
            // service to choose.
            var newSheetProperty = new SheetProperties() { Title = newSheetName };
            var newSheet = new AddSheetRequest() { Properties = newSheetProperty };
            SheetsHelper.UpdateSpreadsheetRequest(new Request() { AddSheet = newSheet }, sheetsInstance.Service, googleSpreadsheet);
        }

        public override void Render(IfrmCommandEditor editor, ICommandControls commandControls)
        {
            // Draws only what the base Render draws; this command adds no input of its own.
            base.Render(editor, commandControls);
        }

        public override string GetDisplayValue()
        {
            return base.GetDisplayValue() + $" [Sheet '{v_SheetName}' - Instance Name '{v_InstanceName}']";
        }
    }
}
