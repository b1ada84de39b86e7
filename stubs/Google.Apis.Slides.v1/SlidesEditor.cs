// Stand-in for Google's Slides client library (Google.Apis.Slides.v1), working on the local data folder (GOOGLE_WORKSPACE_DATA).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Google.Apis.Slides.v1.Data;
using Google.Apis.Stubs;

namespace Google.Apis.Slides.v1
{
    /// <summary>What the service does to a stored presentation: loading, saving and the batchUpdate requests.</summary>
    internal static class SlidesEditor
    {
        const string Service = PresentationsResource.ServiceName;

        /// <summary>Placeholder types each predefined layout puts on a new slide.</summary>
        static readonly Dictionary<string, string[]> Layouts = new Dictionary<string, string[]>
        {
            ["BLANK"] = new string[0],
            ["CAPTION_ONLY"] = new[] { "BODY" },
            ["TITLE"] = new[] { "CENTERED_TITLE", "SUBTITLE" },
            ["TITLE_AND_BODY"] = new[] { "TITLE", "BODY" },
            ["TITLE_AND_TWO_COLUMNS"] = new[] { "TITLE", "BODY", "BODY" },
            ["TITLE_ONLY"] = new[] { "TITLE" },
            ["SECTION_HEADER"] = new[] { "TITLE" },
            ["SECTION_TITLE_AND_DESCRIPTION"] = new[] { "TITLE", "SUBTITLE", "BODY" },
            ["ONE_COLUMN_TEXT"] = new[] { "TITLE", "BODY" },
            ["MAIN_POINT"] = new[] { "TITLE" },
            ["BIG_NUMBER"] = new[] { "TITLE", "BODY" },
        };

        /// <summary>Glyph of the first nesting level for each bullet preset; numbered presets give a number format instead.</summary>
        static readonly Dictionary<string, string> Presets = new Dictionary<string, string>
        {
            ["BULLET_DISC_CIRCLE_SQUARE"] = "\u25cf",
            ["BULLET_DIAMONDX_ARROW3D_SQUARE"] = "\u2756",
            ["BULLET_CHECKBOX"] = "\u274f",
            ["BULLET_ARROW_DIAMOND_DISC"] = "\u2794",
            ["BULLET_STAR_CIRCLE_SQUARE"] = "\u2605",
            ["BULLET_ARROW3D_CIRCLE_SQUARE"] = "\u27a2",
            ["BULLET_LEFTTRIANGLE_DIAMOND_DISC"] = "\u25c4",
            ["BULLET_DIAMONDX_HOLLOWDIAMOND_SQUARE"] = "\u2756",
            ["BULLET_DIAMOND_CIRCLE_SQUARE"] = "\u25c6",
            ["NUMBERED_DIGIT_ALPHA_ROMAN"] = "DIGIT.",
            ["NUMBERED_DIGIT_ALPHA_ROMAN_PARENS"] = "DIGIT)",
            ["NUMBERED_DIGIT_NESTED"] = "DIGIT.",
            ["NUMBERED_UPPERALPHA_ALPHA_ROMAN"] = "UPPERALPHA.",
            ["NUMBERED_UPPERROMAN_UPPERALPHA_DIGIT"] = "UPPERROMAN.",
            ["NUMBERED_ZERODIGIT_ALPHA_ROMAN"] = "ZERODIGIT.",
        };

        static readonly Regex ObjectIdPattern = new Regex(@"^[a-zA-Z0-9_][a-zA-Z0-9_\-:]{4,49}$");

        public static Presentation Load(string presentationId)
        {
            var p = StubData.Load<Presentation>(Service, PresentationsResource.Kind, presentationId);
            if (p.PresentationId == null) p.PresentationId = presentationId;
            // A file written without "slides" or "pageElements" reads back with empty lists, as stored ones do.
            foreach (var slide in Slides(p))
                if (slide.PageElements == null) slide.PageElements = new List<PageElement>();
            return p;
        }

        /// <summary>The presentation as the service answers it: empty slide and element lists are left out (null).</summary>
        public static Presentation Answer(Presentation p)
        {
            foreach (var slide in Slides(p))
                if (slide.PageElements.Count == 0) slide.PageElements = null;
            if (p.Slides.Count == 0) p.Slides = null;
            return p;
        }

