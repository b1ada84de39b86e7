// Stand-in for Google's Gmail client library (Google.Apis.Gmail.v1), working on the local data folder (GOOGLE_WORKSPACE_DATA).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Google.Apis.Gmail.v1.Data;
using Google.Apis.Stubs;
using MimeKit;
using MessagePart = Google.Apis.Gmail.v1.Data.MessagePart;

namespace Google.Apis.Gmail.v1
{
    /// <summary>
    /// The mailbox in StubData.Folder("gmail"): messages/&lt;id&gt;.eml and drafts/&lt;id&gt;.eml, each with its
    /// label ids one per line in &lt;id&gt;.labels beside it. A draft's message id is the draft id.
    /// </summary>
    internal static class Mailbox
    {
        public const string Service = "gmail";
        const string Messages = "messages", Drafts = "drafts";

        static string Dir(string sub)
        {
            var dir = Path.Combine(StubData.Folder("gmail"), sub);
            Directory.CreateDirectory(dir);
            return dir;
        }

        static GoogleApiException NotFound() => StubData.Error(Service, HttpStatusCode.NotFound, "Requested entity was not found.");

        static bool ValidId(string id)
            => !string.IsNullOrEmpty(id) && id != "." && id != ".." && id.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 && id.IndexOfAny(new[] { '/', '\\' }) < 0;

        /// <summary>The .eml path of a message (sent/received, or a draft's message); 404 when there is none.</summary>
        public static string Find(string id)
        {
            if (ValidId(id))
                foreach (var sub in new[] { Messages, Drafts })
                {
                    var path = Path.Combine(Dir(sub), id + ".eml");
                    if (File.Exists(path)) return path;
                }
            throw NotFound();
        }

        public static List<string> ReadLabels(string emlPath)
        {
            var path = Path.ChangeExtension(emlPath, ".labels");
            if (!File.Exists(path)) return new List<string>();
            return File.ReadAllLines(path).Select(l => l.Trim()).Where(l => l.Length > 0).Distinct().ToList();
        }

        public static void WriteLabels(string emlPath, IEnumerable<string> labels)
            => File.WriteAllLines(Path.ChangeExtension(emlPath, ".labels"), labels);

        /// <summary>LabelIds as the service answers them: left out (null) when there are none.</summary>
        public static IList<string> LabelIds(List<string> labels) => labels.Count == 0 ? null : labels;

        public static MimeMessage Load(string emlPath)
        {
            using (var stream = File.OpenRead(emlPath))
                return MimeMessage.Load(stream);
        }

        // ---- Send ----

        public static Message Send(Message body)
        {
            if (body == null || string.IsNullOrEmpty(body.Raw))
                throw StubData.BadRequest(Service, "'raw' RFC822 payload message string or uploading message via /upload/* URL required");
            byte[] bytes;
            try { bytes = FromBase64(body.Raw); }
            catch (FormatException) { throw StubData.BadRequest(Service, "Invalid value for ByteString: raw is not base64."); }

            MimeMessage mime;
            using (var stream = new MemoryStream(bytes))
                mime = MimeMessage.Load(stream);
            if (!mime.To.Mailboxes.Any() && !mime.Cc.Mailboxes.Any() && !mime.Bcc.Mailboxes.Any())
                throw StubData.BadRequest(Service, "Recipient address required");

            var id = StubData.NewId();
            var path = Path.Combine(Dir(Messages), id + ".eml");
            File.WriteAllBytes(path, bytes);
            var labels = new List<string> { "SENT" };
            WriteLabels(path, labels);
            // Unlike Gmail, which can file a reply into an existing thread, each sent message here
            // starts its own thread whose id is the message id, and nothing is delivered to the
            // recipients.
            return new Message { Id = id, ThreadId = id, LabelIds = labels };
        }

        // ---- Get ----

