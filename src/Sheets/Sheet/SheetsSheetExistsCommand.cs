/*
 * Checks whether a sheet with a given title exists in the spreadsheet held by the session instance
 * and stores the answer as a bool. RunCommand fetches the spreadsheet, gathers every sheet title
 * into a list and tests the evaluated name against it. It does not go through
 * SheetsHelper.GetSheetId, so a missing title yields false rather than an error.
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
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

namespace RenlaTo.Commands.GoogleWorkspace.Sheets.Sheet
{
    [Serializable]
    [Category("Google Workspace Commands\\Sheets\\Sheet")]
    [Description("This command checks whether a Sheet exists in an Sheets Spreadsheet.")]

    public class SheetsSheetExistsCommand : SheetsCommand
    {
        /// <summary>
        /// Names the variable that receives true or false.
        /// </summary>
        [Required]
        [Editable(false)]
        [DisplayName("Output Boolean Variable")]
        [Description("Create a new variable or select a variable from the list.")]
        [SampleUsage("vUserVariable")]
        [Remarks("New variables/arguments may be instantiated by utilizing the Ctrl+K/Ctrl+J shortcuts.")]
        [CompatibleTypes(new Type[] { typeof(bool) })]
        public string v_OutputUserVariableName { get; set; }

        public SheetsSheetExistsCommand()
        {
            CommandName = "SheetsSheetExistsCommand";
            SelectionName = "Sheets Sheet Exists";
            CommandEnabled = true;
        }

        public async override Task RunCommand(object sender)
        {
            var engine = (IAutomationEngineInstance)sender;

            var sheetsInstance = (OBSheetsInstance)((OBAppInstance)await v_InstanceName.EvaluateCode(engine)).Value;
            Spreadsheet googleSpreadsheet = sheetsInstance.Service.Spreadsheets.Get(sheetsInstance.GoogleSpreadsheet.SpreadsheetId).Execute();
            var sheetName = (string)await v_SheetName.EvaluateCode(engine);
            var sheetNames = new List<string>();

            foreach (var sheet in googleSpreadsheet.Sheets)
            {
                sheetNames.Add(sheet.Properties.Title);
            }

            // List.Contains compares strings exactly and with case, so "sheet1" tested against a
            // sheet titled "Sheet1" gives false, and so does a name with an extra space.
            var result = sheetNames.Contains(sheetName);
            await v_OutputUserVariableName.AssignVariable(engine, result);
        }

        public override void Render(IfrmCommandEditor editor, ICommandControls commandControls)
        {
            base.Render(editor, commandControls);
            // Adds the output variable control after whatever base.Render draws.
            commandControls.CreateDefaultOutputGroupFor("v_OutputUserVariableName", this, editor);
        }

        public override string GetDisplayValue()
        {
            return base.GetDisplayValue() + $" [Sheet '{v_SheetName}' - Store Boolean in '{v_OutputUserVariableName}' - Instance Name '{v_InstanceName}']";
        }
    }
}
