/*
 * Renames one sheet, picked by its current title, in the spreadsheet held by the session instance.
 * RunCommand evaluates both titles and fetches the spreadsheet inline to turn the old title into a
 * sheet id. It then sends an UpdateSheetProperties request through
 * SheetsHelper.UpdateSpreadsheetRequest, passing the instance's stored spreadsheet.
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
    [Description("This command renames a specific Sheet in an Sheets Spreadsheet.")]

    public class SheetsRenameSheetCommand : SheetsCommand
    {
        /// <summary>
        /// Evaluated to the string that becomes the sheet's new title; the current title comes from
        /// the inherited sheet-name input.
        /// </summary>
        [Required]
        [DisplayName("New Sheet Name")]
        [Description("Specify the new name of the Sheet.")]
        [SampleUsage("\"Sheet1\" || vSheet")]
        [Remarks("")]
        [Editor("VariableHelper", typeof(UIHelperType))]
        [CompatibleTypes(new Type[] { typeof(string) })]
        public string v_NewSheetName { get; set; }

        public SheetsRenameSheetCommand()
        {
            CommandName = "SheetsRenameSheetCommand";
            SelectionName = "Sheets Rename Sheet";
            CommandEnabled = true;
        }

        public async override Task RunCommand(object sender)
        {
            var engine = (IAutomationEngineInstance)sender;

            var sheetsInstance = (OBSheetsInstance)((OBAppInstance)await v_InstanceName.EvaluateCode(engine)).Value;
            var originalSheetName = (string)await v_SheetName.EvaluateCode(engine);
            var newSheetName = (string)await v_NewSheetName.EvaluateCode(engine);

            var sheetId = SheetsHelper.GetSheetId(sheetsInstance.Service.Spreadsheets.Get(sheetsInstance.GoogleSpreadsheet.SpreadsheetId).Execute(), originalSheetName);
            // Only the id and the title are filled; every other property stays null on this
            // object.
            var sheetProperties = new SheetProperties() { SheetId = sheetId, Title = newSheetName };
            // The "title" field mask limits the update to the title, so the null fields above
            // don't clear the grid size, index or colour; renaming "Sheet1" to "Totals" changes
            // nothing else.
            var updateSheetPropertiesRequest = new UpdateSheetPropertiesRequest() { Properties = sheetProperties, Fields = "title" };

            SheetsHelper.UpdateSpreadsheetRequest(new Request() { UpdateSheetProperties = updateSheetPropertiesRequest }, sheetsInstance.Service, sheetsInstance.GoogleSpreadsheet);
        }

        public override void Render(IfrmCommandEditor editor, ICommandControls commandControls)
        {
            base.Render(editor, commandControls);
            // Adds the new-name input after the controls drawn by the base Render.
            commandControls.CreateDefaultInputGroupFor("v_NewSheetName", this, editor);
        }

        public override string GetDisplayValue()
        {
            return base.GetDisplayValue() + $" [Original Name '{v_SheetName}' - New Name '{v_NewSheetName}' - Instance Name '{v_InstanceName}']";
        }
    }
}
