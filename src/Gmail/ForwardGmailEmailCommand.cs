/*
 * Forwards an existing MimeMessage through the Gmail API as a new message sent from the session's
 * account. RunCommand evaluates the instance and message expressions and builds a fresh
 * MimeMessage with a prefixed subject. GmailHelper fills in the recipients, then the original
 * text, HTML and attachments go into a BodyBuilder, with optional user text placed ahead of the
 * bodies. The builder becomes the message body only after every part is added; the result is
 * converted to a Gmail API Message and sent synchronously. Render and GetDisplayValue only expose
 * the six expression properties to the editor and the script listing.
 */
using Google.Apis.Gmail.v1;
using Google.Apis.Gmail.v1.Data;
using Google.Apis.Services;
using MimeKit;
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
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Message = Google.Apis.Gmail.v1.Data.Message;

namespace RenlaTo.Commands.GoogleWorkspace.Gmail
{
    [Serializable]
    [Category("Google Workspace Commands\\Gmail")]
    [Description("This command forwards an email using the Gmail API.")]
    public class ForwardGmailEmailCommand : ScriptCommand
    {
        /// <summary>
        /// Must evaluate to an OBAppInstance whose Value is a GoogleWorkspaceAppInstance;
        /// RunCommand casts both levels directly, so any other value throws InvalidCastException.
        /// </summary>
        [Required]
        [DisplayName("Google Workspace Instance Name")]
        [Description("Enter the unique instance that was specified in the **Create Session** command.")]
        [SampleUsage("MyGoogleWorkspaceInstance")]
        [Remarks("Failure to enter the correct instance or failure to first call the **Create Session** command will cause an error.")]
        [Editor("VariableHelper", typeof(UIHelperType))]
        [CompatibleTypes(new Type[] { typeof(OBAppInstance) })]
        public string v_InstanceName { get; set; }

        /// <summary>
        /// Only the subject, bodies and attachments of this message are carried into the forward;
        /// its recipients and other headers are not copied to the new message.
        /// </summary>
        [Required]
        [DisplayName("MimeMessage")]
        [Description("Enter the MimeMessage to forward.")]
        [SampleUsage("vMimeMessage")]
        [Remarks("")]
        [Editor("VariableHelper", typeof(UIHelperType))]
        [CompatibleTypes(new Type[] { typeof(MimeMessage) })]
        public string v_MimeMessage { get; set; }

        /// <summary>
        /// Each recipient expression may yield one address string or a List&lt;string&gt;; all
        /// three are handed to GmailHelper.AddRecipientsAndAttachments as raw expression text.
        /// </summary>
        [Required]
        [DisplayName("Recipient(s)")]
        [Description("Enter the email address(es) of the recipient(s).")]
        [SampleUsage("\"test@test.com\" || new List<string>() { \"test@test.com\", \"test2@test.com\" } || vEmailsList")]
        [Remarks("")]
        [Editor("VariableHelper", typeof(UIHelperType))]
        [CompatibleTypes(new Type[] { typeof(string), typeof(List<string>) })]
        public string v_Recipients { get; set; }

        [DisplayName("CC Recipient(s) (Optional)")]
        [Description("Enter the email address(es) of the CC recipient(s).")]
        [SampleUsage("\"test@test.com\" || new List<string>() { \"test@test.com\", \"test2@test.com\" } || vEmailsList")]
        [Remarks("")]
        [Editor("VariableHelper", typeof(UIHelperType))]
        [CompatibleTypes(new Type[] { typeof(string), typeof(List<string>) })]
        public string v_CcRecipients { get; set; }

        [DisplayName("BCC Recipient(s) (Optional)")]
        [Description("Enter the email address(es) of the BCC recipient(s).")]
        [SampleUsage("\"test@test.com\" || new List<string>() { \"test@test.com\", \"test2@test.com\" } || vEmailsList")]
        [Remarks("")]
        [Editor("VariableHelper", typeof(UIHelperType))]
        [CompatibleTypes(new Type[] { typeof(string), typeof(List<string>) })]
        public string v_BccRecipients { get; set; }

        /// <summary>
        /// Checked as raw expression text before evaluation: an empty expression is never
        /// evaluated, and the original bodies are copied as they are.
        /// </summary>
        [DisplayName("Email Body (Optional)")]
        [Description("Enter text to be used as the email body.")]
        [SampleUsage("$\"Everything ran ok at {DateTime.Now}\" || vBody")]
        [Remarks("")]
        [Editor("VariableHelper", typeof(UIHelperType))]
        [CompatibleTypes(new Type[] { typeof(string) })]
        public string v_Body { get; set; }

