/*
 * Adds one slide to the Google Slides presentation held by a session instance, with a chosen
 * predefined layout. The slide goes first, last or at a given index. At run time the command
 * resolves the instance variable and fetches the current presentation to learn its slide count. It
 * then builds a single CreateSlide request with an object id generated here, and hands it to
 * SlidesHelper.UpdatePresentationRequest. The generated id is written to the output variable when
 * one is named. In the editor, the location dropdown's change event and Shown both route to
 * SlidesHelper.SlideLocation_SelectedIndexChanged, passing this command.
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
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;

namespace RenlaTo.Commands.GoogleWorkspace.Slides.Slide
{
    [Serializable]
    [Category("Google Workspace Commands\\Slides\\Slide")]
    [Description("This command adds a Google Slide.")]
    public class SlidesAddSlideCommand : ScriptCommand, ISlidesCommand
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
        [Description("Indicate the position of the slide to add.")]
        [SampleUsage("")]
        [Remarks("")]
        public string v_SlideLocation { get; set; }

        [Required]
        [DisplayName("Slide Index")]
        [Description("Enter the index of the slide to add.")]
        [SampleUsage("0 || vSlideIndex")]
        [Remarks("")]
        [Editor("VariableHelper", typeof(UIHelperType))]
        [CompatibleTypes(new Type[] { typeof(int) })]
        public string v_SlideIndex { get; set; }

        [Required]
        [DisplayName("Slide Layout")]
        [Description("Select the layout of the slide.")]
        [SampleUsage("")]
        [Remarks("")]
        public string v_SlideLayout { get; set; }

        [Editable(false)]
        [DisplayName("Output ObjectId Variable (Optional)")]
        [Description("Create a new variable or select a variable from the list.")]
        [SampleUsage("vUserVariable")]
        [Remarks("New variables/arguments may be instantiated by utilizing the Ctrl+K/Ctrl+J shortcuts.")]
        [CompatibleTypes(new Type[] { typeof(string) })]
        public string v_OutputUserVariableName { get; set; }

        public SlidesAddSlideCommand()
        {
            CommandName = "SlidesAddSlideCommand";
            SelectionName = "Slides Add Slide";
            CommandEnabled = true;
            CommandIcon = Properties.Resources.command_slides;

            v_SlideLocation = "Last";
            v_SlideLayout = "BLANK";
        }

        public async override Task RunCommand(object sender)
        {
            var engine = (IAutomationEngineInstance)sender;

            var slidesInstance = (OBSlidesInstance)((OBAppInstance)await v_InstanceName.EvaluateCode(engine)).Value;

            // The presentation is fetched again on every run, so the count used for "Last"
            // reflects the deck as it is now, not as it was loaded when the session was created.
            var presentation = slidesInstance.Service.Presentations.Get(slidesInstance.GooglePresentation.PresentationId).Execute();

            var slideLayout = v_SlideLayout.GetValueFromDescription<SlidesHelper.PredefinedLayout>();
            var presentationSlides = presentation.Slides;
            // The id is generated locally so the same value can go into the request and into the
            // output variable afterwards. The leading underscore is part of every id this command
            // makes.
            var objectId = "_" + SlidesHelper.GetRandomObjectIdString(45);

            int index;
            switch (v_SlideLocation)
            {
                case "First":
                    index = 0;
                    break;
                case "Last":
                    // Inserting at Count appends; for 3 slides the index is 3, placing the new
                    // slide after the slide at index 2. A presentation with no slides has no list.
                    index = presentationSlides?.Count() ?? 0;
                    break;
                default:
                    // Covers "Index" and any other location string. No range check is made; the
                    // value goes unchanged into InsertionIndex.
                    index = (int) await v_SlideIndex.EvaluateCode(engine);
                    break;
            }

            var layoutReference = new LayoutReference { PredefinedLayout = slideLayout.ToString() };
            var requestCreateNewSlide = new CreateSlideRequest
            {
                InsertionIndex = index,
                SlideLayoutReference = layoutReference,
                ObjectId = objectId
            };

            var request = new Request
            {
                CreateSlide = requestCreateNewSlide
            };

            // The output variable is set only after this call returns, so a failing update leaves
            // it untouched.
            SlidesHelper.UpdatePresentationRequest(request, slidesInstance.Service, slidesInstance.GooglePresentation);

            if (!string.IsNullOrEmpty(v_OutputUserVariableName))
            {
                await objectId.SetVariableValue(engine, v_OutputUserVariableName);
            }
        }

        public override void Render(IfrmCommandEditor editor, ICommandControls commandControls)
        {
            base.Render(editor, commandControls);
            commandControls.CreateDefaultInputGroupFor(nameof(v_InstanceName), this, editor);
            // Only the first ComboBox in the dropdown group gets the handler, and that is how
            // changes to the location choice reach the shared helper.
            commandControls.CreateDefaultDropdownGroupFor(nameof(v_SlideLocation), this, editor).OfType<ComboBox>().First().SelectedIndexChanged += SlideLocation_SelectedIndexChanged;
            commandControls.CreateDefaultInputGroupFor(nameof(v_SlideIndex), this, editor);
            // The layout choices come from the SlidesHelper.PredefinedLayout values, the same enum
            // that RunCommand parses v_SlideLayout into.
            commandControls.CreateDefaultDropdownGroupFor(nameof(v_SlideLayout), this, editor, Enum.GetValues(typeof(SlidesHelper.PredefinedLayout)));
            commandControls.CreateDefaultOutputGroupFor(nameof(v_OutputUserVariableName), this, editor);
        }

        public override string GetDisplayValue()
        {
            // The index is shown only for the "Index" choice; for example, location Index with
            // v_SlideIndex "2" displays 'Index - 2'.
            return base.GetDisplayValue() + $" [Slide Location '{v_SlideLocation}{(v_SlideLocation == "Index" ? " - " + v_SlideIndex : "")}' - Instance Name '{v_InstanceName}']";
        }

        public override void Shown()
        {
            base.Shown();
            // Calling the shared handler with a null sender and null arguments applies it once for
            // the location already set, before any change event fires.
            SlidesHelper.SlideLocation_SelectedIndexChanged(null, null, this);
        }
        /// <summary>
        /// An instance method is needed to subscribe to the ComboBox event, because the shared
        /// helper's handler also takes this command as its third argument.
        /// </summary>
        private void SlideLocation_SelectedIndexChanged(object s, EventArgs e) { SlidesHelper.SlideLocation_SelectedIndexChanged(s, e, this); }
    }
}
