// Stand-in for Google's Slides client library (Google.Apis.Slides.v1), working on the local data folder (GOOGLE_WORKSPACE_DATA).
// The data model, stored as the Slides REST JSON (camelCase names); a field left out of the JSON is null here.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Google.Apis.Slides.v1.Data
{
    /// <summary>
    /// Only a few of the library's fields are declared here: the library's Presentation also has
    /// pageSize, masters, layouts, notesMaster, locale and revisionId, and each of its data classes
    /// carries an ETag, which none of these classes have.
    /// </summary>
    public class Presentation
    {
        [JsonProperty("presentationId")] public virtual string PresentationId { get; set; }
        [JsonProperty("title")] public virtual string Title { get; set; }
        [JsonProperty("slides")] public virtual IList<Page> Slides { get; set; }
    }

    /// <summary>
    /// The library's Page also has pageType and slide, layout and page properties, none of which
    /// are kept here.
    /// </summary>
    public class Page
    {
        [JsonProperty("objectId")] public virtual string ObjectId { get; set; }
        [JsonProperty("pageElements")] public virtual IList<PageElement> PageElements { get; set; }
    }

    public class PageElement
    {
        [JsonProperty("objectId")] public virtual string ObjectId { get; set; }
        [JsonProperty("size")] public virtual Size Size { get; set; }
        [JsonProperty("transform")] public virtual AffineTransform Transform { get; set; }
        [JsonProperty("shape")] public virtual Shape Shape { get; set; }
        [JsonProperty("image")] public virtual Image Image { get; set; }
        [JsonProperty("video")] public virtual Video Video { get; set; }
    }

    public class Size
    {
        [JsonProperty("width")] public virtual Dimension Width { get; set; }
        [JsonProperty("height")] public virtual Dimension Height { get; set; }
    }

    public class Dimension
    {
        [JsonProperty("magnitude")] public virtual double? Magnitude { get; set; }
        [JsonProperty("unit")] public virtual string Unit { get; set; }
    }

    public class AffineTransform
    {
        [JsonProperty("scaleX")] public virtual double? ScaleX { get; set; }
        [JsonProperty("scaleY")] public virtual double? ScaleY { get; set; }
        [JsonProperty("shearX")] public virtual double? ShearX { get; set; }
        [JsonProperty("shearY")] public virtual double? ShearY { get; set; }
        [JsonProperty("translateX")] public virtual double? TranslateX { get; set; }
        [JsonProperty("translateY")] public virtual double? TranslateY { get; set; }
        [JsonProperty("unit")] public virtual string Unit { get; set; }
    }

    public class Shape
    {
        [JsonProperty("shapeType")] public virtual string ShapeType { get; set; }
        [JsonProperty("placeholder")] public virtual Placeholder Placeholder { get; set; }
        [JsonProperty("text")] public virtual TextContent Text { get; set; }
    }

    public class Placeholder
    {
        [JsonProperty("type")] public virtual string Type { get; set; }
        [JsonProperty("index")] public virtual int? Index { get; set; }
    }

    public class TextContent
    {
        [JsonProperty("textElements")] public virtual IList<TextElement> TextElements { get; set; }
        [JsonProperty("lists")] public virtual IDictionary<string, List> Lists { get; set; }
    }

    /// <summary>One piece of a shape's text: a paragraph marker (start of a paragraph) or a run of text.</summary>
    public class TextElement
    {
        [JsonProperty("startIndex")] public virtual int? StartIndex { get; set; }
        [JsonProperty("endIndex")] public virtual int? EndIndex { get; set; }
        [JsonProperty("paragraphMarker")] public virtual ParagraphMarker ParagraphMarker { get; set; }
        [JsonProperty("textRun")] public virtual TextRun TextRun { get; set; }
    }

    public class TextRun
    {
        /// <summary>
        /// The library's TextRun also has a style, so text here carries no formatting.
        /// </summary>
        [JsonProperty("content")] public virtual string Content { get; set; }
    }

    public class ParagraphMarker
    {
        [JsonProperty("bullet")] public virtual Bullet Bullet { get; set; }
    }

    public class Bullet
    {
        [JsonProperty("listId")] public virtual string ListId { get; set; }
        [JsonProperty("nestingLevel")] public virtual int? NestingLevel { get; set; }
        [JsonProperty("glyph")] public virtual string Glyph { get; set; }
    }

    public class List
    {
        [JsonProperty("listId")] public virtual string ListId { get; set; }
    }

    public class Image
    {
        [JsonProperty("contentUrl")] public virtual string ContentUrl { get; set; }
        [JsonProperty("sourceUrl")] public virtual string SourceUrl { get; set; }
    }

    /// <summary>
    /// The library's Video also has url and videoProperties, which this stub does not model.
    /// </summary>
    public class Video
    {
        [JsonProperty("source")] public virtual string Source { get; set; }
        [JsonProperty("id")] public virtual string Id { get; set; }
    }

    // ---- batchUpdate ----

    public class BatchUpdatePresentationRequest
    {
        [JsonProperty("requests")] public virtual IList<Request> Requests { get; set; }
    }

    public class BatchUpdatePresentationResponse
    {
        [JsonProperty("presentationId")] public virtual string PresentationId { get; set; }
        [JsonProperty("replies")] public virtual IList<Response> Replies { get; set; }
    }

    /// <summary>One update; exactly one of its fields is set.</summary>
    public class Request
    {
        /// <summary>
        /// Only six request kinds are declared, while the library's Request has many more
        /// (insertText, replaceAllText, createShape and others), so those cannot be sent through
        /// this stub.
        /// </summary>
        [JsonProperty("createSlide")] public virtual CreateSlideRequest CreateSlide { get; set; }
        [JsonProperty("deleteObject")] public virtual DeleteObjectRequest DeleteObject { get; set; }
        [JsonProperty("updateSlidesPosition")] public virtual UpdateSlidesPositionRequest UpdateSlidesPosition { get; set; }
        [JsonProperty("createImage")] public virtual CreateImageRequest CreateImage { get; set; }
        [JsonProperty("createVideo")] public virtual CreateVideoRequest CreateVideo { get; set; }
        [JsonProperty("createParagraphBullets")] public virtual CreateParagraphBulletsRequest CreateParagraphBullets { get; set; }
    }

    /// <summary>The reply to one request; empty for requests that have nothing to report.</summary>
    public class Response
    {
        [JsonProperty("createSlide")] public virtual CreateSlideResponse CreateSlide { get; set; }
        [JsonProperty("createImage")] public virtual CreateImageResponse CreateImage { get; set; }
        [JsonProperty("createVideo")] public virtual CreateVideoResponse CreateVideo { get; set; }
    }

    public class CreateSlideRequest
    {
        [JsonProperty("objectId")] public virtual string ObjectId { get; set; }
        [JsonProperty("insertionIndex")] public virtual int? InsertionIndex { get; set; }
        [JsonProperty("slideLayoutReference")] public virtual LayoutReference SlideLayoutReference { get; set; }
    }

    public class LayoutReference
    {
        [JsonProperty("predefinedLayout")] public virtual string PredefinedLayout { get; set; }
    }

    public class CreateSlideResponse
    {
        [JsonProperty("objectId")] public virtual string ObjectId { get; set; }
    }

    public class DeleteObjectRequest
    {
        [JsonProperty("objectId")] public virtual string ObjectId { get; set; }
    }

    public class UpdateSlidesPositionRequest
    {
        [JsonProperty("slideObjectIds")] public virtual IList<string> SlideObjectIds { get; set; }
        [JsonProperty("insertionIndex")] public virtual int? InsertionIndex { get; set; }
    }

    public class PageElementProperties
    {
        [JsonProperty("pageObjectId")] public virtual string PageObjectId { get; set; }
        [JsonProperty("size")] public virtual Size Size { get; set; }
        [JsonProperty("transform")] public virtual AffineTransform Transform { get; set; }
    }

    public class CreateImageRequest
    {
        [JsonProperty("objectId")] public virtual string ObjectId { get; set; }
        [JsonProperty("url")] public virtual string Url { get; set; }
        [JsonProperty("elementProperties")] public virtual PageElementProperties ElementProperties { get; set; }
    }

    public class CreateImageResponse
    {
        [JsonProperty("objectId")] public virtual string ObjectId { get; set; }
    }

    public class CreateVideoRequest
    {
        [JsonProperty("objectId")] public virtual string ObjectId { get; set; }
        [JsonProperty("source")] public virtual string Source { get; set; }
        [JsonProperty("id")] public virtual string Id { get; set; }
        [JsonProperty("elementProperties")] public virtual PageElementProperties ElementProperties { get; set; }
    }

    public class CreateVideoResponse
    {
        [JsonProperty("objectId")] public virtual string ObjectId { get; set; }
    }

    /// <summary>
    /// Unlike the library, this request has no textRange or cellLocation, so it always covers the
    /// whole text of the shape.
    /// </summary>
    public class CreateParagraphBulletsRequest
    {
        [JsonProperty("objectId")] public virtual string ObjectId { get; set; }
        [JsonProperty("bulletPreset")] public virtual string BulletPreset { get; set; }
    }
}
