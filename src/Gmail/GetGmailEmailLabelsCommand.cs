/*
 * Reads the label IDs of one Gmail message and stores them as a List<string> in a script variable.
 * RunCommand evaluates the session instance and the MimeMessage and builds a GmailService from the
 * session credential. It fetches the message by the MimeMessage's MessageId and copies the
 * message's LabelIds into a new list. MessageId is the only part of the MimeMessage read, so it
 * has to hold a Gmail API message id.
 */
using Google.Apis.Gmail.v1;
using Google.Apis.Services;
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
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using MimeKit;

namespace RenlaTo.Commands.GoogleWorkspace.Gmail
{
    [Serializable]
    [Category("Google Workspace Commands\\Gmail")]
    [Description("This command gets the labels of a selected email using the Gmail API.")]
    public class GetGmailEmailLabelsCommand : ScriptCommand
    {
        [Required]
        [DisplayName("Google Workspace Instance Name")]
        [Description("Enter the unique instance that was specified in the **Create Session** command.")]
        [SampleUsage("MyGoogleWorkspaceInstance")]
        [Remarks("Failure to enter the correct instance or failure to first call the **Create Session** command will cause an error.")]
        [Editor("VariableHelper", typeof(UIHelperType))]
        [CompatibleTypes(new Type[] { typeof(OBAppInstance) })]
        public string v_InstanceName { get; set; }

        /// <summary>
        /// MessageId is sent as the id of a Gmail messages.get request; a value Gmail does not
        /// recognise makes that request throw.
        /// </summary>
        [Required]
        [DisplayName("MimeMessage")]
        [Description("Enter the MimeMessage to get labels from.")]
        [SampleUsage("vMimeMessage")]
        [Remarks("*Note* Only supports mime messages fetched from Get Google Workspace Emails Command.")]
        [Editor("VariableHelper", typeof(UIHelperType))]
        [CompatibleTypes(new Type[] { typeof(MimeMessage) })]
        public string v_MimeMessage { get; set; }

        /// <summary>
        /// Receives a new List&lt;string&gt; of label ids, empty when the message has none.
        /// </summary>
        [Required]
        [Editable(false)]
        [DisplayName("Output Label List Variable")]
        [Description("Create a new variable or select a variable from the list.")]
        [SampleUsage("vUserVariable")]
        [Remarks("New variables/arguments may be instantiated by utilizing the Ctrl+K/Ctrl+J shortcuts.")]
        [CompatibleTypes(new Type[] { typeof(List<string>) })]
        public string v_OutputUserVariableName { get; set; }

        public GetGmailEmailLabelsCommand()
        {
            CommandName = "GetGmailEmailLabelsCommand";
            SelectionName = "Get Gmail Email Labels";
            CommandEnabled = true;
            CommandIcon = Resources.command_gmail;
        }

        public async override Task RunCommand(object sender)
        {
            //get parameter values
            var engine = (IAutomationEngineInstance)sender;

            // Casts both levels directly; a wrong type throws InvalidCastException, and a null
            // result throws NullReferenceException on Value.
            var googleWorkspaceAppInstance = (GoogleWorkspaceAppInstance)((OBAppInstance)await v_InstanceName.EvaluateCode(engine)).Value;
            var vMimeMessage = (MimeMessage)await v_MimeMessage.EvaluateCode(engine);

            // A new service is built on every run from the session's credential and application
            // name.
            var gmailService = new GmailService(new BaseClientService.Initializer()
            {
                HttpClientInitializer = googleWorkspaceAppInstance.Credential,
                ApplicationName = googleWorkspaceAppInstance.AppName,
            });

            // Runs synchronously for the authenticated account ("me"); if Execute throws, the
            // output variable is never set. The whole message resource is fetched, though only
            // LabelIds is used.
            var message = gmailService.Users.Messages.Get("me", vMimeMessage.MessageId).Execute();

            // A new list is made from LabelIds before it is stored; Gmail leaves LabelIds out (null)
            // for a message with no labels, which gives an empty list.
            await new List<string>(message.LabelIds ?? new List<string>()).SetVariableValue(engine, v_OutputUserVariableName);
        }

        public override void Render(IfrmCommandEditor editor, ICommandControls commandControls)
        {
            commandControls.CreateDefaultInputGroupFor(nameof(v_InstanceName), this, editor);
            commandControls.CreateDefaultInputGroupFor(nameof(v_MimeMessage), this, editor);
            commandControls.CreateDefaultOutputGroupFor(nameof(v_OutputUserVariableName), this, editor);
        }

        public override string GetDisplayValue()
        {
            // Shows the raw expression texts, not their evaluated values.
            return base.GetDisplayValue() + $" [MimeMessage '{v_MimeMessage}' - Store Labels List in '{v_OutputUserVariableName}' - Instance Name '{v_InstanceName}']";
        }
    }
}
