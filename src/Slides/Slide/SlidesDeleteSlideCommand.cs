/*
 * Deletes one whole slide from the session's presentation. RunCommand resolves the instance
 * variable, fetches the presentation as it stands and stops with an error when there are no
 * slides. It picks the slide by First, Last or an evaluated index. It then sends a single
 * DeleteObject request carrying that slide's object id through
 * SlidesHelper.UpdatePresentationRequest. The editor shares SlidesHelper's location handler,
 * through the dropdown's change event and Shown.
 */
using Google.Apis.Slides.v1.Data;
using Newtonsoft.Json;
using RenlaTo.Commands.GoogleWorkspace.Library;
using RenlaTo.Core.Attributes.PropertyAttributes;
using RenlaTo.Core.Command;
using RenlaTo.Core.Enums;
using RenlaTo.Core.Interfaces;
using RenlaTo.Core.Model.ApplicationModel;
using RenlaTo.Core.Utilities.CommonUtilities;
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;

namespace RenlaTo.Commands.GoogleWorkspace.Slides.Slide
{
    [Serializable]
    [Category("Google Workspace Commands\\Slides\\Slide")]
    [Description("This command deletes a Google Slide.")]
    public class SlidesDeleteSlideCommand : ScriptCommand, ISlidesCommand
    {
        [Required]
        [DisplayName("Slides Instance Name")]
        [Description("Enter the unique instance that was specified in the **Create Session** command.")]
        [SampleUsage("MyDocsInstance")]
        [Remarks("Failure to enter the correct instance or failure to first call the **Create Session** command will cause an error.")]
        [Editor("VariableHelper", typeof(UIHelperType))]
        [CompatibleTypes(new Type[] { typeof(OBAppInstance) })]
        public string v_InstanceName { get; set; }

        [Required]
        [DisplayName("Slide Location")]
        [SelectionOption("First")]
        [SelectionOption("Last")]
        [SelectionOption("Index")]
        [Description("Indicate the position of the slide to delete.")]
        [SampleUsage("")]
        [Remarks("")]
        public string v_SlideLocation { get; set; }

        [Required]
        [DisplayName("Slide Index")]
        [Description("Enter the index of the slide to delete.")]
        [SampleUsage("0 || vSlideIndex")]
        [Remarks("")]
        [Editor("VariableHelper", typeof(UIHelperType))]
        [CompatibleTypes(new Type[] { typeof(int) })]
        public string v_SlideIndex { get; set; }

        public SlidesDeleteSlideCommand()
        {
            CommandName = "SlidesDeleteSlideCommand";
            SelectionName = "Slides Delete Slide";
            CommandEnabled = true;
            CommandIcon = Properties.Resources.command_slides;

            v_SlideLocation = "Last";
        }

        public async override Task RunCommand(object sender)
        {
            var engine = (IAutomationEngineInstance)sender;

            var slidesInstance = (OBSlidesInstance)((OBAppInstance)await v_InstanceName.EvaluateCode(engine)).Value;

            var presentation = slidesInstance.Service.Presentations.Get(slidesInstance.GooglePresentation.PresentationId).Execute();
            IList<Page> presentationSlides = presentation.Slides;
            // Guards both a missing slide list and an empty one before any indexing, which is what
            // lets "Last" rely on Count - 1 being at least 0.
            if ((presentationSlides?.Count() ?? 0) == 0)
                throw new System.Exception("No slide found in the presentation to perform action, please use Add Slide Command to add a slide.");

            int index;
            switch (v_SlideLocation)
            {
                case "First":
                    index = 0;
                    break;
                case "Last":
                    // Zero-based: in a 4-slide deck, "Last" deletes the slide at index 3.
                    index = presentationSlides.Count - 1;
                    break;
                default:
                    // No range check is made: an index outside 0 to Count - 1 fails at the indexer
                    // on the next statement, before any request is sent.
                    index = (int)await v_SlideIndex.EvaluateCode(engine);
                    break;
            }

            // The id is taken from the freshly fetched page list, so it names the slide currently
            // at that position.
            string objectId = presentationSlides[index].ObjectId;
            DeleteObjectRequest requestDeleteObject = new DeleteObjectRequest();
            requestDeleteObject.ObjectId = objectId;

            Request request = new Request();
            request.DeleteObject = requestDeleteObject;

            // One request is sent on its own; the remaining slides shift down, so a stored index
            // may refer to a different slide afterwards.
            SlidesHelper.UpdatePresentationRequest(request, slidesInstance.Service, slidesInstance.GooglePresentation);
        }

        public override void Render(IfrmCommandEditor editor, ICommandControls commandControls)
        {
            base.Render(editor, commandControls);
            commandControls.CreateDefaultInputGroupFor(nameof(v_InstanceName), this, editor);
            // Hooks the first ComboBox of the location group to the shared helper through the
            // wrapper method below.
            commandControls.CreateDefaultDropdownGroupFor(nameof(v_SlideLocation), this, editor).OfType<ComboBox>().First().SelectedIndexChanged += SlideLocation_SelectedIndexChanged;
            commandControls.CreateDefaultInputGroupFor(nameof(v_SlideIndex), this, editor);
        }

        public override string GetDisplayValue()
        {
            // For example, "Last" gives 'Last', while "Index" with v_SlideIndex "vIdx" gives
            // 'Index - vIdx'.
            return base.GetDisplayValue() + $" [Slide Location '{v_SlideLocation}{(v_SlideLocation == "Index" ? " - " + v_SlideIndex : "")}' - Instance Name '{v_InstanceName}']";
        }
        public override void Shown()
        {
            base.Shown();
            // A null sender and null arguments let the shared handler run once for the location
            // already set when the editor opens.
            SlidesHelper.SlideLocation_SelectedIndexChanged(null, null, this);
        }
        private void SlideLocation_SelectedIndexChanged(object s, EventArgs e) { SlidesHelper.SlideLocation_SelectedIndexChanged(s, e, this); }
    }
}
