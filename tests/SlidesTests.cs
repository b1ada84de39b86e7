/*
 * Checks the slide commands end to end: each test builds a presentation, runs commands through
 * TestHost.Run, then reads the presentation back from the service and compares slide ids, element
 * counts and properties. Deck starts from NewPresentation's title slide and appends two layouts,
 * giving three known ids in order. OpenHandMade instead writes a presentation as JSON into the
 * data folder under a fresh id and opens it through a Drive file variable, for shapes the add
 * commands cannot make. Tests share that folder, which is why TestHost turns off parallel runs.
 */
using System.IO;
using Google.Apis.Slides.v1.Data;
using RenlaTo.Commands.GoogleWorkspace.Slides;
using RenlaTo.Commands.GoogleWorkspace.Slides.Content;
using RenlaTo.Commands.GoogleWorkspace.Slides.Slide;
using RenlaTo.Core.Command;

namespace RenlaTo.Commands.GoogleWorkspace.Tests
{
    public class SlidesTests
    {
        /// <summary>A new presentation of three slides: Title (2 placeholders), Title Only (1), Title and Two Columns (3).</summary>
        private static async Task<(TestHost host, List<string> ids)> Deck()
        {
            var host = await TestHost.NewPresentation();
            // Both adds set no location, and the resulting order is Title, Title Only, then Two
            // Columns. The layout is given once as a display name and once in enum form.
            await host.Run(new SlidesAddSlideCommand { v_InstanceName = "vSlides", v_SlideLayout = "Title Only" },
                new SlidesAddSlideCommand { v_InstanceName = "vSlides", v_SlideLayout = "TITLE_AND_TWO_COLUMNS" });
            // Ids are taken before the test's own command runs, so later asserts compare against
            // the order as built.
            return (host, host.Presentation.Slides.Select(s => s.ObjectId).ToList());
        }

        /// <summary>Opens, as vSlides, a presentation file written by hand into the data folder.</summary>
        private static async Task<TestHost> OpenHandMade(string json)
        {
            var host = await TestHost.SignIn();
            // A fresh id per call keeps files from different tests apart in the shared folder.
            var id = "hand" + Guid.NewGuid().ToString("N");
            var folder = Path.Combine(TestHost.DataFolder, "slides");
            Directory.CreateDirectory(folder);
            // Each single quote becomes a double quote and every "ID" becomes the generated id, so
            // presentationId matches the file name. The JSON passed in must hold no other
            // apostrophe or ID text.
            System.IO.File.WriteAllText(Path.Combine(folder, id + ".json"), json.Replace('\'', '"').Replace("ID", id));
            // The open command reads the file from a variable holding a Drive file, and only its
            // Id is set here.
            host.Engine.AddVariable("vFile", new Google.Apis.Drive.v3.Data.File { Id = id });
            await host.Run(new SlidesCreateSessionCommand { v_InstanceName = "vGoogle", v_InstanceName1 = "vSlides", v_NewOpenPresentation = "Open Presentation", v_FileItem = "vFile" });
            return host;
        }

        [Theory]
        [InlineData("First", null, "Title and Body", 0, "TITLE BODY")]
        [InlineData("Last", null, "SECTION_HEADER", 3, "TITLE")]
        [InlineData("Index", "2", "Blank", 2, "")]
        public async Task AddSlidePutsTheLayoutAtItsLocationAndOutputsItsId(string location, string index, string layout, int expected, string placeholders)
        {
            var (host, ids) = await Deck();

            // With Index 2 and Blank, the new slide lands at position 2, before the two-column
            // slide, and has no placeholders. With Last it lands at 3, after all three.
            await host.Run(new SlidesAddSlideCommand { v_InstanceName = "vSlides", v_SlideLocation = location, v_SlideIndex = index, v_SlideLayout = layout, v_OutputUserVariableName = "vId" });

            var slides = host.Presentation.Slides;
            Assert.Equal(4, slides.Count);
            Assert.Equal((string)host["vId"], slides[expected].ObjectId);
            // A Blank slide comes back with no element list, so null counts as empty; "Title and
            // Body" joins to "TITLE BODY".
            Assert.Equal(placeholders, string.Join(" ", (slides[expected].PageElements ?? new List<PageElement>()).Select(e => e.Shape.Placeholder.Type)));
            // Skipping the new slide must leave the three original ids in their old order.
            Assert.Equal(ids, slides.Where((s, i) => i != expected).Select(s => s.ObjectId));
        }

