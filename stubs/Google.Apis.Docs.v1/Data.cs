// Stand-in for Google's Docs client library (Google.Apis.Docs.v1), working on the local data folder (GOOGLE_WORKSPACE_DATA).
using System.Collections.Generic;

namespace Google.Apis.Docs.v1.Data
{
    /// <summary>A document as stored in docs/&lt;documentId&gt;.json; only these members are read back, the file keeps the rest.</summary>
    public class Document
    {
        public string DocumentId { get; set; }
        public string Title { get; set; }
        public string RevisionId { get; set; }
        public Body Body { get; set; }
    }

    public class Body
    {
        public IList<StructuralElement> Content { get; set; }
    }

    public class StructuralElement
    {
        public int? StartIndex { get; set; }
        public int? EndIndex { get; set; }
        public Paragraph Paragraph { get; set; }
    }

    public class Paragraph
    {
        public IList<ParagraphElement> Elements { get; set; }
    }

    public class ParagraphElement
    {
        public int? StartIndex { get; set; }
        public int? EndIndex { get; set; }
        public TextRun TextRun { get; set; }
    }

    public class TextRun
    {
        public string Content { get; set; }
    }

    /// <summary>One request of a batch. The plug-in builds no request kind, so none is modelled.</summary>
    public class Request
    {
    }

    public class BatchUpdateDocumentRequest
    {
        public IList<Request> Requests { get; set; }
    }

    /// <summary>The reply to one request; no modelled request kind has a reply, so it is empty.</summary>
    public class Response
    {
    }

    public class BatchUpdateDocumentResponse
    {
        public string DocumentId { get; set; }
        public IList<Response> Replies { get; set; }
    }
}