        public static Message Get(string id, bool raw)
        {
            var path = Find(id);
            var mime = Load(path);
            // The snippet is up to 200 characters of whitespace-collapsed body text, with HTML
            // tags turned into spaces, so it need not match the snippet Gmail would give.
            var message = new Message { Id = id, ThreadId = id, LabelIds = LabelIds(ReadLabels(path)), Snippet = Snippet(mime) };
            if (raw)
                message.Raw = ToUrlSafeBase64(File.ReadAllBytes(path));
            else
                message.Payload = Payload(mime);
            return message;
        }

        static MessagePart Payload(MimeMessage mime)
        {
            // The top-level headers are the message's own followed by its body's Content-* headers.
            var headers = mime.Headers.Concat(mime.Body != null ? mime.Body.Headers : Enumerable.Empty<Header>());
            if (mime.Body == null)
                return new MessagePart { MimeType = "text/plain", Filename = "", Headers = ToHeaders(headers), Body = new MessagePartBody { Size = 0, Data = "" } };
            return ToPart(mime.Body, "0", headers);
        }

        static MessagePart ToPart(MimeEntity entity, string path, IEnumerable<Header> headers)
        {
            var part = new MessagePart
            {
                MimeType = entity.ContentType.MimeType.ToLowerInvariant(),
                Filename = FileName(entity) ?? "",
                Headers = ToHeaders(headers),
            };
            if (entity is Multipart multipart)
            {
                part.Body = new MessagePartBody { Size = 0 };
                part.Parts = multipart.Select((child, i) => ToPart(child, path + "." + i, child.Headers)).ToList();
            }
            else
            {
                var content = Content(entity);
                part.Body = new MessagePartBody { Size = content.Length };
                if (part.Filename.Length > 0)
                    part.Body.AttachmentId = path;
                else
                    part.Body.Data = ToUrlSafeBase64(content);
            }
            return part;
        }

        static IList<MessagePartHeader> ToHeaders(IEnumerable<Header> headers)
            => headers.Select(h => new MessagePartHeader { Name = h.Field, Value = h.Value }).ToList();

        static string FileName(MimeEntity entity)
            => entity is MimePart mimePart ? mimePart.FileName : entity.ContentDisposition?.FileName ?? entity.ContentType.Name;

        /// <summary>The decoded content of a leaf entity (an attached message is its serialized form).</summary>
        static byte[] Content(MimeEntity entity)
        {
            using (var stream = new MemoryStream())
            {
                if (entity is MimePart mimePart)
                    mimePart.Content?.DecodeTo(stream);
                else if (entity is MimeKit.MessagePart messagePart)
                    messagePart.Message?.WriteTo(stream);
                return stream.ToArray();
            }
        }

        // ---- Attachments ----

        /// <summary>An attachment id is the part's index path in the MIME tree: "0" the body, "0.1" its second child, ...</summary>
        public static MessagePartBody GetAttachment(string messageId, string attachmentId)
        {
            var mime = Load(Find(messageId));
            var steps = (attachmentId ?? "").Split('.');
            MimeEntity entity = steps[0] == "0" ? mime.Body : null;
            foreach (var step in steps.Skip(1))
            {
                if (!(entity is Multipart multipart) || !int.TryParse(step, out var index) || index < 0 || index >= multipart.Count)
                {
                    entity = null;
                    break;
                }
                entity = multipart[index];
            }
            if (entity == null || entity is Multipart)
                throw NotFound();
            var content = Content(entity);
            return new MessagePartBody { Data = ToUrlSafeBase64(content), Size = content.Length };
        }

        // ---- Modify ----

        public static Message Modify(string id, ModifyMessageRequest body)
        {
            var path = Find(id);
            var labels = ReadLabels(path);
            // Label ids are not checked against any label list, so any non-empty string is stored,
            // where Gmail rejects an unknown label id with 400.
            foreach (var label in body?.AddLabelIds ?? new string[0])
                if (!string.IsNullOrEmpty(label) && !labels.Contains(label)) labels.Add(label);
            foreach (var label in body?.RemoveLabelIds ?? new string[0])
                if (!string.IsNullOrEmpty(label)) labels.Remove(label);
            WriteLabels(path, labels);
            return new Message { Id = id, ThreadId = id, LabelIds = LabelIds(labels) };
        }

