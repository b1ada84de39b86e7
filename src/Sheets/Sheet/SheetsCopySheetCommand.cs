/*
 * Copies one sheet, picked by title, from the spreadsheet held by the session instance into
 * another spreadsheet given as a Drive file. RunCommand fetches the source spreadsheet so the
 * title can be turned into a sheet id, and takes the destination id from the evaluated Drive file.
 * It then calls the Sheets CopyTo endpoint with the source id, the sheet id and that destination.
 */
using Google.Apis.Drive.v3.Data;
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
    [Description("This command copies a Sheet from a Sheets Spreadsheet to another Sheets Spreadsheet.")]

    public class SheetsCopySheetCommand : SheetsCommand
    {
        /// <summary>
        /// File here is the Drive v3 data type imported above, not a file-system class; only its Id
        /// is read at run time.
        /// </summary>
        [Required]
        [DisplayName("Spreadsheet FileItem")]
        [Description("Provide the Spreadsheet FileItem to copy the Sheet to.")]
        [SampleUsage("vDriveItem")]
        [Remarks("The 'Google.Apis.Drive.v3.Data' assembly reference must be added to 'Imports' to access this type.")]
        [Editor("VariableHelper", typeof(UIHelperType))]
        [CompatibleTypes(new Type[] { typeof(File) })]
        public string v_DriveItem { get; set; }

        public SheetsCopySheetCommand()
        {
            CommandName = "SheetsCopySheetCommand";
            SelectionName = "Sheets Copy Sheet";
            CommandEnabled = true;
        }

        public async override Task RunCommand(object sender)
        {
            var engine = (IAutomationEngineInstance)sender;

            var sheetsInstance = (OBSheetsInstance)((OBAppInstance)await v_InstanceName.EvaluateCode(engine)).Value;
            Spreadsheet googleSpreadsheet = sheetsInstance.Service.Spreadsheets.Get(sheetsInstance.GoogleSpreadsheet.SpreadsheetId).Execute();

            var sheetName = (string)await v_SheetName.EvaluateCode(engine);
            var googleSpreadsheetFile = (File)await v_DriveItem.EvaluateCode(engine);
            // An unknown title is refused with a message that names it.
            int? sheetId = SheetsHelper.GetSheetId(googleSpreadsheet, sheetName);

            // Only the destination's Id is used, so the evaluated object must carry the id of a
            // spreadsheet the session can write to.
            var copySheetRequest = new CopySheetToAnotherSpreadsheetRequest() { DestinationSpreadsheetId = googleSpreadsheetFile.Id };
            // The nullable id from the helper is cast to a plain int; the response describing the
            // new copy is not kept.
            sheetsInstance.Service.Spreadsheets.Sheets.CopyTo(copySheetRequest, sheetsInstance.GoogleSpreadsheet.SpreadsheetId, (int)sheetId).Execute();
        }

        public override void Render(IfrmCommandEditor editor, ICommandControls commandControls)
        {
            base.Render(editor, commandControls);
            // Adds the destination input after the controls drawn by the base Render.
            commandControls.CreateDefaultInputGroupFor("v_DriveItem", this, editor);
        }

        public override string GetDisplayValue()
        {
            return base.GetDisplayValue() + $" [Destination Spreadsheet '{v_DriveItem}' - Sheet '{v_SheetName}' - Instance Name '{v_InstanceName}']";
        }
    }
}