        public ForwardGmailEmailCommand()
        {
            CommandName = "ForwardGmailEmailCommand";
            SelectionName = "Forward Gmail Email";
            CommandEnabled = true;
            CommandIcon = Resources.command_gmail;
        }

        public async override Task RunCommand(object sender)
        {
            //get parameter values
            var engine = (IAutomationEngineInstance)sender;

            // A null evaluation result passes the OBAppInstance cast but then throws
            // NullReferenceException on Value.
            var googleWorkspaceAppInstance = (GoogleWorkspaceAppInstance)((OBAppInstance)await v_InstanceName.EvaluateCode(engine)).Value;
            var vMimeMessageToForward = (MimeMessage)await v_MimeMessage.EvaluateCode(engine);

            // A new service is built on every run from the session's credential and application
            // name; nothing is kept between runs.
            var gmailService = new GmailService(new BaseClientService.Initializer()
            {
                HttpClientInitializer = googleWorkspaceAppInstance.Credential,
                ApplicationName = googleWorkspaceAppInstance.AppName,
            });

            MimeMessage message = new MimeMessage();

            // The subject is the only header taken from the original, passed through
            // SetEmailPrefix with the "FW: " prefix.
            message.Subject = vMimeMessageToForward.Subject.SetEmailPrefix("FW: ");

            BodyBuilder builder = new BodyBuilder();

            // The helper receives the same builder, so anything it adds only reaches the sent body
            // because ToMessageBody runs later; this call must stay before that line.
            await GmailHelper.AddRecipientsAndAttachments(engine, message, builder, v_Recipients, v_CcRecipients, v_BccRecipients, string.Empty, true);

            //add text if specified
            if (!string.IsNullOrEmpty(v_Body))
            {
                var strEmailText = (string)await v_Body.EvaluateCode(engine);

                // Example: body text "See below" and original TextBody "Hi" give "See below\nHi";
                // a null original TextBody concatenates as empty, leaving "See below\n".
                builder.TextBody = strEmailText + "\n" + vMimeMessageToForward.TextBody;

                // The user text goes into HTML only when the original has an HTML part; otherwise
                // HtmlBody stays unset and the forward carries text only.
                if (vMimeMessageToForward.HtmlBody != null)
                {
                    builder.HtmlBody = strEmailText + "\n" + vMimeMessageToForward.HtmlBody;
                }
            }
            else
            {
                // Without user text both bodies are copied as they are, nulls included, so the
                // forward keeps the original's mix of text and HTML parts.
                builder.TextBody = vMimeMessageToForward.TextBody;
                builder.HtmlBody = vMimeMessageToForward.HtmlBody;
            }

            // Add the attachment(s)
            if (vMimeMessageToForward.Attachments != null)
            {
                // ToList takes a snapshot before adding; the same MimeEntity objects, not copies,
                // go into the builder, so the parts are shared with the original message.
                foreach (MimeEntity attachment in vMimeMessageToForward.Attachments.ToList())
                {
                    builder.Attachments.Add(attachment);
                }
            }

            // Assembles text, HTML and attachments into the final MIME structure; builder changes
            // after this line would not reach the sent message.
            message.Body = builder.ToMessageBody();

            Message messageToSend = GmailHelper.ConvertMimeMessageToMessage(message);
            // "me" addresses the account the credential belongs to. Execute blocks until Gmail
            // answers and throws on an API error, which ends the command without sending.
            gmailService.Users.Messages.Send(messageToSend, "me").Execute();
        }

        public override void Render(IfrmCommandEditor editor, ICommandControls commandControls)
        {
            commandControls.CreateDefaultInputGroupFor(nameof(v_InstanceName), this, editor);
            commandControls.CreateDefaultInputGroupFor(nameof(v_MimeMessage), this, editor);
            commandControls.CreateDefaultInputGroupFor(nameof(v_Recipients), this, editor);
            commandControls.CreateDefaultInputGroupFor(nameof(v_CcRecipients), this, editor);
            commandControls.CreateDefaultInputGroupFor(nameof(v_BccRecipients), this, editor);
            commandControls.CreateDefaultInputGroupFor(nameof(v_Body), this, editor);
        }

        public override string GetDisplayValue()
        {
            // Shows the raw expression texts, not their evaluated values.
            return base.GetDisplayValue() + $" [MimeMessage '{v_MimeMessage}' - Recipients '{v_Recipients}' - Instance Name '{v_InstanceName}']";
        }
    }
}
