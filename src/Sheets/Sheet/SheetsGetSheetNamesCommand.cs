/*
 * Lists the titles of the sheets in the spreadsheet held by the session instance and stores them
 * as a List<string>. Unlike the sibling commands, it derives from ScriptCommand, so it declares
 * its own instance input, sets its own icon and needs no sheet name. RunCommand fetches the
 * spreadsheet once and copies each sheet's title in the order the response lists them.
 */
using Google.Apis.Sheets.v4.Data;
using RenlaTo.Commands.GoogleWorkspace.Library;
using RenlaTo.Commands.GoogleWorkspace.Properties;
using RenlaTo.Core.Attributes.PropertyAttributes;
using RenlaTo.Core.Command;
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
    [Description("This command retrieves a list of all Sheet names from an Sheets Spreadsheet.")]

    public class SheetsGetSheetNamesCommand : ScriptCommand
    {
        /// <summary>
        /// Evaluated at run time to an OBAppInstance whose Value must be an OBSheetsInstance; the
        /// double cast throws for any other object.
        /// </summary>
        [Required]
        [DisplayName("Sheets Instance Name")]
        [Description("Enter the unique instance that was specified in the **Create Session** command.")]
        [SampleUsage("MySheets365Instance")]
        [Remarks("Failure to enter the correct instance or failure to first call the **Create Session** command will cause an error.")]
        [Editor("VariableHelper", typeof(UIHelperType))]
        [CompatibleTypes(new Type[] { typeof(OBAppInstance) })]
        public string v_InstanceName { get; set; }

        /// <summary>
        /// Names the variable that receives the list; each run builds and stores a new list.
        /// </summary>
        [Required]
        [Editable(false)]
        [DisplayName("Output Sheet Name List Variable")]
        [Description("Create a new variable or select a variable from the list.")]
        [SampleUsage("vUserVariable")]
        [Remarks("New variables/arguments may be instantiated by utilizing the Ctrl+K/Ctrl+J shortcuts.")]
        [CompatibleTypes(new Type[] { typeof(List<string>) })]
        public string v_OutputUserVariableName { get; set; }

        public SheetsGetSheetNamesCommand()
        {
            CommandName = "SheetsGetSheetNamesCommand";
            SelectionName = "Sheets Get Sheet Names";
            CommandIcon = Resources.command_sheets;
            CommandEnabled = true;
        }

        public async override Task RunCommand(object sender)
        {
            var engine = (IAutomationEngineInstance)sender;

            var sheetsInstance = (OBSheetsInstance)((OBAppInstance)await v_InstanceName.EvaluateCode(engine)).Value;
            Spreadsheet googleSpreadsheet = sheetsInstance.Service.Spreadsheets.Get(sheetsInstance.GoogleSpreadsheet.SpreadsheetId).Execute();
            var listSheetNames = new List<string>();

            // Titles are copied exactly as the response gives them, with no sorting, trimming or
            // filtering.
            foreach (var sheet in googleSpreadsheet.Sheets)
            {
                listSheetNames.Add(sheet.Properties.Title);
            }

            await v_OutputUserVariableName.AssignVariable(engine, listSheetNames);
        }

        public override void Render(IfrmCommandEditor editor, ICommandControls commandControls)
        {
            base.Render(editor, commandControls);
            // nameof ties this control to the property name, while the output group below relies
            // on a literal string that must match its property by hand.
            commandControls.CreateDefaultInputGroupFor(nameof(v_InstanceName), this, editor);
            commandControls.CreateDefaultOutputGroupFor("v_OutputUserVariableName", this, editor);
        }

        public override string GetDisplayValue()
        {
            return base.GetDisplayValue() + $" [Store Sheet Name List in '{v_OutputUserVariableName}' - Instance Name '{v_InstanceName}']";
        }
    }
}
