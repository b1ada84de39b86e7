/*
 * Turns the paragraphs of one shape in a Google Slides presentation into a bulleted list by
 * sending a single CreateParagraphBullets request. RunCommand evaluates the session instance and
 * the shape id, converts the stored preset string to a SlidesHelper.BulletPreset value, and sends
 * that value's name through SlidesHelper.UpdatePresentationRequest. Render lists the enum's
 * members in a dropdown. The presentation is not read beforehand, and no output variable is set.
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
using System.Threading.Tasks;
using System.Windows.Forms;

namespace RenlaTo.Commands.GoogleWorkspace.Slides.Content
{
    [Serializable]
    [Category("Google Workspace Commands\\Slides\\Content")]
    [Description("This command creates paragraph bullets in a given shape.")]
    public class SlidesCreateParagraphBulletsCommand : ScriptCommand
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
        [DisplayName("Shape Id")]
        [Description("Enter the Id of the Shape to create paragraph bullets for.")]
        [SampleUsage("_A1 || vShapeId")]
        [Remarks("")]
        [Editor("VariableHelper", typeof(UIHelperType))]
        [CompatibleTypes(new Type[] { typeof(string) })]
        public string v_ShapeId { get; set; }

        /// <summary>
        /// Holds a preset name picked from the dropdown; it is not evaluated as code, so a variable
        /// cannot supply it.
        /// </summary>
        [Required]
        [DisplayName("Bullet Preset")]
        [Description("Select the kinds of bullet glyphs to be used.")]
        [SampleUsage("")]
        [Remarks("")]
        public string v_BulletPreset { get; set; }

        public SlidesCreateParagraphBulletsCommand()
        {
            CommandName = "SlidesCreateParagraphBulletsCommand";
            SelectionName = "Slides Create Paragraph Bullets";
            CommandEnabled = true;
            CommandIcon = Resources.command_slides;

            // The default is the enum member's name, the same form the dropdown lists.
            v_BulletPreset = SlidesHelper.BulletPreset.BULLET_DISC_CIRCLE_SQUARE.ToString();
        }

        public override async Task RunCommand(object sender)
        {
            var engine = (IAutomationEngineInstance)sender;

            //apply variable logic
            var slidesInstance = (OBSlidesInstance)((OBAppInstance)await v_InstanceName.EvaluateCode(engine)).Value;
            var _vShapeId = (string)await v_ShapeId.EvaluateCode(engine);
            // Parsed with GetValueFromDescription into the enum and turned back into a name with
            // ToString below, so the request carries the enum member's name rather than the raw
            // stored text.
            var _vBulletPreset = v_BulletPreset.GetValueFromDescription<SlidesHelper.BulletPreset>();

            //create Request with paragraphs bullets configuration
            var createParagraphBulletsRequest = new CreateParagraphBulletsRequest
            {
                ObjectId = _vShapeId,
                BulletPreset = _vBulletPreset.ToString()
            };
            // Only ObjectId and BulletPreset are set on the request; the shape id is sent without
            // being checked against the presentation.
            var request = new Request
            {
                CreateParagraphBullets = createParagraphBulletsRequest
            };

            //update presentation
            SlidesHelper.UpdatePresentationRequest(request, slidesInstance.Service, slidesInstance.GooglePresentation);
        }

        public override void Render(IfrmCommandEditor editor, ICommandControls commandControls)
        {
            commandControls.CreateDefaultInputGroupFor("v_InstanceName", this, editor);
            commandControls.CreateDefaultInputGroupFor("v_ShapeId", this, editor);
            // Enum.GetValues supplies every BulletPreset member as a dropdown choice, in
            // declaration order.
            commandControls.CreateDefaultDropdownGroupFor("v_BulletPreset", this, editor, Enum.GetValues(typeof(SlidesHelper.BulletPreset)));
        }

        /// <summary>
        /// Summary shown for the command, combining the base display text with the shape, preset
        /// and instance values as entered.
        /// </summary>
        public override string GetDisplayValue()
        {
            return base.GetDisplayValue() +
                   $" [Shape Id '{v_ShapeId}' - Bullet Preset '{v_BulletPreset}' - Instance Name '{v_InstanceName}']";
        }
    }
}
