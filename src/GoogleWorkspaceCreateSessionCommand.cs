using Google.Apis.Auth.OAuth2;
using Google.Apis.Util.Store;
using RenlaTo.Commands.GoogleWorkspace.Library;
using RenlaTo.Commands.GoogleWorkspace.Properties;
using RenlaTo.Core.Attributes.PropertyAttributes;
using RenlaTo.Core.Command;
using RenlaTo.Core.Enums;
using RenlaTo.Core.Interfaces;
using RenlaTo.Core.Model.ApplicationModel;
using RenlaTo.Core.Utilities.CommonUtilities;
using System.IO;
using System.Threading;

namespace RenlaTo.Commands.GoogleWorkspace
{
    /// <summary>
    /// Signs in to Google Workspace with an OAuth client secrets file and stores the credential
    /// under a new instance name, for the Gmail commands and the Sheets and Slides sessions.
    /// </summary>
    [Serializable]
    [Category("Google Workspace Commands")]
    [Description("This command creates a Google Workspace session instance.")]
    public class GoogleWorkspaceCreateSessionCommand : ScriptCommand
    {
        private static readonly string[] Scopes =
        {
            "https://mail.google.com/",
            "https://www.googleapis.com/auth/spreadsheets",
            "https://www.googleapis.com/auth/presentations",
            "https://www.googleapis.com/auth/documents",
            "https://www.googleapis.com/auth/drive"
        };

        [Required]
        [DisplayName("Google Workspace Instance Name")]
        [Description("Enter a unique name that will represent the application instance.")]
        [SampleUsage("MyGoogleWorkspaceInstance")]
        [Remarks("This unique name allows you to refer to the instance by name in future commands, ensuring that the commands you specify run against the correct application.")]
        [Editor("VariableHelper", typeof(UIHelperType))]
        [CompatibleTypes(new Type[] { typeof(OBAppInstance) })]
        public string v_InstanceName { get; set; }

        [Required]
        [DisplayName("Application Name")]
        [Description("Enter the name of the application registered with Google.")]
        [SampleUsage("\"MyApplication\" || vAppName")]
        [Remarks("")]
        [Editor("VariableHelper", typeof(UIHelperType))]
        [CompatibleTypes(new Type[] { typeof(string) })]
        public string v_AppName { get; set; }

        [Required]
        [DisplayName("Client Secrets File Path")]
        [Description("Enter the path of the OAuth client secrets file downloaded from the Google Cloud console.")]
        [SampleUsage("\"C:\\\\credentials.json\" || vClientSecretsPath")]
        [Remarks("")]
        [Editor("VariableHelper", typeof(UIHelperType))]
        [CompatibleTypes(new Type[] { typeof(string) })]
        public string v_ClientSecretsPath { get; set; }

        [Required]
        [DisplayName("Token Folder Path")]
        [Description("Enter the folder where the signed-in user's token is stored.")]
        [SampleUsage("\"C:\\\\GoogleTokens\" || vTokenFolder")]
        [Remarks("The first sign-in opens the browser; later ones read the token stored here.")]
        [Editor("VariableHelper", typeof(UIHelperType))]
        [CompatibleTypes(new Type[] { typeof(string) })]
        public string v_TokenFolderPath { get; set; }

        public GoogleWorkspaceCreateSessionCommand()
        {
            CommandName = "GoogleWorkspaceCreateSessionCommand";
            SelectionName = "Google Workspace Create Session";
            CommandEnabled = true;
            CommandIcon = Resources.command_googleworkspace;
        }

        public async override Task RunCommand(object sender)
        {
            var engine = (IAutomationEngineInstance)sender;

            var appName = (string)await v_AppName.EvaluateCode(engine);
            var clientSecretsPath = (string)await v_ClientSecretsPath.EvaluateCode(engine);
            var tokenFolderPath = (string)await v_TokenFolderPath.EvaluateCode(engine);

            UserCredential credential;
            using (var stream = new FileStream(clientSecretsPath, FileMode.Open, FileAccess.Read))
            {
                // A token already stored in the folder signs in without opening the browser.
                credential = await GoogleWebAuthorizationBroker.AuthorizeAsync(GoogleClientSecrets.FromStream(stream).Secrets,
                    Scopes, "user", CancellationToken.None, new FileDataStore(tokenFolderPath, true));
            }

            await new OBAppInstance(v_InstanceName, new GoogleWorkspaceAppInstance(credential, appName)).SetVariableValue(engine, v_InstanceName);
        }

        public override void Render(IfrmCommandEditor editor, ICommandControls commandControls)
        {
            base.Render(editor, commandControls);
            commandControls.CreateDefaultInputGroupFor(nameof(v_InstanceName), this, editor);
            commandControls.CreateDefaultInputGroupFor(nameof(v_AppName), this, editor);
            commandControls.CreateDefaultInputGroupFor(nameof(v_ClientSecretsPath), this, editor);
            commandControls.CreateDefaultInputGroupFor(nameof(v_TokenFolderPath), this, editor);
        }

        public override string GetDisplayValue()
        {
            return base.GetDisplayValue() + $" [Client Secrets '{v_ClientSecretsPath}' - New Instance Name '{v_InstanceName}']";
        }
    }
}
