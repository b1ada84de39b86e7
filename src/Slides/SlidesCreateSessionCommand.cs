/*
 * Opens a Google Slides session on top of an existing Google Workspace instance and stores it as a
 * new instance variable for the slide commands. RunCommand resolves the workspace instance and
 * builds a SlidesService from its credential and application name. It then either creates a
 * presentation titled with the evaluated name, or loads the one whose id comes from a Drive file
 * item. The service and presentation are wrapped in an OBSlidesInstance, and that in an
 * OBAppInstance named by v_InstanceName1. In the editor, Shown and the mode dropdown both call
 * NewOpenPresentation_SelectedIndexChanged, which swaps the file item and name fields.
 */
using Google.Apis.Drive.v3.Data;
using Google.Apis.Slides.v1;
using Google.Apis.Slides.v1.Data;
using RenlaTo.Commands.GoogleWorkspace.Library;
using RenlaTo.Core.Attributes.PropertyAttributes;
using RenlaTo.Core.Command;
using RenlaTo.Core.Enums;
using RenlaTo.Core.Interfaces;
using RenlaTo.Core.Model.ApplicationModel;
using RenlaTo.Core.Utilities.CommonUtilities;
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;

namespace RenlaTo.Commands.GoogleWorkspace.Slides
{
    [Serializable]
    [Category("Google Workspace Commands\\Slides")]
    [Description("This command creates a Slides session instance.")]
    public class SlidesCreateSessionCommand : ScriptCommand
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
        [DisplayName("Slides Instance Name")]
        [Description("Enter a unique name that will represent the application instance.")]
        [SampleUsage("MySlidesInstance")]
        [Remarks("This unique name allows you to refer to the instance by name in future commands, ensuring that the commands you specify run against the correct application.")]
        [Editor("VariableHelper", typeof(UIHelperType))]
        [CompatibleTypes(new Type[] { typeof(OBAppInstance) })]
        public string v_InstanceName1 { get; set; }

        [Required]
        [DisplayName("New/Open Presentation")]
        [SelectionOption("New Presentation")]
        [SelectionOption("Open Presentation")]
        [Description("Indicate whether to create a new Presentation or to open an existing Presentation.")]
        [SampleUsage("")]
        [Remarks("")]
        public string v_NewOpenPresentation { get; set; }

        [Required]
        [DisplayName("FileItem")]
        [Description("Provide the FileItem of a Presentation to use.")]
        [SampleUsage("vFileItem")]
        [Remarks("")]
        [Editor("VariableHelper", typeof(UIHelperType))]
        [CompatibleTypes(new Type[] { typeof(File) })]
        public string v_FileItem { get; set; }

        [Required]
        [DisplayName("New Presentation Name")]
        [Description("Enter the name of the new presentation.")]
        [SampleUsage("\"myPresentation\" || vPresentationName")]
        [Remarks("")]
        [Editor("VariableHelper", typeof(UIHelperType))]
        [CompatibleTypes(new Type[] { typeof(string) })]
        public string v_PresentationName { get; set; }

        public SlidesCreateSessionCommand()
        {
            CommandName = "SlidesCreateSessionCommand";
            SelectionName = "Slides Create Session Command";
            CommandEnabled = true;
            CommandIcon = Properties.Resources.command_slides;

            v_NewOpenPresentation = "New Presentation";
        }

        public async override Task RunCommand(object sender)
        {
            var engine = (IAutomationEngineInstance)sender;

            var googleWorkspaceAppInstance = (GoogleWorkspaceAppInstance)((OBAppInstance)await v_InstanceName.EvaluateCode(engine)).Value;

            // Create Google Slides API service.
            var service = new SlidesService(new Google.Apis.Services.BaseClientService.Initializer()
            {
                HttpClientInitializer = googleWorkspaceAppInstance.Credential,
                ApplicationName = googleWorkspaceAppInstance.AppName
            });

            Presentation presentation;
            if(v_NewOpenPresentation == "New Presentation")
            {
                string presentationName = (string)await v_PresentationName.EvaluateCode(engine);
                Presentation requestBody = new Presentation
                {
                    Title = presentationName
                };

                // The session keeps the Presentation returned here, including its service-assigned
                // id. The slide commands read PresentationId from it and fetch current content
                // themselves.
                presentation = service.Presentations.Create(requestBody).Execute();
            }
            else
            {
                var fileItem = (File)await v_FileItem.EvaluateCode(engine);
                // Both branches leave presentation assigned, so the session below is never built
                // around an unset value.
                presentation = service.Presentations.Get(fileItem.Id).Execute();
            }

            OBSlidesInstance googleSlides = new OBSlidesInstance(service, presentation);
            // The variable is written only after the create or open call succeeds, so a failure
            // leaves any earlier value of that variable in place.
            await new OBAppInstance(v_InstanceName1, googleSlides).SetVariableValue(engine, v_InstanceName1);
        }

        public override void Render(IfrmCommandEditor editor, ICommandControls commandControls)
        {
            base.Render(editor, commandControls);
            commandControls.CreateDefaultInputGroupFor(nameof(v_InstanceName), this, editor);
            commandControls.CreateDefaultInputGroupFor(nameof(v_InstanceName1), this, editor);
            // The first ComboBox of the mode group triggers the field swap whenever the choice
            // changes.
            commandControls.CreateDefaultDropdownGroupFor(nameof(v_NewOpenPresentation), this, editor).OfType<ComboBox>().First().SelectedIndexChanged += NewOpenPresentation_SelectedIndexChanged;
            commandControls.CreateDefaultInputGroupFor(nameof(v_FileItem), this, editor);
            commandControls.CreateDefaultInputGroupFor(nameof(v_PresentationName), this, editor);
        }

        public override string GetDisplayValue()
        {
            // Shows both names, for example "[Instance Name 'vWs' - New Instance Name 'vSlides']".
            return base.GetDisplayValue() + $" [Instance Name '{v_InstanceName}' - New Instance Name '{v_InstanceName1}']";
        }

        public override void Shown()
        {
            base.Shown();
            // Applies the swap once when the editor opens, for the mode already set.
            NewOpenPresentation_SelectedIndexChanged(null, null);
        }

        private void NewOpenPresentation_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Returns early until the command has rendered, so a call made before the controls
            // exist does nothing.
            if (!HasRendered)
                return;

            // The mode is read from v_NewOpenPresentation, not from the sender, so the null sender
            // passed by Shown behaves like a real change.
            if(v_NewOpenPresentation == "Open Presentation")
            {
                // Open mode passes the file item field first and the name field second; new mode
                // below passes them in reverse order.
                SwapControls(new string[] { nameof(v_FileItem) }, new string[] { nameof(v_PresentationName) });
            }
            else
            {
                SwapControls(new string[] { nameof(v_PresentationName) }, new string[] { nameof(v_FileItem) });
            }
        }
    }
}