        // Clear and Delete count Index from zero.
        [Theory]
        [InlineData("First", null, 0)]
        [InlineData("Last", null, 2)]
        [InlineData("Index", "1", 1)]
        public async Task ClearSlideEmptiesOnlyTheSlideAtItsLocation(string location, string index, int target)
        {
            var (host, ids) = await Deck();
            // These are the placeholder counts of Deck's slides: Title 2, Title Only 1, Two
            // Columns 3.
            var counts = new List<int> { 2, 1, 3 };

            await host.Run(new SlidesClearSlideCommand { v_InstanceName = "vSlides", v_SlideLocation = location, v_SlideIndex = index });

            // Only the target drops to zero, since clearing keeps the slide and its id.
            counts[target] = 0;
            Assert.Equal(ids, host.Presentation.Slides.Select(s => s.ObjectId));
            // A cleared slide can come back with no element list, hence the fallback to zero.
            Assert.Equal(counts, host.Presentation.Slides.Select(s => s.PageElements?.Count ?? 0));
        }

        // The service leaves out an empty slide list and an empty element list.
        [Fact]
        public async Task AddSlideLastAndClearSlideWorkOnAPresentationWithNoSlides()
        {
            // This file has no slides key at all, so Last must cope with a missing list.
            var host = await OpenHandMade("{ 'presentationId': 'ID', 'title': 'Empty' }");

            await host.Run(new SlidesAddSlideCommand { v_InstanceName = "vSlides", v_SlideLocation = "Last", v_SlideLayout = "Blank", v_OutputUserVariableName = "vId" },
                new SlidesClearSlideCommand { v_InstanceName = "vSlides", v_SlideLocation = "Last" });

            // Single proves the add made exactly one slide and Clear left it in place.
            Assert.Equal((string)host["vId"], host.Presentation.Slides.Single().ObjectId);
        }

        [Theory]
        [InlineData("First", null, 0)]
        [InlineData("Last", null, 2)]
        [InlineData("Index", "1", 1)]
        public async Task DeleteSlideRemovesTheSlideAtItsLocation(string location, string index, int target)
        {
            var (host, ids) = await Deck();

            await host.Run(new SlidesDeleteSlideCommand { v_InstanceName = "vSlides", v_SlideLocation = location, v_SlideIndex = index });

            // For Last the target is 2, so the expected list keeps ids 0 and 1.
            ids.RemoveAt(target);
            Assert.Equal(ids, host.Presentation.Slides.Select(s => s.ObjectId));
        }

        [Fact]
        public async Task MoveSlidePutsTheSlideBeforeTheOneThatWasAtTheNewIndex()
        {
            var (host, ids) = await Deck();

            // Slide 0 moved to index 2 goes before the slide that was at 2, giving the order 1, 0,
            // 2 rather than 1, 2, 0.
            await host.Run(new SlidesMoveSlideCommand { v_InstanceName = "vSlides", v_SlideIndex = "0", v_NewSlideIndex = "2" });

            Assert.Equal(new[] { ids[1], ids[0], ids[2] }, host.Presentation.Slides.Select(s => s.ObjectId));
        }

