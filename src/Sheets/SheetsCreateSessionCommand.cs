using Google.Apis.Drive.v3.Data;
using Google.Apis.Sheets.v4;
using Google.Apis.Sheets.v4.Data;
using RenlaTo.Commands.GoogleWorkspace.Library;
using RenlaTo.Core.Attributes.PropertyAttributes;
using RenlaTo.Core.Command;
using RenlaTo.Core.Enums;
using RenlaTo.Core.Interfaces;
using RenlaTo.Core.Model.ApplicationModel;
using RenlaTo.Core.Utilities.CommonUtilities;
using System.Windows.Forms;

namespace RenlaTo.Commands.GoogleWorkspace.Sheets
{
    /// <summary>
    /// Opens a Sheets session on either a new or an existing spreadsheet and stores it under a new
    /// instance name, so later Sheets commands can reach the service and spreadsheet through that
    /// name.
    /// </summary>
    [Serializable]
    [Category("Google Workspace Commands\\Sheets")]
    [Description("This command creates a Sheets session instance.")]
    public class SheetsCreateSessionCommand : ScriptCommand
    {
        [Required]
        [DisplayName("Google Workspace Instance Name")]
        [Description("Enter the unique instance that was specified in the **Create Session** command.")]
        [SampleUsage("MyGoogleWorkspaceInstance")]
        [Remarks("Failure to enter the correct instance or failure to first call the **Create Session** command will cause an error.")]
        [Editor("VariableHelper", typeof(UIHelperType))]
        [CompatibleTypes(new Type[] { typeof(OBAppInstance) })]
        public string v_InstanceName { get; set; }

        [Required]
        [DisplayName("Sheets Instance Name")]
        [Description("Enter a unique name that will represent the application instance.")]
        [SampleUsage("MySheetsInstance")]
        [Remarks("This unique name allows you to refer to the instance by name in future commands, ensuring that the commands you specify run against the correct application.")]
        [Editor("VariableHelper", typeof(UIHelperType))]
        [CompatibleTypes(new Type[] { typeof(OBAppInstance) })]
        public string v_InstanceName1 { get; set; }

        [Required]
        [DisplayName("New/Open Spreadsheet")]
        [SelectionOption("New Spreadsheet")]
        [SelectionOption("Open Spreadsheet")]
        [Description("Indicate whether to create a new Spreadsheet or to open an existing Spreadsheet.")]
        [SampleUsage("")]
        [Remarks("")]
        public string v_NewOpenSpreadsheet { get; set; }

        [Required]
        [DisplayName("FileItem")]
        [Description("Provide the FileItem of a Spreadsheet to use.")]
        [SampleUsage("vFileItem")]
        [Remarks("")]
        [Editor("VariableHelper", typeof(UIHelperType))]
        [CompatibleTypes(new Type[] { typeof(File) })]
        public string v_FileItem { get; set; }

        [Required]
        [DisplayName("New Spreadsheet Name")]
        [Description("Enter the name of the new spreadsheet.")]
        [SampleUsage("\"mySpreadsheet\" || vSpreadsheetName")]
        [Remarks("")]
        [Editor("VariableHelper", typeof(UIHelperType))]
        [CompatibleTypes(new Type[] { typeof(string) })]
        public string v_SpreadsheetName { get; set; }

        public SheetsCreateSessionCommand()
        {
            CommandName = "SheetsCreateSessionCommand";
            SelectionName = "Sheets Create Session Command";
            CommandEnabled = true;
            CommandIcon = Properties.Resources.command_sheets;

            v_NewOpenSpreadsheet = "New Spreadsheet";
        }

        public async override Task RunCommand(object sender)
        {
            var engine = (IAutomationEngineInstance)sender;

            var googleWorkspaceAppInstance = (GoogleWorkspaceAppInstance)((OBAppInstance)await v_InstanceName.EvaluateCode(engine)).Value;

            var service = new SheetsService(new Google.Apis.Services.BaseClientService.Initializer()
            {
                HttpClientInitializer = googleWorkspaceAppInstance.Credential,
                ApplicationName = googleWorkspaceAppInstance.AppName
            });

            Spreadsheet spreadsheet;
            if (v_NewOpenSpreadsheet == "New Spreadsheet")
            {
                string spreadsheetName = (string)await v_SpreadsheetName.EvaluateCode(engine);
                var requestBody = new Spreadsheet
                {
                    Properties = new SpreadsheetProperties { Title = spreadsheetName }
                };

                spreadsheet = service.Spreadsheets.Create(requestBody).Execute();
            }
            else
            {
                // The Drive file Id is used as the spreadsheet id.
                var fileItem = (File)await v_FileItem.EvaluateCode(engine);
                spreadsheet = service.Spreadsheets.Get(fileItem.Id).Execute();
            }

            await new OBAppInstance(v_InstanceName1, new OBSheetsInstance(service, spreadsheet)).SetVariableValue(engine, v_InstanceName1);
        }

        public override void Render(IfrmCommandEditor editor, ICommandControls commandControls)
        {
            base.Render(editor, commandControls);
            commandControls.CreateDefaultInputGroupFor(nameof(v_InstanceName), this, editor);
            commandControls.CreateDefaultInputGroupFor(nameof(v_InstanceName1), this, editor);
            commandControls.CreateDefaultDropdownGroupFor(nameof(v_NewOpenSpreadsheet), this, editor).OfType<ComboBox>().First().SelectedIndexChanged += NewOpenSpreadsheet_SelectedIndexChanged;
            commandControls.CreateDefaultInputGroupFor(nameof(v_FileItem), this, editor);
            commandControls.CreateDefaultInputGroupFor(nameof(v_SpreadsheetName), this, editor);
        }

        public override string GetDisplayValue()
        {
            return base.GetDisplayValue() + $" [Instance Name '{v_InstanceName}' - New Instance Name '{v_InstanceName1}']";
        }

        public override void Shown()
        {
            base.Shown();
            NewOpenSpreadsheet_SelectedIndexChanged(null, null);
        }

        private void NewOpenSpreadsheet_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!HasRendered)
                return;

            if (v_NewOpenSpreadsheet == "Open Spreadsheet")
                SwapControls(new string[] { nameof(v_FileItem) }, new string[] { nameof(v_SpreadsheetName) });
            else
                SwapControls(new string[] { nameof(v_SpreadsheetName) }, new string[] { nameof(v_FileItem) });
        }
    }
}
