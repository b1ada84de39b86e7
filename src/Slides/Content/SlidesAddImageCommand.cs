/*
 * Adds an image from a URL to one slide of a Google Slides presentation opened by a Create Session
 * command. RunCommand evaluates the instance, offsets and URL, fetches the presentation to check
 * it has slides, then picks the target page by slide id or by position. It sends one CreateImage
 * request with a new random object id and can store that id in a variable. Render, Shown and the
 * two private handlers pass the editor's slide-option and slide-location dropdown changes to
 * SlidesHelper, so it can react to the current choices.
 */
using Google.Apis.Slides.v1.Data;
using RenlaTo.Commands.GoogleWorkspace.Library;
using RenlaTo.Core.Attributes.PropertyAttributes;
using RenlaTo.Core.Command;
using RenlaTo.Core.Enums;
using RenlaTo.Core.Interfaces;
using RenlaTo.Core.Model.ApplicationModel;
using RenlaTo.Commands.GoogleWorkspace.Properties;
using RenlaTo.Core.Utilities.CommonUtilities;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace RenlaTo.Commands.GoogleWorkspace.Slides.Content
{
    [Serializable]
    [Category("Google Workspace Commands\\Slides\\Content")]
    [Description("This command adds an Image to a slide.")]
    public class SlidesAddImageCommand : ScriptCommand, ISlidesContentCommand
    {
        /// <summary>
        /// Evaluated at run time to an OBAppInstance whose Value is cast to OBSlidesInstance, which
        /// supplies both the Slides service and the presentation id.
        /// </summary>
        [Required]
        [DisplayName("Slides Instance Name")]
        [Description("Enter the unique instance that was specified in the **Create Session** command.")]
        [SampleUsage("MySlidesInstance")]
        [Remarks("Failure to enter the correct instance or failure to first call the **Create Session** command will cause an error.")]
        [Editor("VariableHelper", typeof(UIHelperType))]
        [CompatibleTypes(new Type[] { typeof(OBAppInstance) })]
        public string v_InstanceName { get; set; }

        /// <summary>
        /// Only the exact text "Slide Location" takes the position branch in RunCommand; any other
        /// value, including "Slide Id", is read as a slide id.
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
        [Description("Enter the Id of the slide where the image will be added.")]
        [SampleUsage("_A1 || vSlideId")]
        [Remarks("")]
        [Editor("VariableHelper", typeof(UIHelperType))]
        [CompatibleTypes(new Type[] { typeof(string) })]
        public string v_SlideId { get; set; }

        /// <summary>
        /// "First" and "Last" are resolved from the fetched slide list; any other value falls
        /// through to evaluating v_SlideIndex.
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
        /// Read as a 1-based position, since RunCommand subtracts one before indexing; for example
        /// 2 selects the second slide.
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
        /// Passed as the transform's TranslateX in points (the transform unit is "PT"), with no
        /// scaling applied.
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
        public string v_TranslateY { get; set; }

        [Required]
        [DisplayName("Image Url")]
        [Description("Enter the Image Url you want to set.")]
        [SampleUsage("\"https://images.example/media/File:Image_created_with_a_mobile_phone.png\" || vImageUrl")]
        [Remarks("")]
        [Editor("VariableHelper", typeof(UIHelperType))]
        [CompatibleTypes(new Type[] { typeof(string) })]
        public string v_ImageUrl { get; set; }

        /// <summary>
        /// When left empty, the generated object id is not written to any variable.
        /// </summary>
        [Editable(false)]
        [DisplayName("Output ObjectId Variable (Optional)")]
        [Description("Create a new variable or select a variable from the list.")]
        [SampleUsage("vUserVariable")]
        [Remarks("New variables/arguments may be instantiated by utilizing the Ctrl+K/Ctrl+J shortcuts.")]
        [CompatibleTypes(new Type[] { typeof(string) })]
        public string v_OutputUserVariableName { get; set; }

        public SlidesAddImageCommand()
        {
            CommandName = "SlidesAddImageCommand";
            SelectionName = "Slides Add Image";
            CommandEnabled = true;
            CommandIcon = Resources.command_slides;

            // These defaults target the last slide and place the image at a zero offset.
            v_SlideOptions = "Slide Location";
            v_SlideLocation = "Last";
            v_TranslateX = "0.0";
            v_TranslateY = "0.0";
        }

        public async override Task RunCommand(object sender)
        {
            var engine = (IAutomationEngineInstance)sender;

            // The evaluated value must be an OBAppInstance wrapping an OBSlidesInstance, or the
            // casts fail.
            var slidesInstance = (OBSlidesInstance)((OBAppInstance)await v_InstanceName.EvaluateCode(engine)).Value;

            // The evaluated results are cast directly, so each expression must produce a double, a
            // double and a string.
            var vTranslateX = (double)await v_TranslateX.EvaluateCode(engine);
            var vTranslateY = (double)await v_TranslateY.EvaluateCode(engine);
            var vImageUrl = (string)await v_ImageUrl.EvaluateCode(engine);

            // The presentation is fetched first so the slide count and page ids are current; the
            // fetch and the empty check run even when a slide id is given directly.
            var presentation = slidesInstance.Service.Presentations.Get(slidesInstance.GooglePresentation.PresentationId).Execute();
            var presentationSlides = presentation.Slides;

            // Treats a null slide list the same as an empty one, which also ensures "Last" never
            // resolves to position zero.
            if((presentationSlides?.Count ?? 0) == 0)
            {
                throw new Exception("No slide found in the presentation to perform action, please use Add Slide Command to add a slide.");
            }

            // An underscore plus 45 random characters gives a 46-character id, which the same
            // request uses to create the image and the output variable later reports.
            var objectID = "_" + SlidesHelper.GetRandomObjectIdString(45);

            var createImageRequest = new CreateImageRequest()
            {
                ObjectId = objectID,
                Url = vImageUrl,
            };

            // A scale of 1.0 keeps the image's own size, and the translation moves it by the given
            // offsets in points.
            var affineTransform = new AffineTransform()
            {
                Unit = "PT",
                ScaleX = 1.0,
                ScaleY = 1.0,
                TranslateX = vTranslateX,
                TranslateY = vTranslateY,
            };

            var pageElementProperties = new PageElementProperties();

            if (v_SlideOptions == "Slide Location")
            {
                int vSlideIndex;
                // Example with 5 slides: "First" gives 1, so slide [0]; "Last" gives 5, so slide
                // [4]; an evaluated index of 2 gives slide [1]. An evaluated index outside
                // 1..Count does not map to a slide.
                switch (v_SlideLocation)
                {
                    case "First":
                        vSlideIndex = 1;
                        break;
                    case "Last":
                        vSlideIndex = presentationSlides.Count;
                        break;
                    default:
                        vSlideIndex = (int)await v_SlideIndex.EvaluateCode(engine);
                        break;
                }
                var vPage = presentationSlides[vSlideIndex - 1];
                pageElementProperties.PageObjectId = vPage.ObjectId;
            }
            else
            {
                // The id is used as given, without checking it against the fetched slide list.
                var vSlideId = (string)await v_SlideId.EvaluateCode(engine);
                pageElementProperties.PageObjectId = vSlideId;
            }

            pageElementProperties.Transform = affineTransform;
            createImageRequest.ElementProperties = pageElementProperties;

            var request = new Request();
            request.CreateImage = createImageRequest;

            // The single CreateImage request is handed to SlidesHelper together with the service
            // and presentation, so it is applied to the same presentation that was fetched.
            SlidesHelper.UpdatePresentationRequest(request, slidesInstance.Service, slidesInstance.GooglePresentation);

            if (!string.IsNullOrEmpty(v_OutputUserVariableName))
            {
                await objectID.SetVariableValue(engine, v_OutputUserVariableName);
            }
        }

        public override void Render(IfrmCommandEditor editor, ICommandControls commandControls)
        {
            base.Render(editor, commandControls);
            commandControls.CreateDefaultInputGroupFor(nameof(v_InstanceName), this, editor);
            // The handler is attached to the first ComboBox in the created group, so changing the
            // option in the editor calls into SlidesHelper.
            commandControls.CreateDefaultDropdownGroupFor(nameof(v_SlideOptions), this, editor).OfType<ComboBox>().First().SelectedIndexChanged += SlideOptions_SelectedIndexChanged;
            commandControls.CreateDefaultInputGroupFor(nameof(v_SlideId), this, editor);
            commandControls.CreateDefaultDropdownGroupFor(nameof(v_SlideLocation), this, editor).OfType<ComboBox>().First().SelectedIndexChanged += SlideLocation_SelectedIndexChanged;
            commandControls.CreateDefaultInputGroupFor(nameof(v_SlideIndex), this, editor);
            commandControls.CreateDefaultInputGroupFor(nameof(v_TranslateX), this, editor);
            commandControls.CreateDefaultInputGroupFor(nameof(v_TranslateY), this, editor);
            commandControls.CreateDefaultInputGroupFor(nameof(v_ImageUrl), this, editor);
            commandControls.CreateDefaultOutputGroupFor(nameof(v_OutputUserVariableName), this, editor);
        }

        public override string GetDisplayValue()
        {
            return base.GetDisplayValue() + $" [Slide Options '{v_SlideOptions}' - Image Url '{v_ImageUrl}' - Instance Name '{v_InstanceName}']";
        }

        public override void Shown()
        {
            base.Shown();
            // Calls the same helper handlers with null sender and args when the editor is shown,
            // so it can react to the saved selections before the user changes anything.
            SlidesHelper.SlideOptions_SelectedIndexChanged(null, null, this);
            SlidesHelper.SlideLocation_SelectedIndexChanged(null, null, this);
        }

        /// <summary>
        /// Forwards to the shared helper with this command, so the helper can work on this
        /// command's fields.
        /// </summary>
        private void SlideOptions_SelectedIndexChanged(object s, EventArgs e)
        {
            SlidesHelper.SlideOptions_SelectedIndexChanged(s, e, this);
        }

        private void SlideLocation_SelectedIndexChanged(object s, EventArgs e)
        {
            SlidesHelper.SlideLocation_SelectedIndexChanged(s, e, this);
        }
    }
}
