/*
 * Adds a Drive or YouTube video to one slide of a Google Slides presentation by sending a single
 * batch update request. RunCommand evaluates the session instance, offsets and video id, and
 * fetches the presentation to confirm it has slides and to find the target page. It then builds a
 * CreateVideo request with an object id made locally, sends it through SlidesHelper, and can write
 * that id to an output variable. v_SlideOptions decides whether the page comes from v_SlideId or
 * from v_SlideLocation with v_SlideIndex. Render hooks both dropdowns to SlidesHelper handlers,
 * and Shown runs the same handlers once when the editor opens.
 */
using Google.Apis.Slides.v1.Data;
using RenlaTo.Commands.GoogleWorkspace.Library;
using RenlaTo.Commands.GoogleWorkspace.Properties;
using RenlaTo.Core.Attributes.PropertyAttributes;
using RenlaTo.Core.Command;
using RenlaTo.Core.Enums;
using RenlaTo.Core.Interfaces;
using RenlaTo.Core.Model.ApplicationModel;
using RenlaTo.Core.Utilities.CommonUtilities;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace RenlaTo.Commands.GoogleWorkspace.Slides.Content
{
    [Serializable]
    [Category("Google Workspace Commands\\Slides\\Content")]
    [Description("This command adds a Video to a slide.")]
    public class SlidesAddVideoCommand : ScriptCommand, ISlidesContentCommand
    {
        [Required]
        [DisplayName("Slides Instance Name")]
        [Description("Enter the unique instance that was specified in the **Create Session** command.")]
        [SampleUsage("MySlidesInstance")]
        [Remarks("Failure to enter the correct instance or failure to first call the **Create Session** command will cause an error.")]
        [Editor("VariableHelper", typeof(UIHelperType))]
        [CompatibleTypes(new Type[] { typeof(OBAppInstance) })]
        public string v_InstanceName { get; set; }

        /// <summary>
        /// RunCommand compares this as an exact string: "Slide Location" picks the page by
        /// position, and any other value makes it read v_SlideId instead.
        /// </summary>
        [Required]
        [DisplayName("Slide Options")]
        [SelectionOption("Slide Id")]
        [SelectionOption("Slide Location")]
        [Description("Indicate the input option for target slide.")]
        [SampleUsage("")]
        [Remarks("")]
        public string v_SlideOptions { get; set; }

        [Required]
        [DisplayName("Slide Id")]
        [Description("Enter the Id of the slide where the video will be added.")]
        [SampleUsage("_A1 || vSlideId")]
        [Remarks("")]
        [Editor("VariableHelper", typeof(UIHelperType))]
        [CompatibleTypes(new Type[] { typeof(string) })]
        public string v_SlideId { get; set; }

        /// <summary>
        /// Read only when v_SlideOptions is "Slide Location"; any value other than "First" or
        /// "Last" falls to the v_SlideIndex path.
        /// </summary>
        [Required]
        [DisplayName("Slide Location")]
        [SelectionOption("First")]
        [SelectionOption("Last")]
        [SelectionOption("Index")]
        [Description("Indicate the position of the slide where the image will be added.")]
        [SampleUsage("")]
        [Remarks("")]
        public string v_SlideLocation { get; set; }

        /// <summary>
        /// One-based position, evaluated only in the index case, so 2 selects the second slide of
        /// the presentation.
        /// </summary>
        [Required]
        [DisplayName("Slide Index")]
        [Description("Enter the index of the slide where the image will be added.")]
        [SampleUsage("2 || vSlideIndex")]
        [Remarks("")]
        [Editor("VariableHelper", typeof(UIHelperType))]
        [CompatibleTypes(new Type[] { typeof(int) })]
        public string v_SlideIndex { get; set; }

        /// <summary>
        /// Point offsets that become TranslateX and TranslateY of an affine transform whose scale
        /// stays at 1.0.
        /// </summary>
        [Required]
        [DisplayName("Translate X")]
        [Description("Enter the X coordinate translation element.")]
        [SampleUsage("30.0 || vTranslateX")]
        [Remarks("")]
        [Editor("VariableHelper", typeof(UIHelperType))]
        [CompatibleTypes(new Type[] { typeof(double) })]
        public string v_TranslateX { get; set; }

        [Required]
        [DisplayName("Translate Y")]
        [Description("Enter the Y coordinate translation element.")]
        [SampleUsage("30.0 || vTranslateY")]
        [Remarks("")]
        [Editor("VariableHelper", typeof(UIHelperType))]
        [CompatibleTypes(new Type[] { typeof(double) })]
        public string  v_TranslateY { get; set; }

        /// <summary>
        /// Not evaluated as code; the raw string ("DRIVE" or "YOUTUBE" from the dropdown) goes
        /// straight into the request's Source.
        /// </summary>
        [Required]
        [DisplayName("Source")]
        [Description("Select the video source.")]
        [SampleUsage("")]
        [Remarks("")]
        public string v_Source { get; set; }

        [Required]
        [DisplayName("Video Id")]
        [Description("Enter the video source's unique identifier for this video.")]
        [SampleUsage("\"7U3axjORYZ0\" || \"1xCgQLFTJi5_Xl8DgW_lcUYq5e-q6Hi5Q\" || vVideoId")]
        [Remarks("\"e.g. For YouTube video https://www.youtube.com/watch?v=7U3axjORYZ0, the ID is 7U3axjORYZ0. " +
            "For a Google Drive video https://drive.google.com/file/d/1xCgQLFTJi5_Xl8DgW_lcUYq5e-q6Hi5Q the ID is 1xCgQLFTJi5_Xl8DgW_lcUYq5e-q6Hi5Q. " +
            "To access a Google Drive video file, you might need to add a resource key to the HTTP header for a subset of old files. " +
            "For more information, see Access link - shared files using resource keys.")]
        [Editor("VariableHelper", typeof(UIHelperType))]
        [CompatibleTypes(new Type[] { typeof(string) })]
        public string v_VideoId { get; set; }

        /// <summary>
        /// Receives the object id generated in RunCommand, not a value read back from the API
        /// response.
        /// </summary>
        [Editable(false)]
        [DisplayName("Output ObjectId Variable (Optional)")]
        [Description("Create a new variable or select a variable from the list.")]
        [SampleUsage("vUserVariable")]
        [Remarks("New variables/arguments may be instantiated by utilizing the Ctrl+K/Ctrl+J shortcuts.")]
        [CompatibleTypes(new Type[] { typeof(string) })]
        public string v_OutputUserVariableName { get; set; }

        /// <summary>
        /// The defaults target the last slide at offset 0,0 with a Drive source, so only the
        /// instance and video id must be filled in.
        /// </summary>
        public SlidesAddVideoCommand()
        {
            CommandName = "SlidesAddVideoCommand";
            SelectionName = "Slides Add Video";
            CommandEnabled = true;
            CommandIcon = Resources.command_slides;

            v_SlideOptions = "Slide Location";
            v_SlideLocation = "Last";
            v_TranslateX = "0.0";
            v_TranslateY = "0.0";
            v_Source = "DRIVE";
        }

        public override async Task RunCommand(object sender)
        {
            var engine = (IAutomationEngineInstance)sender;

            //apply variable logic
            var slidesInstance = (OBSlidesInstance)((OBAppInstance)await v_InstanceName.EvaluateCode(engine)).Value;
            // The evaluated results are cast directly, so each expression has to yield a double
            // here and a string for the video id.
            var _vTranslateX = (double)await v_TranslateX.EvaluateCode(engine);
            var _vTranslateY = (double)await v_TranslateY.EvaluateCode(engine);
            var _vVideoId = (string)await v_VideoId.EvaluateCode(engine);

            //get presentation slides
            var presentation = slidesInstance.Service.Presentations.Get(slidesInstance.GooglePresentation.PresentationId).Execute();
            var presentationSlides = presentation.Slides;
            // A null or empty slide list stops the command before any write, and it also
            // guarantees that "Last" resolves to an index of at least 1.
            if ((presentationSlides?.Count ?? 0) == 0)
                throw new Exception("No slide found in the presentation to perform action, please use Add Slide Command to add a slide.");

            //init objectId
            var objectId = "_" + SlidesHelper.GetRandomObjectIdString(45);

            //configure insert video 
            var createVideoRequest = new CreateVideoRequest
            {
                ObjectId = objectId,
                Source = v_Source,
                Id = _vVideoId
            };

            //configure element properties
            var affineTransform = new AffineTransform
            {
                Unit = "PT",
                ScaleX = 1.0,
                ScaleY = 1.0,
                TranslateX = _vTranslateX,
                TranslateY = _vTranslateY
            };
            var pageElementProps = new PageElementProperties();
            //get slide where to insert video
            if (v_SlideOptions == "Slide Location")
            {
                // slideIndex is one-based: "First" gives 1 and "Last" gives Count, so with 5
                // slides "Last" gives 5 and reads presentationSlides[4].
                int slideIndex;
                switch (v_SlideLocation)
                {
                    case "First":
                        slideIndex = 1;
                        break;
                    case "Last":
                        slideIndex = presentationSlides.Count;
                        break;
                    default:
                        slideIndex = (int)await v_SlideIndex.EvaluateCode(engine);
                        break;
                }
                // Subtracting 1 converts to the list's zero-based index; a user index of 2 reads
                // presentationSlides[1].
                var _slideToInsertVideo = presentationSlides[slideIndex - 1];
                pageElementProps.PageObjectId = _slideToInsertVideo.ObjectId;
            }
            else
            {
                // The evaluated id is used as given and is not checked against presentationSlides.
                var _vSlideId = (string)await v_SlideId.EvaluateCode(engine);
                pageElementProps.PageObjectId = _vSlideId;
            }
            // The same transform applies in both branches, so only PageObjectId depends on the
            // slide option.
            pageElementProps.Transform = affineTransform;

            createVideoRequest.ElementProperties = pageElementProps;

            // The single request is wrapped and sent with the session's service and presentation;
            // afterwards the output variable is set only when a name was entered.
            var request = new Request
            {
                CreateVideo = createVideoRequest
            };
            //update presentation
            SlidesHelper.UpdatePresentationRequest(request, slidesInstance.Service, slidesInstance.GooglePresentation);

            //assign output
            if (!string.IsNullOrEmpty(v_OutputUserVariableName))
                await objectId.SetVariableValue(engine, v_OutputUserVariableName);
        }

        public override void Render(IfrmCommandEditor editor, ICommandControls commandControls)
        {
            base.Render(editor, commandControls);
            commandControls.CreateDefaultInputGroupFor(nameof(v_InstanceName), this, editor);
            // The first ComboBox among the returned controls gets the handler, so changing the
            // option is forwarded to SlidesHelper together with this command.
            commandControls.CreateDefaultDropdownGroupFor(nameof(v_SlideOptions), this, editor).OfType<ComboBox>().First().SelectedIndexChanged += SlideOptions_SelectedIndexChanged;
            commandControls.CreateDefaultInputGroupFor(nameof(v_SlideId), this, editor);
            commandControls.CreateDefaultDropdownGroupFor(nameof(v_SlideLocation), this, editor).OfType<ComboBox>().First().SelectedIndexChanged += SlideLocation_SelectedIndexChanged;
            commandControls.CreateDefaultInputGroupFor(nameof(v_SlideIndex), this, editor);
            commandControls.CreateDefaultInputGroupFor(nameof(v_TranslateX), this, editor);
            commandControls.CreateDefaultInputGroupFor(nameof(v_TranslateY), this, editor);
            // These two dropdown entries are the values v_Source is offered, matching the default
            // set in the constructor.
            commandControls.CreateDefaultDropdownGroupFor(nameof(v_Source), this, editor, new[] { "DRIVE", "YOUTUBE" });
            commandControls.CreateDefaultInputGroupFor(nameof(v_VideoId), this, editor);
            commandControls.CreateDefaultOutputGroupFor(nameof(v_OutputUserVariableName), this, editor);
        }

        public override string GetDisplayValue()
        {
            return base.GetDisplayValue() +
                   $" [Slide Options '{v_SlideOptions}' - Source '{v_Source}' - Video Id '{v_VideoId}' - Instance Name '{v_InstanceName}']";
        }    

        /// <summary>
        /// Calls the helpers with a null sender and null args so that their handling runs once for
        /// the stored values before any dropdown changes.
        /// </summary>
        public override void Shown()
        {
            base.Shown();
            SlidesHelper.SlideOptions_SelectedIndexChanged(null, null, this);
            SlidesHelper.SlideLocation_SelectedIndexChanged(null, null, this);
        }

        /// <summary>
        /// Forwards the event to SlidesHelper, passing this command so the helper can act on its
        /// fields.
        /// </summary>
        private void SlideOptions_SelectedIndexChanged(object sender, EventArgs e)
        {
            SlidesHelper.SlideOptions_SelectedIndexChanged(sender, e, this);
        }

        /// <summary>
        /// Same forwarding as above, for the location dropdown.
        /// </summary>
        private void SlideLocation_SelectedIndexChanged(object sender, EventArgs e)
        {
            SlidesHelper.SlideLocation_SelectedIndexChanged(sender, e, this);
        }
    }
}
