using System;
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
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Data;
using static Google.Apis.Sheets.v4.SpreadsheetsResource.ValuesResource.GetRequest;

namespace RenlaTo.Commands.GoogleWorkspace.Sheets.Range
{
    [Serializable]
    [Category("Google Workspace Commands\\Sheets\\Range")]
    [Description("This command gets the range from an Sheets Sheet and stores it in a DataTable.")]
    public class SheetsGetRangeCommand : SheetsRangeCommand
    {
        [Required]
        [DisplayName("Add Headers")]
        [SelectionOption("Yes")]
        [SelectionOption("No")]
        [Description("When selected, the column headers from the specified spreadsheet range are also extracted.")]
        [SampleUsage("")]
        [Remarks("")]
        public string v_AddHeaders { get; set; }

        [Required]
        [Editable(false)]
        [DisplayName("Output DataTable Variable")]
        [Description("Create a new variable or select a variable from the list.")]
        [SampleUsage("vUserVariable")]
        [Remarks("New variables/arguments may be instantiated by utilizing the Ctrl+K/Ctrl+J shortcuts.")]
        [CompatibleTypes(new Type[] { typeof(DataTable) })]
        public string v_OutputUserVariableName { get; set; }

        public SheetsGetRangeCommand()
        {
            //Setup command UI
            CommandName = "SheetsGetRangeCommand";
            SelectionName = "Sheets Get Range";
            CommandEnabled = true;

            //Override default values
            v_AddHeaders = "Yes";
        }

        public async override Task RunCommand(object sender)
        {
            //Setup Engine
            var engine = (IAutomationEngineInstance)sender;

            //Get Service Account Object
            var sheetsInstance = (OBSheetsInstance)((OBAppInstance)await v_InstanceName.EvaluateCode(engine)).Value;

            //Evaluate input strings
            var sheetName = (string)await v_SheetName.EvaluateCode(engine);
            var inputRangeString = (string)await v_Range.EvaluateCode(engine);

            //Get the sheet information
            var googleSheetsFile = sheetsInstance.Service.Spreadsheets.Get(sheetsInstance.GoogleSpreadsheet.SpreadsheetId).Execute();

            // Reading the whole sheet returns the sheet's whole grid, which gives the end for open
            // ranges.
            string inputRange = string.Empty,
                range = SheetsHelper.GetValuesRequest(sheetsInstance.Service, googleSheetsFile.SpreadsheetId, sheetName, MajorDimensionEnum.ROWS).Range;

            //If input range does not have an end integer, get values like "A:"
            if (inputRangeString.Split(':').Length == 2 && inputRangeString.Split(':')[1] == "")
            {
                // Dropping the sheet prefix leaves something like "A1:Z1000". Its end cell replaces
                // the open end, so "B3:" becomes "B3:Z1000".
                string[] rangeSplit = range.Replace(sheetName + "!", string.Empty).Split(':');
                // If the grid is one cell, the range has no colon, rangeSplit has only one element
                // and the next line throws.
                rangeSplit[0] = inputRangeString.Replace(":", string.Empty);
                inputRange = rangeSplit[0] + ":" + rangeSplit[1];
            }
            else
            {
                //If input range does have an end integer, ex "A:H", call ValidateRange for "A1:H" for example
                inputRange = inputRangeString;
            }

            //Check to see if the range is valid
            inputRange = SheetsHelper.ValidateRange(sheetName, inputRange);

            //Serialize the Google values request response
            var serializedObject = JsonConvert.SerializeObject(SheetsHelper.GetValuesRequest(sheetsInstance.Service, googleSheetsFile.SpreadsheetId, inputRange, MajorDimensionEnum.ROWS).Values);

            //Deserialize into a list of object lists
            List<List<object>> deserializedObject = JsonConvert.DeserializeObject<List<List<object>>>(serializedObject);

            //Create a dataTable from the deserialized range
            DataTable sheetData = SheetsHelper.GetRangeToDataTable(deserializedObject, v_AddHeaders);

            //Store Sheets DataTable into a DataTable Variable
            await VariableMethods.SetVariableValue(sheetData, engine, v_OutputUserVariableName);
        }

        public override void Render(IfrmCommandEditor editor, ICommandControls commandControls)
        {
            base.Render(editor, commandControls);

            commandControls.CreateDefaultDropdownGroupFor("v_AddHeaders", this, editor);
            commandControls.CreateDefaultOutputGroupFor("v_OutputUserVariableName", this, editor);
        }

        public override string GetDisplayValue()
        {
            return base.GetDisplayValue() + $" [Sheet '{v_SheetName}' - Range '{v_Range}' - Store DataTable in '{v_OutputUserVariableName}' - Instance Name '{v_InstanceName}']";
        }
    }
}
