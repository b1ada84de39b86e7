/*
 * Lists drafts from the session's Gmail account that match an optional search query and stores
 * them in a script variable as a List<Draft>. RunCommand evaluates the instance, limit and filter
 * expressions and builds a GmailService from the session credential. It hands that service to
 * GetAllDrafts, which sends one list request and copies the returned drafts into a new list. In
 * the editor, the filter field carries a link label pointing to query syntax help.
 */
using Google.Apis.Gmail.v1;
using Google.Apis.Gmail.v1.Data;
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
using System.Windows.Forms;

namespace RenlaTo.Commands.GoogleWorkspace.Gmail
{
    [Serializable]
    [Category("Google Workspace Commands\\Gmail")]
    [Description("This command gets selected drafts using the Gmail API.")]
    public class GetGmailDraftsCommand : ScriptCommand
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
        /// Its evaluated text is set as the request's Q parameter, the Gmail search query applied
        /// to the drafts.
        /// </summary>
        [DisplayName("Filter (Optional)")]
        [Description("Enter a valid gmail filter string.")]
        [SampleUsage("\"is:unread\" || vFilter")]
        [Remarks("*Warning* Not providing a filter will return every email in the selected Mail Folder.")]
        [Editor("VariableHelper", typeof(UIHelperType))]
        [CompatibleTypes(new Type[] { typeof(string) })]
        public string v_Filter { get; set; }

        /// <summary>
        /// Defaults to "50" in the constructor; the value becomes the request's MaxResults.
        /// </summary>
        [Required]
        [DisplayName("Max Email Limit")]
        [Description("Enter the maximum number of emails to fetch.")]
        [SampleUsage("50 || vTop")]
        [Remarks("")]
        [Editor("VariableHelper", typeof(UIHelperType))]
        [CompatibleTypes(new Type[] { typeof(int) })]
        public string v_MaxAmount { get; set; }

        /// <summary>
        /// Receives the list from GetAllDrafts, which is empty rather than null when nothing
        /// matches.
        /// </summary>
        [Required]
        [Editable(false)]
        [DisplayName("Output Draft List Variable")]
        [Description("Create a new variable or select a variable from the list.")]
        [SampleUsage("vUserVariable")]
        [Remarks("New variables/arguments may be instantiated by utilizing the Ctrl+K/Ctrl+J shortcuts.")]
        [CompatibleTypes(new Type[] { typeof(List<Draft>) })]
        public string v_OutputUserVariableName { get; set; }

        public GetGmailDraftsCommand()
        {
            CommandName = "GetGmailDraftsCommand";
            SelectionName = "Get Gmail Drafts";
            CommandEnabled = true;
            CommandIcon = Resources.command_gmail;
            v_MaxAmount = "50";
        }

        public async override Task RunCommand(object sender)
        {
            //get parameter values
            var engine = (IAutomationEngineInstance)sender;
            var googleWorkspaceAppInstance = (GoogleWorkspaceAppInstance)((OBAppInstance)await v_InstanceName.EvaluateCode(engine)).Value;
            // The direct (int) cast needs a boxed int; a long, string or null result throws before
            // any request is built.
            var vMaxAmount = (int)await v_MaxAmount.EvaluateCode(engine);

            var filter = (string)await v_Filter.EvaluateCode(engine);

            var gmailService = new GmailService(new BaseClientService.Initializer()
            {
                HttpClientInitializer = googleWorkspaceAppInstance.Credential,
                ApplicationName = googleWorkspaceAppInstance.AppName,
            });

            // Runs synchronously, so the engine waits here for the list response.
            var draftsList = GetAllDrafts(gmailService, filter, vMaxAmount);

            await draftsList.SetVariableValue(engine, v_OutputUserVariableName);
        }

        public override void Render(IfrmCommandEditor editor, ICommandControls commandControls)
        {
            commandControls.CreateDefaultInputGroupFor(nameof(v_InstanceName), this, editor);
            // The filter group gets the documentation link label as an additional control beside
            // its default input.
            commandControls.CreateDefaultInputGroupFor(nameof(v_Filter), this, editor, new Control[] {
                CreateDocumentationLinkLabel(commandControls)});
            commandControls.CreateDefaultInputGroupFor(nameof(v_MaxAmount), this, editor);
            commandControls.CreateDefaultOutputGroupFor(nameof(v_OutputUserVariableName), this, editor);
        }

        public override string GetDisplayValue()
        {
            return base.GetDisplayValue() + $" [Filter '{v_Filter}' - Store Drafts List in '{v_OutputUserVariableName}' - Instance Name '{v_InstanceName}']";
        }

        public override void Shown()
        {
            base.Shown();
        }

        /// <summary>
        /// Builds a label whose text names the Gmail filter help and carries two documentation
        /// addresses, passed to CreateLinkLabelFor in this order.
        /// </summary>
        private LinkLabel CreateDocumentationLinkLabel(ICommandControls commandControls)
        {
            string text = "Gmail Filter Documentation";
            string documentationUrl1 = @"https://support.google.com/mail/answer/7190";
            string documentationUrl2 = @"https://sites.google.com/a/ism.de/apps-learning-center/home/mail/mail-search/advanced-search-operators";

            return commandControls.CreateLinkLabelFor(text, new string[] { documentationUrl1, documentationUrl2 });
        }

        /// <summary>
        /// Makes a single Drafts.List request for the authenticated account ("me") and follows no
        /// next-page token, so the result holds at most one page, capped by maxResults. Example:
        /// maxResults 50 with 120 matching drafts yields no more than 50 entries. Drafts in spam or
        /// trash are excluded by IncludeSpamTrash false.
        /// </summary>
        public List<Draft> GetAllDrafts(GmailService service, string filter, int maxResults)
        {
            try
            {
                List<Draft> drafts = new List<Draft>();

                var request = service.Users.Drafts.List("me");
                request.IncludeSpamTrash = false;
                request.Q = filter;
                request.MaxResults = maxResults;

                var response = request.Execute();

                // A null response or a null Drafts collection leaves the returned list empty
                // rather than null.
                if (response != null && response.Drafts != null)
                {
                    foreach (var draft in response.Drafts)
                        drafts.Add(draft);
                }

                return drafts;
            }
            catch (Exception)
            {
                // Exceptions from Execute reach the caller unchanged, with their original stack
                // trace.
                throw;
            }
        }
    }
}