        /// <summary>Saves the presentation; empty slide and element lists are kept, so they read back empty.</summary>
        public static void Store(Presentation p)
        {
            StubData.Save(PresentationsResource.Kind, p.PresentationId, p);
        }

        /// <summary>
        /// The new placeholders get no size, transform or text, and the slide gets none of the page
        /// properties the service gives. Only predefined layouts can be named here, while the
        /// library's LayoutReference also takes a layoutId.
        /// </summary>
        public static void InsertSlide(Presentation p, string objectId, string layout, int index)
        {
            var elements = new List<PageElement>();
            foreach (var type in Layouts[layout])
                elements.Add(new PageElement
                {
                    ObjectId = "g" + StubData.NewId(),
                    Shape = new Shape
                    {
                        ShapeType = "TEXT_BOX",
                        Placeholder = new Placeholder { Type = type, Index = elements.Count(e => e.Shape.Placeholder.Type == type) },
                    },
                });
            Slides(p).Insert(index, new Page { ObjectId = objectId, PageElements = elements });
        }

        /// <summary>Applies the requests in order to p (a copy); the first invalid one throws and nothing is saved.</summary>
        public static IList<Response> Apply(Presentation p, IList<Request> requests)
        {
            if (requests == null)
                throw StubData.BadRequest(Service, "Must specify the requests.");
            var replies = new List<Response>();
            for (int i = 0; i < requests.Count; i++)
            {
                var r = requests[i];
                var set = r == null ? 0 : new object[] { r.CreateSlide, r.DeleteObject, r.UpdateSlidesPosition, r.CreateImage, r.CreateVideo, r.CreateParagraphBullets }.Count(x => x != null);
                if (set == 0) throw StubData.BadRequest(Service, $"Invalid requests[{i}]: No request set.");
                if (set > 1) throw StubData.BadRequest(Service, $"Invalid requests[{i}]: More than one request set.");

                if (r.CreateSlide != null) replies.Add(CreateSlide(p, r.CreateSlide, $"Invalid requests[{i}].createSlide: "));
                else if (r.DeleteObject != null) replies.Add(DeleteObject(p, r.DeleteObject, $"Invalid requests[{i}].deleteObject: "));
                else if (r.UpdateSlidesPosition != null) replies.Add(UpdateSlidesPosition(p, r.UpdateSlidesPosition, $"Invalid requests[{i}].updateSlidesPosition: "));
                else if (r.CreateImage != null) replies.Add(CreateImage(p, r.CreateImage, $"Invalid requests[{i}].createImage: "));
                else if (r.CreateVideo != null) replies.Add(CreateVideo(p, r.CreateVideo, $"Invalid requests[{i}].createVideo: "));
                else replies.Add(CreateParagraphBullets(p, r.CreateParagraphBullets, $"Invalid requests[{i}].createParagraphBullets: "));
            }
            return replies;
        }

        static Response CreateSlide(Presentation p, CreateSlideRequest r, string where)
        {
            var layout = r.SlideLayoutReference?.PredefinedLayout ?? "BLANK";
            if (!Layouts.ContainsKey(layout))
                throw StubData.BadRequest(Service, where + $"Invalid value for predefinedLayout: \"{layout}\".");
            var count = Slides(p).Count;
            var index = r.InsertionIndex ?? count;
            if (index < 0 || index > count)
                throw StubData.BadRequest(Service, where + $"The insertion index ({index}) should be between 0 and the number of slides ({count}).");
            var id = NewObjectId(p, r.ObjectId, where);
            InsertSlide(p, id, layout, index);
            return new Response { CreateSlide = new CreateSlideResponse { ObjectId = id } };
        }

        static Response DeleteObject(Presentation p, DeleteObjectRequest r, string where)
        {
            var slides = Slides(p);
            var slide = string.IsNullOrEmpty(r.ObjectId) ? null : slides.FirstOrDefault(s => s.ObjectId == r.ObjectId);
            if (slide != null)
            {
                slides.Remove(slide);
                return new Response();
            }
            var (page, element) = FindElement(p, r.ObjectId, where);
            page.PageElements.Remove(element);
            return new Response();
        }

