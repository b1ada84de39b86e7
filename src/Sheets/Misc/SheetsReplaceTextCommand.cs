/*
 * A workflow command that replaces text across one named sheet of a spreadsheet. It evaluates the
 * instance, sheet name, find text and replacement text, then refetches the spreadsheet to look up
 * the sheet's numeric id by name. It then sends one FindReplace request, limited to that sheet,
 * through SheetsHelper.UpdateSpreadsheetRequest.
 */
using Google.Apis.Sheets.v4.Data;
using RenlaTo.Commands.GoogleWorkspace.Library;
using RenlaTo.Commands.GoogleWorkspace.Library.BaseClass.Sheets;
using RenlaTo.Core.Attributes.PropertyAttributes;
using RenlaTo.Core.Command;
using RenlaTo.Core.Enums;
using RenlaTo.Core.Interfaces;
using RenlaTo.Core.Model.ApplicationModel;
using RenlaTo.Core.Utilities.CommonUtilities;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace RenlaTo.Commands.GoogleWorkspace.Sheets.Misc
{
    [Serializable]
    [Category("Google Workspace Commands\\Sheets\\Misc")]
    [Description("This command finds occurences of a string in the active Sheet of an Sheets Spreadsheet and replaces them with a new string.")]
    public class SheetsReplaceTextCommand : SheetsCommand
    {
        [Required]
        [DisplayName("Find")]
        [Description("Enter the text to find.")]
        [SampleUsage("\"old text\" || vFindText")]
        [Remarks("")]
        [Editor("VariableHelper", typeof(UIHelperType))]
        [CompatibleTypes(new Type[] { typeof(string) })]
        public string v_FindText { get; set; }

        [Required]
        [DisplayName("Replace")]
        [Description("Enter the text to replace with.")]
        [SampleUsage("\"new text\" || vReplaceText")]
        [Remarks("")]
        [Editor("VariableHelper", typeof(UIHelperType))]
        [CompatibleTypes(new Type[] { typeof(string) })]
        public string v_ReplaceWithText { get; set; }

        public SheetsReplaceTextCommand()
        {
            CommandName = "SheetsReplaceTextCommand";
            SelectionName = "Sheets Replace Text";
            CommandEnabled = true;
        }
        public async override Task RunCommand(object sender)
        {
            var engine = (IAutomationEngineInstance)sender;

            var instance = (OBSheetsInstance)((OBAppInstance)await v_InstanceName.EvaluateCode(engine)).Value;
            var sheetName = (string)await v_SheetName.EvaluateCode(engine);
            var findText = (string)await v_FindText.EvaluateCode(engine);
            var replaceWithText = (string)await v_ReplaceWithText.EvaluateCode(engine);
                        
            // The spreadsheet is fetched again rather than taken from the instance, so the sheet
            // lookup sees the sheets as they exist at run time.
            var googleSpreadsheet = instance.Service.Spreadsheets.Get(instance.GoogleSpreadsheet.SpreadsheetId).Execute();

            var sheetId = SheetsHelper.GetSheetId(googleSpreadsheet, sheetName);
            // A GridRange with only SheetId set, and no row or column bounds, covers the whole
            // sheet.
            var ocurrenceRange = new GridRange { SheetId = sheetId };

            // Matching is case-sensitive and compares the whole cell content. With Find "cat", a
            // cell holding exactly "cat" is replaced, while cells holding "Cat" or "cats" are left
            // as they are.
            var request = new FindReplaceRequest
            {
                Find = findText,
                Replacement = replaceWithText,
                MatchCase = true,
                MatchEntireCell = true,
                Range = ocurrenceRange
            };

            // The FindReplace request is wrapped in a generic Request before it is handed to
            // SheetsHelper along with the service and the refetched spreadsheet.
            SheetsHelper.UpdateSpreadsheetRequest(new Request { FindReplace = request }, instance.Service, googleSpreadsheet);

        }
        public override void Render(IfrmCommandEditor editor, ICommandControls commandControls)
        {
            base.Render(editor, commandControls);
            // Adds input controls for the find and replacement fields after the base class fields.
            commandControls.CreateDefaultInputGroupFor("v_FindText", this, editor);
            commandControls.CreateDefaultInputGroupFor("v_ReplaceWithText", this, editor);
        }

        public override string GetDisplayValue()
        {
            // Shows the unevaluated expressions, so a variable appears by its name.
            return base.GetDisplayValue() + $" [Sheet '{v_SheetName}' - Find '{v_FindText}' - Replace '{v_ReplaceWithText}' - Instance Name '{v_InstanceName}']";
        }
    }
}
