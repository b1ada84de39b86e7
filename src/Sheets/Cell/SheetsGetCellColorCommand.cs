/*
 * Reads the effective background color of one cell in a named sheet and stores it as a
 * System.Drawing.Color in an engine variable. RunCommand evaluates the instance, sheet name and
 * cell location, then requests the spreadsheet with grid data limited to that one range. It
 * converts the API's fractional color channels to 0-255 ARGB values. Render adds the
 * output-variable control to the base editor controls.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using RenlaTo.Commands.GoogleWorkspace.Library;
using RenlaTo.Commands.GoogleWorkspace.Library.BaseClass.Sheets;
using RenlaTo.Core.Attributes.PropertyAttributes;
using RenlaTo.Core.Interfaces;
using RenlaTo.Core.Model.ApplicationModel;
using RenlaTo.Core.Utilities.CommonUtilities;
using Color = System.Drawing.Color;

namespace RenlaTo.Commands.GoogleWorkspace.Sheets.Cell
{
    [Serializable]
    [Category("Google Workspace Commands\\Sheets\\Cell")]
    [Description("This command gets the color from a specific cell in an Sheets Sheet.")]
    public class SheetsGetCellColorCommand : SheetsCellCommand
    {
        /// <summary>
        /// Names the engine variable that SetVariableValue writes the resulting Color into.
        /// </summary>
        [Required]
        [Editable(false)]
        [DisplayName("Output Color Variable")]
        [Description("Create a new variable or select a variable from the list.")]
        [SampleUsage("vUserVariable")]
        [Remarks("New variables/arguments may be instantiated by utilizing the Ctrl+K/Ctrl+J shortcuts.")]
        [CompatibleTypes(new Type[] { typeof(Color) })]
        public string v_OutputUserVariableName { get; set; }

        public SheetsGetCellColorCommand()
        {
            CommandName = "SheetsGetCellColorCommand";
            SelectionName = "Sheets Get Cell Color";
            CommandEnabled = true;
        }

        public async override Task RunCommand(object sender)
        {
            var engine = (IAutomationEngineInstance)sender;

            var vSheetsInstance = (OBAppInstance)await v_InstanceName.EvaluateCode(engine);
            OBSheetsInstance sheetsInstance = (OBSheetsInstance)vSheetsInstance.Value;

            var spreadSheet = sheetsInstance.Service.Spreadsheets.Get(sheetsInstance.GoogleSpreadsheet.SpreadsheetId).Execute();
            string sheetName = (string)await v_SheetName.EvaluateCode(engine);
            string cell = (string)await v_CellLocation.EvaluateCode(engine);

            // A second Get request is built so Ranges and IncludeGridData can be set. Without grid
            // data, the response carries no cell formats to read.
            var request = sheetsInstance.Service.Spreadsheets.Get(spreadSheet.SpreadsheetId);
            // Example: sheet "Sales" and cell "B3" give the range "Sales!B3".
            request.Ranges = sheetName + "!" + cell;
            request.IncludeGridData = true;
            var result = request.Execute();
            // Only the first sheet, row and value are read, so a multi-cell location yields the
            // top-left cell's color. An empty, unformatted cell comes back without row data; its
            // background is the default white.
            var color = result.Sheets[0].Data[0].RowData?[0].Values?[0].EffectiveFormat?.BackgroundColor ?? new Google.Apis.Sheets.v4.Data.Color { Red = 1, Green = 1, Blue = 1 };

            // The API gives the channels as fractions from 0 to 1; each is scaled to 0-255. Missing
            // colour channels become 0, and a missing alpha means opaque (255), as the API defines it.
            await VariableMethods.SetVariableValue(Color.FromArgb((int)Math.Round((color.Alpha ?? 1) * 255),
                                                                  (int)Math.Round((color.Red ?? 0) * 255),
                                                                  (int)Math.Round((color.Green ?? 0) * 255),
                                                                  (int)Math.Round((color.Blue ?? 0) * 255)), engine, v_OutputUserVariableName);
        }

        public override void Render(IfrmCommandEditor editor, ICommandControls commandControls)
        {
            base.Render(editor, commandControls);
            commandControls.CreateDefaultOutputGroupFor(nameof(v_OutputUserVariableName), this, editor);
        }

        public override string GetDisplayValue()
        {
            // The bracketed text lists the stored expressions for sheet, cell, output variable and
            // instance, without evaluating them.
            return base.GetDisplayValue() + $" [Sheet '{v_SheetName}' - Cell '{v_CellLocation}' - Store Color in '{v_OutputUserVariableName}' - Instance Name '{v_InstanceName}']";
        }
    }
}