        static Response UpdateSlidesPosition(Presentation p, UpdateSlidesPositionRequest r, string where)
        {
            var slides = Slides(p);
            var ids = r.SlideObjectIds ?? new List<string>();
            if (ids.Count == 0)
                throw StubData.BadRequest(Service, where + "At least one slide object ID must be given.");
            var positions = new List<int>();
            foreach (var id in ids)
            {
                var at = slides.FindIndex(s => s.ObjectId == id);
                if (at < 0) throw StubData.BadRequest(Service, where + $"The slide ({id}) could not be found.");
                if (positions.Count > 0 && at <= positions.Last())
                    throw StubData.BadRequest(Service, where + "The slide object IDs should be in presentation order, without duplicates.");
                positions.Add(at);
            }
            var index = r.InsertionIndex ?? 0;
            if (index < 0 || index > slides.Count)
                throw StubData.BadRequest(Service, where + $"The insertion index ({index}) should be between 0 and the number of slides ({slides.Count}).");

            // The index counts positions in the order before the move: the slides go just before
            // the slide that was at that index, i.e. after the unmoved slides ahead of it.
            var target = Enumerable.Range(0, index).Count(k => !positions.Contains(k));
            var moving = positions.Select(k => slides[k]).ToList();
            foreach (var s in moving) slides.Remove(s);
            slides.InsertRange(target, moving);
            return new Response();
        }

        static Response CreateImage(Presentation p, CreateImageRequest r, string where)
        {
            var page = TargetPage(p, r.ElementProperties, where);
            var url = r.Url;
            // The URL is checked only for its form. The service also fetches the image and rejects
            // one that is over 50 MB or 25 megapixels, or not PNG, JPEG or GIF. Its contentUrl is
            // a link hosted by the service, not the source URL, which is what is stored here.
            if (string.IsNullOrEmpty(url) || url.Length > 2048 || !Uri.TryCreate(url, UriKind.Absolute, out var uri) || (uri.Scheme != "http" && uri.Scheme != "https"))
                throw StubData.BadRequest(Service, where + $"The image URL ({url}) should be a publicly accessible http or https URL of at most 2 kB.");
            var id = NewObjectId(p, r.ObjectId, where);
            // Size and transform are stored as given, while the service scales and centers the
            // image within the given size to keep its aspect ratio.
            AddElement(page, new PageElement
            {
                ObjectId = id,
                Size = StubData.Copy(r.ElementProperties.Size),
                Transform = StubData.Copy(r.ElementProperties.Transform),
                Image = new Image { ContentUrl = url, SourceUrl = url },
            });
            return new Response { CreateImage = new CreateImageResponse { ObjectId = id } };
        }

        static Response CreateVideo(Presentation p, CreateVideoRequest r, string where)
        {
            var page = TargetPage(p, r.ElementProperties, where);
            // Only the source and a non-empty id are checked, and the stored Video gets no url or
            // videoProperties, both of which the library's Video carries.
            if (r.Source != "DRIVE" && r.Source != "YOUTUBE")
                throw StubData.BadRequest(Service, where + $"Invalid value for source: \"{r.Source}\"; it should be DRIVE or YOUTUBE.");
            if (string.IsNullOrEmpty(r.Id))
                throw StubData.BadRequest(Service, where + "The video ID should not be empty.");
            var id = NewObjectId(p, r.ObjectId, where);
            AddElement(page, new PageElement
            {
                ObjectId = id,
                Size = StubData.Copy(r.ElementProperties.Size),
                Transform = StubData.Copy(r.ElementProperties.Transform),
                Video = new Video { Source = r.Source, Id = r.Id },
            });
            return new Response { CreateVideo = new CreateVideoResponse { ObjectId = id } };
        }

