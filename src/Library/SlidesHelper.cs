using Google.Apis.Slides.v1;
using Google.Apis.Slides.v1.Data;

namespace RenlaTo.Commands.GoogleWorkspace.Library
{
    /// <summary>
    /// Object ids, batch updates and editor helpers shared by the Slides commands.
    /// </summary>
    public static class SlidesHelper
    {
        private const string ObjectIdCharacters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
        private static readonly Random random = new Random();

        /// <summary>
        /// Random letters and digits of the given length, for the object ids the commands give new
        /// slides and elements.
        /// </summary>
        public static string GetRandomObjectIdString(int length)
        {
            lock (random)
                return new string(Enumerable.Range(0, length).Select(_ => ObjectIdCharacters[random.Next(ObjectIdCharacters.Length)]).ToArray());
        }

        public static void UpdatePresentationRequest(Request request, SlidesService service, Presentation presentation)
        {
            UpdatePresentationRequest(new List<Request> { request }, service, presentation);
        }

        /// <summary>
        /// All requests go in one batch update, applied in list order.
        /// </summary>
        public static void UpdatePresentationRequest(List<Request> requests, SlidesService service, Presentation presentation)
        {
            var body = new BatchUpdatePresentationRequest { Requests = requests };
            service.Presentations.BatchUpdate(body, presentation.PresentationId).Execute();
        }

        /// <summary>
        /// Shows the slide index input only when the slide location is "Index" (and, for a content
        /// command, its slide is not chosen by id).
        /// </summary>
        public static void SlideLocation_SelectedIndexChanged(object sender, EventArgs e, ISlidesCommand command)
        {
            if (!command.HasRendered)
                return;

            bool bySlideId = command is ISlidesContentCommand contentCommand && contentCommand.v_SlideOptions == "Slide Id";
            if (command.v_SlideLocation == "Index" && !bySlideId)
                command.SwapControls(new[] { nameof(command.v_SlideIndex) }, null);
            else
                command.SwapControls(null, new[] { nameof(command.v_SlideIndex) });
        }

        /// <summary>
        /// Shows the slide id input for "Slide Id", else the location inputs.
        /// </summary>
        public static void SlideOptions_SelectedIndexChanged(object sender, EventArgs e, ISlidesContentCommand command)
        {
            if (!command.HasRendered)
                return;

            if (command.v_SlideOptions == "Slide Id")
                command.SwapControls(new[] { nameof(command.v_SlideId) }, new[] { nameof(command.v_SlideLocation) });
            else
                command.SwapControls(new[] { nameof(command.v_SlideLocation) }, new[] { nameof(command.v_SlideId) });
            SlideLocation_SelectedIndexChanged(sender, e, command);
        }

        /// <summary>
        /// The Slides API's predefined layouts; the member names are the API values.
        /// </summary>
        public enum PredefinedLayout
        {
            [Description("Blank")] BLANK,
            [Description("Caption Only")] CAPTION_ONLY,
            [Description("Title")] TITLE,
            [Description("Title and Body")] TITLE_AND_BODY,
            [Description("Title and Two Columns")] TITLE_AND_TWO_COLUMNS,
            [Description("Title Only")] TITLE_ONLY,
            [Description("Section Header")] SECTION_HEADER,
            [Description("Section Title and Description")] SECTION_TITLE_AND_DESCRIPTION,
            [Description("One Column Text")] ONE_COLUMN_TEXT,
            [Description("Main Point")] MAIN_POINT,
            [Description("Big Number")] BIG_NUMBER
        }

        /// <summary>
        /// The Slides API's bullet presets; the member names are the API values.
        /// </summary>
        public enum BulletPreset
        {
            BULLET_DISC_CIRCLE_SQUARE,
            BULLET_DIAMONDX_ARROW3D_SQUARE,
            BULLET_CHECKBOX,
            BULLET_ARROW_DIAMOND_DISC,
            BULLET_STAR_CIRCLE_SQUARE,
            BULLET_ARROW3D_CIRCLE_SQUARE,
            BULLET_LEFTTRIANGLE_DIAMOND_DISC,
            BULLET_DIAMONDX_HOLLOWDIAMOND_SQUARE,
            BULLET_DIAMOND_CIRCLE_SQUARE,
            NUMBERED_DIGIT_ALPHA_ROMAN,
            NUMBERED_DIGIT_ALPHA_ROMAN_PARENS,
            NUMBERED_DIGIT_NESTED,
            NUMBERED_UPPERALPHA_ALPHA_ROMAN,
            NUMBERED_UPPERROMAN_UPPERALPHA_DIGIT,
            NUMBERED_ZERODIGIT_ALPHA_ROMAN
        }
    }
}
