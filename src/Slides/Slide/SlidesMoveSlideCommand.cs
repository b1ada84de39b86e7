/*
 * Moves one slide of a Google Slides presentation to a new position. RunCommand evaluates the
 * instance and both indexes, then fetches the presentation to look up the slide's object id by its
 * current index. It sends a single UpdateSlidesPosition request through SlidesHelper with that id
 * and the new index as the insertion index. Render creates one plain input group for each of the
 * three properties.
 */
using RenlaTo.Commands.GoogleWorkspace.Library;
using RenlaTo.Core.Attributes.PropertyAttributes;
using RenlaTo.Core.Command;
using RenlaTo.Core.Enums;
using RenlaTo.Core.Interfaces;
using RenlaTo.Core.Model.ApplicationModel;
using RenlaTo.Commands.GoogleWorkspace.Properties;
using RenlaTo.Core.Utilities.CommonUtilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json;
using Google.Apis.Slides.v1.Data;

namespace RenlaTo.Commands.GoogleWorkspace.Slides.Slide
{
    [Serializable]
    [Category("Google Workspace Commands\\Slides\\Slide")]
    [Description("This command moves a Google Slide.")]
    public class SlidesMoveSlideCommand : ScriptCommand
    {
        [Required]
        [DisplayName("Slides Instance Name")]
        [Description("Enter the unique instance that was specified in the **Create Session** command.")]
        [SampleUsage("MyDocsInstance")]
        [Remarks("Failure to enter the correct instance or failure to first call the **Create Session** command will cause an error.")]
        [Editor("VariableHelper", typeof(UIHelperType))]
        [CompatibleTypes(new Type[] { typeof(OBAppInstance) })]
        public string v_InstanceName { get; set; }

        /// <summary>
        /// Zero-based, unlike the 1-based index of the add-image command; for example 0 selects the
        /// first slide.
        /// </summary>
        [Required]
        [DisplayName("Current Slide Index")]
        [Description("Enter the current position of the slide.")]
        [SampleUsage("0 || vSlideIndex")]
        [Remarks("")]
        [Editor("VariableHelper", typeof(UIHelperType))]
        [CompatibleTypes(new Type[] { typeof(int) })]
        public string v_SlideIndex { get; set; }

        /// <summary>
        /// Passed unchanged as the request's InsertionIndex, without any range check here.
        /// </summary>
        [Required]
        [DisplayName("New Slide Index")]
        [Description("Enter the new position of the slide.")]
        [SampleUsage("1 || vNewSlideIndex")]
        [Remarks("")]
        [Editor("VariableHelper", typeof(UIHelperType))]
        [CompatibleTypes(new Type[] { typeof(int) })]
        public string v_NewSlideIndex { get; set; }

        public SlidesMoveSlideCommand()
        {
            CommandName = "SlidesMoveSlideCommand";
            SelectionName = "Slides Move Slide";
            CommandEnabled = true;
            CommandIcon = Resources.command_slides;
        }

        public async override Task RunCommand(object sender)
        {
            var engine = (IAutomationEngineInstance)sender;
            var slidesInstance = (OBSlidesInstance)((OBAppInstance)await v_InstanceName.EvaluateCode(engine)).Value;

            // The presentation is fetched so that the current index can be turned into the slide's
            // object id, which is what the request needs.
            var presentation = slidesInstance.Service.Presentations.Get(slidesInstance.GooglePresentation.PresentationId).Execute();
            IList<Page> presentationSlides = presentation.Slides;

            var vSlideIndex = (int)await v_SlideIndex.EvaluateCode(engine);
            var newSlideIndex = (int)await v_NewSlideIndex.EvaluateCode(engine);

            // Example with slides [A, B, C]: a current index of 1 selects B's object id. There is
            // no empty-list or range check before this lookup.
            var slideId = presentationSlides[vSlideIndex].ObjectId;

            var moveSlideRequest = new UpdateSlidesPositionRequest();
            moveSlideRequest.InsertionIndex = newSlideIndex;
            // Only one object id is sent, so each run moves exactly one slide.
            moveSlideRequest.SlideObjectIds = new List<string>() { slideId };

            var request = new Request();
            request.UpdateSlidesPosition = moveSlideRequest;

            // SlidesHelper receives the request with the same service and presentation that were
            // used for the lookup.
            SlidesHelper.UpdatePresentationRequest(request, slidesInstance.Service, slidesInstance.GooglePresentation);
        }

        public override void Render(IfrmCommandEditor editor, ICommandControls commandControls)
        {
            // The property names are passed as string literals, so they must match the property
            // names exactly.
            commandControls.CreateDefaultInputGroupFor("v_InstanceName", this, editor);
            commandControls.CreateDefaultInputGroupFor("v_SlideIndex", this, editor);
            commandControls.CreateDefaultInputGroupFor("v_NewSlideIndex", this, editor);
        }

        public override string GetDisplayValue()
        {
            return base.GetDisplayValue() + $" [Current Index '{v_SlideIndex}' - New Index '{v_NewSlideIndex}' - Instance Name '{v_InstanceName}']";
        }
    }
}