        // ---- Drafts ----

        public static ListDraftsResponse ListDrafts(string q, long? maxResults, bool? includeSpamTrash)
        {
            var terms = ParseQuery(q);
            var matches = new List<(DateTimeOffset Date, Draft Draft)>();
            foreach (var path in Directory.GetFiles(Dir(Drafts), "*.eml"))
            {
                var labels = ReadLabels(path);
                if (includeSpamTrash != true && (labels.Contains("SPAM") || labels.Contains("TRASH")))
                    continue;
                var mime = Load(path);
                if (!terms.All(t => Matches(mime, t.Field, t.Value)))
                    continue;
                var id = Path.GetFileNameWithoutExtension(path);
                var date = mime.Headers.Contains(HeaderId.Date) ? mime.Date : new DateTimeOffset(File.GetLastWriteTimeUtc(path));
                matches.Add((date, new Draft { Id = id, Message = new Message { Id = id, ThreadId = id, LabelIds = LabelIds(labels) } }));
            }
            // Newest first, as the service lists them.
            var max = maxResults.HasValue && maxResults.Value > 0 ? maxResults.Value : 100;
            var drafts = matches.OrderByDescending(m => m.Date).ThenBy(m => m.Draft.Id, StringComparer.Ordinal)
                .Take((int)Math.Min(max, int.MaxValue)).Select(m => m.Draft).ToList();
            // ResultSizeEstimate is the exact number of matches before MaxResults cuts the list,
            // and no page token is returned.
            return new ListDraftsResponse { Drafts = drafts.Count == 0 ? null : drafts, ResultSizeEstimate = matches.Count };
        }

        /// <summary>Terms are words or "quoted phrases", optionally prefixed by from:, to: or subject:.</summary>
        static List<(string Field, string Value)> ParseQuery(string q)
        {
            var terms = new List<(string, string)>();
            // Only bare words, quoted phrases and the from:, to: and subject: operators are
            // understood; other Gmail operators such as label: or is: stay part of a plain term
            // and are searched for as text.
            foreach (Match m in Regex.Matches(q ?? "", "(?:(from|to|subject):)?(?:\"([^\"]*)\"|(\\S+))", RegexOptions.IgnoreCase))
            {
                var value = m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value;
                if (value.Length > 0)
                    terms.Add((m.Groups[1].Success ? m.Groups[1].Value.ToLowerInvariant() : null, value));
            }
            return terms;
        }

        static bool Matches(MimeMessage mime, string field, string value)
        {
            bool Has(string text) => text != null && text.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0;
            switch (field)
            {
                case "from": return Has(mime.From.ToString());
                case "to": return Has(mime.To.ToString());
                case "subject": return Has(mime.Subject);
                default: return Has(mime.Subject) || Has(mime.From.ToString()) || Has(mime.To.ToString()) || Has(BodyText(mime));
            }
        }

        // ---- Text and base64 ----

        static string BodyText(MimeMessage mime)
            => mime.TextBody ?? Regex.Replace(mime.HtmlBody ?? "", "<[^>]*>", " ");

        static string Snippet(MimeMessage mime)
        {
            var text = Regex.Replace(BodyText(mime), "\\s+", " ").Trim();
            return text.Length > 200 ? text.Substring(0, 200) : text;
        }

        /// <summary>Accepts standard or URL-safe base64, with or without padding.</summary>
        static byte[] FromBase64(string text)
        {
            var s = Regex.Replace(text, "\\s+", "").Replace('-', '+').Replace('_', '/').TrimEnd('=');
            if (s.Length % 4 == 1) throw new FormatException();
            return Convert.FromBase64String(s + new string('=', (4 - s.Length % 4) % 4));
        }

        static string ToUrlSafeBase64(byte[] bytes) => Convert.ToBase64String(bytes).Replace('+', '-').Replace('/', '_');
    }
}