        /// <summary>Puts every paragraph of the shape's text in one new list: each paragraph marker gets a bullet with the list id and its glyph.</summary>
        static Response CreateParagraphBullets(Presentation p, CreateParagraphBulletsRequest r, string where)
        {
            var (_, element) = FindElement(p, r.ObjectId, where);
            if (element.Shape == null)
                throw StubData.BadRequest(Service, where + $"The object ({r.ObjectId}) is not a shape and cannot hold bullets.");
            var preset = r.BulletPreset ?? "BULLET_DISC_CIRCLE_SQUARE";
            if (!Presets.TryGetValue(preset, out var glyph))
                throw StubData.BadRequest(Service, where + $"Invalid value for bulletPreset: \"{preset}\".");
            var text = string.Concat((element.Shape.Text?.TextElements ?? new List<TextElement>()).Select(e => e.TextRun?.Content));
            if (text.Length == 0)
                throw StubData.BadRequest(Service, where + $"The object ({r.ObjectId}) has no text.");
            if (!text.EndsWith("\n")) text += "\n";

            // Leading tabs are kept, and every bullet stays at nesting level 0. The service
            // instead removes each paragraph's leading tabs and uses their count as that
            // paragraph's nesting level.
            var listId = "kix." + StubData.NewId().Substring(0, 12);
            var elements = new List<TextElement>();
            int start = 0, number = 0;
            while (start < text.Length)
            {
                var end = text.IndexOf('\n', start) + 1;
                number++;
                // Index 0 and nesting level 0 are left out, as the service's JSON leaves out zero values.
                int? startIndex = start == 0 ? (int?)null : start;
                elements.Add(new TextElement
                {
                    StartIndex = startIndex, EndIndex = end,
                    ParagraphMarker = new ParagraphMarker { Bullet = new Bullet { ListId = listId, Glyph = Glyph(glyph, number) } },
                });
                elements.Add(new TextElement { StartIndex = startIndex, EndIndex = end, TextRun = new TextRun { Content = text.Substring(start, end - start) } });
                start = end;
            }
            element.Shape.Text = new TextContent
            {
                TextElements = elements,
                Lists = new Dictionary<string, List> { [listId] = new List { ListId = listId } },
            };
            return new Response();
        }

        static string Glyph(string format, int n)
        {
            if (format.StartsWith("DIGIT")) return n + format.Substring(5);
            if (format.StartsWith("ZERODIGIT")) return n.ToString("00") + format.Substring(9);
            if (format.StartsWith("UPPERALPHA"))
            {
                var letters = "";
                for (var k = n; k > 0; k = (k - 1) / 26) letters = (char)('A' + (k - 1) % 26) + letters;
                return letters + format.Substring(10);
            }
            if (format.StartsWith("UPPERROMAN"))
            {
                var roman = new StringBuilder();
                var values = new[] { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
                var numerals = new[] { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };
                for (int k = 0, rest = n; k < values.Length; k++)
                    for (; rest >= values[k]; rest -= values[k]) roman.Append(numerals[k]);
                return roman + format.Substring(10);
            }
            return format;
        }

        static List<Page> Slides(Presentation p)
        {
            if (!(p.Slides is List<Page> list)) p.Slides = list = new List<Page>(p.Slides ?? new List<Page>());
            return list;
        }

        static Page TargetPage(Presentation p, PageElementProperties properties, string where)
        {
            var pageId = properties?.PageObjectId;
            var page = string.IsNullOrEmpty(pageId) ? null : Slides(p).FirstOrDefault(s => s.ObjectId == pageId);
            if (page == null)
                throw StubData.BadRequest(Service, where + $"The page ({pageId}) could not be found.");
            return page;
        }

        static void AddElement(Page page, PageElement element)
        {
            if (!(page.PageElements is List<PageElement>)) page.PageElements = new List<PageElement>(page.PageElements ?? new List<PageElement>());
            page.PageElements.Add(element);
        }

        static (Page, PageElement) FindElement(Presentation p, string objectId, string where)
        {
            foreach (var slide in Slides(p))
                foreach (var element in slide.PageElements ?? new List<PageElement>())
                    if (!string.IsNullOrEmpty(objectId) && element.ObjectId == objectId) return (slide, element);
            throw StubData.BadRequest(Service, where + $"The object ({objectId}) could not be found.");
        }

        /// <summary>The id to give a new object: the one asked for (checked for form and uniqueness) or a generated one.</summary>
        static string NewObjectId(Presentation p, string objectId, string where)
        {
            if (string.IsNullOrEmpty(objectId)) return "g" + StubData.NewId();
            if (!ObjectIdPattern.IsMatch(objectId))
                throw StubData.BadRequest(Service, where + $"The object ID ({objectId}) should be 5 to 50 characters of [a-zA-Z0-9_-:], starting with a letter, a digit or an underscore.");
            var taken = Slides(p).Any(s => s.ObjectId == objectId || (s.PageElements ?? new List<PageElement>()).Any(e => e.ObjectId == objectId));
            if (taken)
                throw StubData.BadRequest(Service, where + $"The object ID ({objectId}) should be unique among all pages and page elements.");
            return objectId;
        }
    }
}
