// Stand-in for Google's Gmail client library (Google.Apis.Gmail.v1), working on the local data folder (GOOGLE_WORKSPACE_DATA).
using System.Collections.Generic;

namespace Google.Apis.Gmail.v1.Data
{
    /// <summary>An email message. Raw is URL-safe base64 of the whole RFC 822 message.</summary>
    public class Message
    {
        public string Id { get; set; }
        public string ThreadId { get; set; }
        public IList<string> LabelIds { get; set; }
        public string Snippet { get; set; }
        public MessagePart Payload { get; set; }
        public string Raw { get; set; }
    }

    /// <summary>One entity of the MIME tree; Parts is set for multiparts.</summary>
    public class MessagePart
    {
        public string MimeType { get; set; }
        public string Filename { get; set; }
        public IList<MessagePartHeader> Headers { get; set; }
        public MessagePartBody Body { get; set; }
        public IList<MessagePart> Parts { get; set; }
    }

    /// <summary>Data is URL-safe base64 of the decoded content; AttachmentId is set instead for attachments.</summary>
    public class MessagePartBody
    {
        public string AttachmentId { get; set; }
        public string Data { get; set; }
        public int? Size { get; set; }
    }

    public class MessagePartHeader
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public class ModifyMessageRequest
    {
        public IList<string> AddLabelIds { get; set; }
        public IList<string> RemoveLabelIds { get; set; }
    }

    public class Draft
    {
        public string Id { get; set; }
        public Message Message { get; set; }
    }

    public class ListDraftsResponse
    {
        /// <summary>Null when no draft matches, as the service leaves the field out.</summary>
        public IList<Draft> Drafts { get; set; }
        public long? ResultSizeEstimate { get; set; }
    }
}