        // Add Image and Add Video count Index from one.
        [Theory]
        [InlineData("Slide Id", null, null, 1, "DRIVE")]
        [InlineData("Slide Location", "First", null, 0, "YOUTUBE")]
        [InlineData("Slide Location", "Last", null, 2, "DRIVE")]
        [InlineData("Slide Location", "Index", "3", 2, "YOUTUBE")]
        public async Task AddImageAndVideoGoToTheSlideChosenByIdOrLocation(string options, string location, string index, int target, string source)
        {
            var (host, ids) = await Deck();
            // In the Slide Id case the target is this middle slide, index 1; in the location cases
            // the target follows the location instead.
            host.Engine.AddVariable("vSlideId", ids[1]);

            // Index "3" counts from one, so it names the last slide, position 2. The URL and video
            // id are quoted literals, while the translate values are plain numbers.
            await host.Run(
                new SlidesAddImageCommand { v_InstanceName = "vSlides", v_SlideOptions = options, v_SlideId = "vSlideId", v_SlideLocation = location, v_SlideIndex = index,
                    v_TranslateX = "30.0", v_TranslateY = "40.5", v_ImageUrl = "\"https://example.com/a.png\"", v_OutputUserVariableName = "vImage" },
                new SlidesAddVideoCommand { v_InstanceName = "vSlides", v_SlideOptions = options, v_SlideId = "vSlideId", v_SlideLocation = location, v_SlideIndex = index,
                    v_TranslateX = "5.0", v_TranslateY = "6.0", v_Source = source, v_VideoId = "\"7U3axjORYZ0\"", v_OutputUserVariableName = "vVideo" });

            var slides = host.Presentation.Slides;
            // All of Deck's placeholders have shapes, so the elements without a shape are the
            // image and video; exactly two across the deck shows that nothing was added twice.
            Assert.Equal(2, slides.Sum(s => s.PageElements.Count(e => e.Shape == null)));
            var image = slides[target].PageElements.Single(e => e.ObjectId == (string)host["vImage"]);
            Assert.Equal("https://example.com/a.png", image.Image.ContentUrl);
            Assert.Equal((30.0, 40.5), (image.Transform.TranslateX.Value, image.Transform.TranslateY.Value));
            var video = slides[target].PageElements.Single(e => e.ObjectId == (string)host["vVideo"]);
            Assert.Equal((source, "7U3axjORYZ0"), (video.Video.Source, video.Video.Id));
            Assert.Equal((5.0, 6.0), (video.Transform.TranslateX.Value, video.Transform.TranslateY.Value));
        }

        [Fact]
        public async Task CreateParagraphBulletsNumbersEachParagraphOfTheShape()
        {
            // The BODY shape holds two paragraphs, each ending in a newline, covering indexes 0 to
            // 4 and 4 to 8.
            var host = await OpenHandMade(@"{ 'presentationId': 'ID', 'slides': [ { 'objectId': 'slide1', 'pageElements': [
                { 'objectId': 'body1', 'shape': { 'placeholder': { 'type': 'BODY' }, 'text': { 'textElements': [
                  { 'endIndex': 4, 'textRun': { 'content': 'one\n' } }, { 'startIndex': 4, 'endIndex': 8, 'textRun': { 'content': 'two\n' } } ] } } } ] } ] }");

            await host.Run(new SlidesCreateParagraphBulletsCommand { v_InstanceName = "vSlides", v_ShapeId = "\"body1\"", v_BulletPreset = "NUMBERED_UPPERALPHA_ALPHA_ROMAN" });

            var markers = host.Presentation.Slides[0].PageElements[0].Shape.Text.TextElements.Where(e => e.ParagraphMarker != null).ToList();
            // The preset numbers the first level with letters, so the glyphs read "A." and "B.".
            Assert.Equal(new[] { "A.", "B." }, markers.Select(m => m.ParagraphMarker.Bullet.Glyph));
            // Both paragraphs must share one list id, so they form a single numbered sequence.
            Assert.Single(markers.Select(m => m.ParagraphMarker.Bullet.ListId).Distinct());
        }

        [Theory]
        [InlineData("Clear")]
        [InlineData("Delete")]
        [InlineData("Image")]
        [InlineData("Video")]
        public async Task SlideCommandsSayThereIsNoSlideInAnEmptyPresentation(string commandName)
        {
            var host = await OpenHandMade("{ 'presentationId': 'ID', 'title': 'Empty' }");
            // Each command asks for a slide in a presentation that has none. Clear and Delete ask
            // for Last, while Image and Video keep their default slide options.
            ScriptCommand command =
                commandName == "Clear" ? new SlidesClearSlideCommand { v_InstanceName = "vSlides", v_SlideLocation = "Last" } :
                commandName == "Delete" ? new SlidesDeleteSlideCommand { v_InstanceName = "vSlides", v_SlideLocation = "Last" } :
                commandName == "Image" ? new SlidesAddImageCommand { v_InstanceName = "vSlides", v_ImageUrl = "\"https://example.com/a.png\"" } :
                (ScriptCommand)new SlidesAddVideoCommand { v_InstanceName = "vSlides", v_VideoId = "\"7U3axjORYZ0\"" };

            // ThrowsAnyAsync accepts any exception type, so only the message prefix is checked.
            var ex = await Assert.ThrowsAnyAsync<Exception>(() => host.Run(command));

            Assert.StartsWith("No slide found in the presentation", ex.Message);
            // The slide list is still absent, so the failed command created no slide.
            Assert.Null(host.Presentation.Slides);
        }
    }
}
