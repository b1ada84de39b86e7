/*
 * Applies a number format, a horizontal alignment and a font to a cell range in a Google Sheets
 * spreadsheet, and manages the editor inputs for choosing them. RunCommand resolves the Sheets
 * instance, reads the spreadsheet metadata to find the sheet id, and turns an A1-style range into
 * a zero-based GridRange. It then builds a NumberFormat from the chosen data type and sends two
 * RepeatCell requests through SheetsHelper. In the editor, Render builds the inputs and subscribes
 * to the data type dropdown. That handler, also run from Shown once rendering is done, swaps
 * groups of inputs to match v_DataType.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Threading.Tasks;
using RenlaTo.Commands.GoogleWorkspace.Library;
using RenlaTo.Commands.GoogleWorkspace.Library.BaseClass.Sheets;
using RenlaTo.Core.Attributes.PropertyAttributes;
using RenlaTo.Core.Command;
using RenlaTo.Core.Enums;
using RenlaTo.Core.Interfaces;
using RenlaTo.Core.Model.ApplicationModel;
using RenlaTo.Core.Utilities.CommonUtilities;
using Google.Apis.Sheets.v4;
using Google.Apis.Sheets.v4.Data;
using System.Drawing;
using System.Text.RegularExpressions;

namespace RenlaTo.Commands.GoogleWorkspace.Sheets.Range
{
    [Serializable]
    [Category("Google Workspace Commands\\Sheets\\Range")]
    [Description("This command sets the format of a selected range in an Sheets Sheet.")]
    public class SheetsFormatRangeCommand : SheetsRangeCommand
    {
        /// <summary>
        /// Picks the branch of the switch in RunCommand and the input groups swapped in
        /// DataType_SelectedIndexChanged. "General" and "Text" have no case of their own and fall
        /// to the default branch.
        /// </summary>
        [Required]
        [DisplayName("Data Type")]
        [SelectionOption("General")]
        [SelectionOption("Number")]
        [SelectionOption("Currency")]
        [SelectionOption("Percentage")]
        [SelectionOption("Date")]
        [SelectionOption("Time")]
        [SelectionOption("Text")]
        [SelectionOption("Custom")]
        [Description("Select a value from the list of available data types.")]
        [SampleUsage("")]
        [Remarks("")]
        public string v_DataType { get; set; }

        /// <summary>
        /// Used only for Number, Currency and Percentage. It is passed to SetFormatPattern as the
        /// raw "Yes" or "No" string, without evaluation.
        /// </summary>
        [Required]
        [DisplayName("Thousands Separator")]
        [SelectionOption("Yes")]
        [SelectionOption("No")]
        [Description("Select whether to place the thousands separator.")]
        [SampleUsage("")]
        [Remarks("")]
        public string v_ThousandsSeparator { get; set; }

        /// <summary>
        /// Evaluated only for the three numeric types, and the result is cast to int. The
        /// expression must therefore yield an integer, not a numeric string.
        /// </summary>
        [Required]
        [DisplayName("Number of Decimals")]
        [Description("Enter the number of decimals.")]
        [SampleUsage("2 || vDecimals")]
        [Remarks("")]
        [Editor("VariableHelper", typeof(UIHelperType))]
        [CompatibleTypes(new Type[] { typeof(int) })]
        public string v_DecimalNumbers { get; set; }

        /// <summary>
        /// Passed as-is to SetFormatPattern when the data type is Date. Unlike the text inputs, it
        /// is never evaluated.
        /// </summary>
        [Required]
        [DisplayName("Date Format")]
        [SelectionOption("m/d/yyyy")]
        [SelectionOption("dddd, mmmm dd, yyyy")]
        [SelectionOption("yyyy-mm-dd")]
        [SelectionOption("m/d")]
        [SelectionOption("m/d/yy")]
        [SelectionOption("mm/dd/yy")]
        [SelectionOption("d-mmm")]
        [SelectionOption("d-mmm-yy")]
        [SelectionOption("dd-mmm-yy")]
        [SelectionOption("mmm-yy")]
        [SelectionOption("mmmm-yy")]
        [SelectionOption("mmmm d, yyyy")]
        [SelectionOption("m/d/yy h:mm AM/PM")]
        [SelectionOption("m/d/yy h:mm")]
        [SelectionOption("d-mmm-yyyy")]
        [Description("Select a value from the list of available date formats.")]
        [SampleUsage("")]
        [Remarks("")]
        public string v_DateFormat { get; set; }

        /// <summary>
        /// Used only for Time, and passed unevaluated like the date format.
        /// </summary>
        [Required]
        [DisplayName("Time Format")]
        [SelectionOption("h:mm:ss AM/PM")]
        [SelectionOption("h:mm")]
        [SelectionOption("h:mm AM/PM")]
        [SelectionOption("h:mm:ss")]
        [SelectionOption("mm:ss.0")]
        [SelectionOption("d[h]:mm:ss")]
        [Description("Select a value from the list of available time formats.")]
        [SampleUsage("")]
        [Remarks("")]
        public string v_TimeFormat { get; set; }

        /// <summary>
        /// Evaluated only in the Custom branch, where its result becomes the pattern source.
        /// </summary>
        [DisplayName("Custom Format (Optional)")]
        [Description("Enter your custom string format.")]
        [SampleUsage("\"0.00_);[Red](0.00)\" || vCustomFormat")]
        [Remarks("")]
        [Editor("VariableHelper", typeof(UIHelperType))]
        [CompatibleTypes(new Type[] { typeof(string) })]
        public string v_CustomFormat { get; set; }

        /// <summary>
        /// Copied straight into CellFormat.HorizontalAlignment with no mapping.
        /// </summary>
        [Required]
        [DisplayName("Alignment")]
        [SelectionOption("Left")]
        [SelectionOption("Center")]
        [SelectionOption("Right")]
        [Description("Select a value from the list of available alignments.")]
        [SampleUsage("")]
        [Remarks("")]
        public string v_Alignment { get; set; }

        /// <summary>
        /// Sent unevaluated as the font family name.
        /// </summary>
        [Required]
        [DisplayName("Font")]
        [Description("Select a value from the list of available fonts.")]
        [SampleUsage("")]
        [Remarks("")]
        public string v_Font { get; set; }

        public SheetsFormatRangeCommand()
        {
            //Setup command UI
            CommandName = "SheetsFormatRangeCommand";
            SelectionName = "Sheets Format Range";
            CommandEnabled = true;

            //Override default values
            v_DataType = "General";
            v_ThousandsSeparator = "No";
            v_DecimalNumbers = "2";
            v_DateFormat = "m/d/yyyy";
            v_TimeFormat = "h:mm:ss AM/PM";
            v_Alignment = "Left";
            // Defaults to the system font of the machine running the editor, not a font read from
            // the sheet.
            v_Font = SystemFonts.DefaultFont.Name;
        }

        /// <summary>
        /// Every Sheets call here uses the one service and spreadsheet held by the evaluated
        /// instance.
        /// </summary>
        public async override Task RunCommand(object sender)
        {
            //Setup Engine
            var engine = (IAutomationEngineInstance)sender;

            //Get Service Account Object
            var sheetsInstance = (OBSheetsInstance)((OBAppInstance)await v_InstanceName.EvaluateCode(engine)).Value;

            //Evaluate input strings
            var sheetName = (string)await v_SheetName.EvaluateCode(engine);
            // Expected in A1 form such as "B2:D5". Only letters and digits are pulled out of each
            // side of the colon.
            string rangeToFormat = (string)await v_Range.EvaluateCode(engine);

            //Get the sheet information
            var googleSheetsFile = sheetsInstance.Service.Spreadsheets.Get(sheetsInstance.GoogleSpreadsheet.SpreadsheetId).Execute();

            //Get the sheet id of the current sheet
            int? sheetId = SheetsHelper.GetSheetId(googleSheetsFile, sheetName);

            //Split the range at the colon
            string[] rangesplit = rangeToFormat.Split(':');

            //Regex to parse alphabet only to get column names
            int firstCol = SheetsHelper.NumberFromSheetsColumn(Regex.Replace(rangesplit[0], @"[^A-Za-z]+", string.Empty));

            //Regex to parse integers only to get row numbers
            int firstRow = int.Parse(Regex.Match(rangesplit[0], @"\d+").Value);

            //Set the index for the last cell of the range
            int lastCol = SheetsHelper.NumberFromSheetsColumn(Regex.Replace(rangesplit[0], @"[^A-Za-z]+", string.Empty));
            // The end starts equal to the start, so "B2" alone formats a single cell. Tracing
            // "B2:D5": firstCol 2, firstRow 2, lastCol 4, lastRow 5, which gives a GridRange of
            // rows 1 to 5 and columns 1 to 4. The start indexes are zero-based and the end indexes
            // are exclusive.
            int lastRow = int.Parse(Regex.Match(rangesplit[0], @"\d+").Value);

            // An open end such as "B2:" splits into two parts with an empty second part. It is
            // then treated like a single cell.
            if (rangesplit.Length == 2 && rangesplit[1] != "")
            {
                // The end part must contain digits or int.Parse throws.
                lastCol = SheetsHelper.NumberFromSheetsColumn(Regex.Replace(rangesplit[1], @"[^A-Za-z]+", string.Empty));
                lastRow = int.Parse(Regex.Match(rangesplit[1], @"\d+").Value);
            }

            //Set the number format type and pattern
            var numberFormat = new NumberFormat();
            // Assigned only in the numeric branches, which each read it right after assignment.
            int decimalValue;
            // Each branch sets both Type and Pattern. Time uses type "DATE" because the Sheets API
            // has no separate time-only grouping here. Custom and the default branch use type
            // "TEXT", with the pattern coming from the overloads of SetFormatPattern.
            switch (v_DataType)
            {
                case "Number":
                    // The decimal count is evaluated here rather than earlier, so non-numeric
                    // types never need a valid value in that field.
                    decimalValue = (int)await v_DecimalNumbers.EvaluateCode(engine);
                    numberFormat.Type = "NUMBER";
                    numberFormat.Pattern = SheetsHelper.SetFormatPattern(v_DataType, v_ThousandsSeparator, decimalValue);
                    break;
                case "Currency":
                    decimalValue = (int)await v_DecimalNumbers.EvaluateCode(engine);
                    numberFormat.Type = "CURRENCY";
                    numberFormat.Pattern = SheetsHelper.SetFormatPattern(v_DataType, v_ThousandsSeparator, decimalValue);
                    break;
                case "Percentage":
                    decimalValue = (int)await v_DecimalNumbers.EvaluateCode(engine);
                    numberFormat.Type = "PERCENTAGE";
                    numberFormat.Pattern = SheetsHelper.SetFormatPattern(v_DataType, v_ThousandsSeparator, decimalValue);
                    break;
                case "Date":
                    numberFormat.Type = "DATE";
                    numberFormat.Pattern = SheetsHelper.SetFormatPattern(v_DataType, v_DateFormat);
                    break;
                case "Time":
                    numberFormat.Type = "DATE";
                    numberFormat.Pattern = SheetsHelper.SetFormatPattern(v_DataType, v_TimeFormat);
                    break;
                case "Custom":
                    // A local evaluated only in this branch, so an empty custom field is evaluated
                    // only when Custom is selected.
                    string customFormat = (string)await v_CustomFormat.EvaluateCode(engine);
                    numberFormat.Type = "TEXT";
                    numberFormat.Pattern = SheetsHelper.SetFormatPattern(customFormat);
                    break;
                default:
                    numberFormat.Type = "TEXT";
                    numberFormat.Pattern = SheetsHelper.SetFormatPattern(v_DataType);
                    break;
            }

            //Create a grid range to get the selected range of cells
            var gridRange = new GridRange
            {
                SheetId = sheetId,
                StartRowIndex = firstRow - 1,
                EndRowIndex = lastRow,
                StartColumnIndex = firstCol - 1,
                EndColumnIndex = lastCol
            };

            //Create a text format object to set the font
            var textFormat = new TextFormat
            {
                FontFamily = v_Font
            };

            // Create a cellformat object that will set the number format, 
            // horizontal alignment and font in a cell
            var cellFormat = new CellFormat
            {
                NumberFormat = numberFormat,
                HorizontalAlignment = v_Alignment,
                TextFormat = textFormat
            };

            //Create a celldata object to set the value as the result from the 
            //cell format constructed
            var cellData = new CellData
            {
                UserEnteredFormat = cellFormat
            };

            //Create a request to format the number format in the given range
            var request = new RepeatCellRequest
            {
                Range = gridRange,
                Cell = cellData,
                Fields = "userEnteredFormat.numberFormat, userEnteredFormat"
            };

            //Update the spreadsheet with the format for the number format
            var formatRequest = new Request
            {
                RepeatCell = request
            };

            // The first RepeatCell request sends the whole cellData with a mask that names
            // numberFormat and userEnteredFormat. It completes before the alignment and font
            // request below is built.
            SheetsHelper.UpdateSpreadsheetRequest(formatRequest, sheetsInstance.Service, googleSheetsFile);

            //Create a request to format the cell's horizontal alignment and font in the given range
            request = new RepeatCellRequest
            {
                Range = gridRange,
                Cell = cellData,
                Fields = "userEnteredFormat"
            };

            //Update the spreadsheet with the format for the text alignment and font
            var alignmentFormatRequest = new Request
            {
                RepeatCell = request
            };

            // The second request reuses the same gridRange and cellData with the mask
            // "userEnteredFormat". It therefore writes the number format, alignment and font to
            // the range again.
            SheetsHelper.UpdateSpreadsheetRequest(alignmentFormatRequest, sheetsInstance.Service, googleSheetsFile);
        }

        public override void Render(IfrmCommandEditor editor, ICommandControls commandControls)
        {
            base.Render(editor, commandControls);
            // The data type dropdown is the first ComboBox in its control group. Subscribing here
            // lets later selections re-run the input swap.
            commandControls.CreateDefaultDropdownGroupFor(nameof(v_DataType), this, editor).OfType<ComboBox>().First().SelectedIndexChanged += DataType_SelectedIndexChanged;
            commandControls.CreateDefaultDropdownGroupFor(nameof(v_ThousandsSeparator), this, editor);
            commandControls.CreateDefaultInputGroupFor(nameof(v_DecimalNumbers), this, editor);
            commandControls.CreateDefaultDropdownGroupFor(nameof(v_DateFormat), this, editor);
            commandControls.CreateDefaultDropdownGroupFor(nameof(v_TimeFormat), this, editor);
            commandControls.CreateDefaultInputGroupFor(nameof(v_CustomFormat), this, editor);
            commandControls.CreateDefaultDropdownGroupFor(nameof(v_Alignment), this, editor);
            // The font choices come from the font families installed where the editor runs, listed
            // by name.
            commandControls.CreateDefaultDropdownGroupFor(nameof(v_Font), this, editor, FontFamily.Families.Select(f => f.Name).ToArray());
        }

        public override string GetDisplayValue()
        {
            // Adds only the sheet, range, data type, alignment, font and instance. The format
            // details are left out of the summary.
            return base.GetDisplayValue() + $" [Sheet '{v_SheetName}' - Range '{v_Range}' - Data Type '{v_DataType}' - Alignment '{v_Alignment}' - Font '{v_Font}' - Instance Name '{v_InstanceName}']";
        }

        public override void Shown()
        {
            base.Shown();

            // Runs the swap once with the stored v_DataType. This makes a reopened command show
            // the inputs for its saved type before any selection change.
            DataType_SelectedIndexChanged(null, null);
        }

        private void DataType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Called from Shown and from the dropdown event. Before rendering, the controls to
            // swap do not exist yet.
            if (!HasRendered)
                return;

            // Each branch lists the settings used by that data type first and all other format
            // settings second. General, Text and any other value pass no first list, since none of
            // the five settings apply to them.
            if (v_DataType == "Number" || v_DataType == "Currency" || v_DataType == "Percentage")
                SwapControls(new string[] { "v_ThousandsSeparator", "v_DecimalNumbers" }, 
                    new string[] { "v_DateFormat", "v_TimeFormat", "v_CustomFormat" });
            else if (v_DataType == "Date")
                SwapControls(new string[] { "v_DateFormat" }, 
                    new string[] { "v_ThousandsSeparator", "v_DecimalNumbers",  "v_TimeFormat", "v_CustomFormat" });
            else if (v_DataType == "Time")
                SwapControls(new string[] { "v_TimeFormat" }, 
                    new string[] { "v_ThousandsSeparator", "v_DecimalNumbers","v_DateFormat", "v_CustomFormat" });
            else if (v_DataType == "Custom")
                SwapControls(new string[] { "v_CustomFormat" }, 
                    new string[] { "v_ThousandsSeparator", "v_DecimalNumbers","v_DateFormat", "v_TimeFormat" });
            else
                SwapControls(null, new string[] { "v_ThousandsSeparator", "v_DecimalNumbers", "v_DateFormat", "v_TimeFormat","v_CustomFormat" });
        }
    }
}
