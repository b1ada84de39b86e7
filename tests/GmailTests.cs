/*
 * Exercises the Gmail commands and the GmailHelper and DocsHelper methods against a mailbox kept
 * as files under the test data folder. Each message there is an .eml file with a .labels file
 * beside it, in a messages or drafts folder. Eml builds messages as MIME text from the body
 * constants, and Store writes them to the mailbox. They are then either loaded into MimeKit
 * objects for the commands or read back through a GmailService built with an empty initializer.
 * Command tests sign in through TestHost, put inputs in engine variables and run the command;
 * Forward then finds the sent message as the single new .eml in the messages folder.
 */
using System.IO;
using System.Text;
using Google;
using Google.Apis.Docs.v1;
using Google.Apis.Gmail.v1;
using Google.Apis.Services;
using MimeKit;
using RenlaTo.Commands.GoogleWorkspace.Gmail;
using RenlaTo.Commands.GoogleWorkspace.Library;
using DocsRequest = Google.Apis.Docs.v1.Data.Request;

namespace RenlaTo.Commands.GoogleWorkspace.Tests
{
    public class GmailTests
    {
        /// <summary>
        /// Root of the file-backed mailbox; Store and Forward create its messages and drafts
        /// subfolders when they are first needed.
        /// </summary>
        static readonly string Mailbox = Path.Combine(TestHost.DataFolder, "gmail");
        /// <summary>
        /// Service built with no credentials or other settings, used for helper calls and direct
        /// reads. Its reads reach the same mailbox the commands use, since tests fetch messages
        /// through it by the ids Store returns.
        /// </summary>
        static readonly GmailService Gmail = new GmailService(new BaseClientService.Initializer());

        // A text and an HTML body in multipart/alternative, then two attachments.
        static string Eml(string id, string subject, string bodies, string attachmentName = "notes.txt") =>
            $"From: a@example.com\r\nTo: b@example.com\r\nSubject: {subject}\r\nMessage-ID: <{id}>\r\nMIME-Version: 1.0\r\n" +
            "Content-Type: multipart/mixed; boundary=\"mix\"\r\n\r\n--mix\r\n" + bodies +
            $"--mix\r\nContent-Type: text/plain\r\nContent-Disposition: attachment; filename=\"{attachmentName}\"\r\n\r\nnote contents\r\n" +
            "--mix\r\nContent-Type: application/octet-stream\r\nContent-Disposition: attachment; filename=\"data.bin\"\r\nContent-Transfer-Encoding: base64\r\n\r\nAAECAwQ=\r\n--mix--\r\n";

        /// <summary>
        /// Carries its own multipart/alternative header, so Eml places it as the first part of the
        /// multipart/mixed body, and TextBody and HtmlBody come from its two parts.
        /// </summary>
        const string TextAndHtml = "Content-Type: multipart/alternative; boundary=\"alt\"\r\n\r\n--alt\r\nContent-Type: text/plain\r\n\r\nPlain text\r\n" +
            "--alt\r\nContent-Type: text/html\r\n\r\n<p>Html text</p>\r\n--alt--\r\n";
        /// <summary>
        /// A bare text/plain part: the message then has no HTML body, and the plain text sits
        /// beside the text/plain notes attachment as a direct child of multipart/mixed.
        /// </summary>
        const string TextOnly = "Content-Type: text/plain\r\n\r\nPlain text\r\n";

        /// <summary>Puts a message (or a draft) in the mailbox as the stand-in keeps it; labels one per line.</summary>
        static string Store(string eml, string labels = "", string folder = "messages", string id = null)
        {
            // A caller-supplied id, as in the drafts test, names the files; otherwise a
            // 32-character hex Guid keeps each stored message distinct.
            id = id ?? Guid.NewGuid().ToString("N");
            var dir = Directory.CreateDirectory(Path.Combine(Mailbox, folder)).FullName;
            // The <ID> placeholder becomes the file's id, so an Eml built with "<ID>" as its id
            // gets a Message-ID that matches the stored message.
            File.WriteAllText(Path.Combine(dir, id + ".eml"), eml.Replace("<ID>", id));
            // Labels are passed comma-separated and stored one per line; an empty string gives an
            // empty .labels file.
            File.WriteAllText(Path.Combine(dir, id + ".labels"), labels.Replace(",", "\n"));
            return id;
        }

        /// <summary>
        /// Parses the MIME text from UTF-8 bytes into a MimeMessage without writing anything to the
        /// mailbox, for commands that take a message variable.
        /// </summary>
        static MimeMessage Load(string eml) => MimeMessage.Load(new MemoryStream(Encoding.UTF8.GetBytes(eml)));

        /// <summary>Runs the forward and returns the message the service stored as sent.</summary>
        static async Task<MimeMessage> Forward(MimeMessage source, string to, string cc = null, string bcc = null, string body = null)
        {
            // SignIn yields a host whose engine holds the session variable vGoogle, which
            // v_InstanceName names.
            var host = await TestHost.SignIn();
            host.Engine.AddVariable("vMail", source);
            // vCc is always defined, so a test can pass "vCc" as the Cc expression to mean this
            // two-address list, while quoted strings are literal addresses.
            host.Engine.AddVariable("vCc", new List<string> { "cc1@example.com", "cc2@example.com" });
            var dir = Directory.CreateDirectory(Path.Combine(Mailbox, "messages")).FullName;
            // The file list taken before the run lets the sent message be found as the only new
            // .eml; Single throws if the command stored none or several.
            var before = Directory.GetFiles(dir, "*.eml");
            await host.Run(new ForwardGmailEmailCommand { v_InstanceName = "vGoogle", v_MimeMessage = "vMail", v_Recipients = to, v_CcRecipients = cc, v_BccRecipients = bcc, v_Body = body });
            return MimeMessage.Load(Directory.GetFiles(dir, "*.eml").Except(before).Single());
        }

        [Fact]
        public async Task ForwardSendsBodiesAndAttachmentsToToCcAndBcc()
        {
            var sent = await Forward(Load(Eml("src", "Report", TextAndHtml)), "\"to@example.com\"", "vCc", "\"bcc@example.com\"", "\"See below\"");

            // The forwarded subject is the source subject with "FW: " in front.
            Assert.Equal("FW: Report", sent.Subject);
            Assert.Equal("to@example.com", sent.To.Mailboxes.Single().Address);
            Assert.Equal(new[] { "cc1@example.com", "cc2@example.com" }, sent.Cc.Mailboxes.Select(m => m.Address));
            Assert.Equal("bcc@example.com", sent.Bcc.Mailboxes.Single().Address);
            // The added text goes on its own line ahead of the original, in the plain body and in
            // the HTML body alike; TrimEnd drops the trailing line break the MIME body keeps.
            Assert.Equal("See below\nPlain text", sent.TextBody.TrimEnd());
            Assert.Equal("See below\n<p>Html text</p>", sent.HtmlBody.TrimEnd());
            var attachments = sent.Attachments.OfType<MimePart>().ToList();
            // Attachments keep their source order and file names, and the second one, decoded from
            // base64, must give back bytes 0 to 4.
            Assert.Equal(new[] { "notes.txt", "data.bin" }, attachments.Select(a => a.FileName));
            var data = new MemoryStream();
            attachments[1].Content.DecodeTo(data);
            Assert.Equal(new byte[] { 0, 1, 2, 3, 4 }, data.ToArray());
        }

        [Theory]
        [InlineData(false, null, "Plain text", null)]
        [InlineData(false, "\"FYI\"", "FYI\nPlain text", null)]
        [InlineData(true, null, "Plain text", "<p>Html text</p>")]
        public async Task ForwardKeepsTheSourceBodiesAndAddsTheText(bool html, string body, string text, string expectedHtml)
        {
            // The text-only source is a single text/plain part with no Message-ID and no
            // attachments.
            var source = html ? Load(Eml("src", "Report", TextAndHtml)) : Load("Subject: Lunch\r\nContent-Type: text/plain\r\n\r\nPlain text\r\n");

            var sent = await Forward(source, "\"to@example.com\"", body: body);

            Assert.Equal(html ? "FW: Report" : "FW: Lunch", sent.Subject);
            Assert.Equal(text, sent.TextBody.TrimEnd());
            // A text-only source gives a forward with no HTML body, so HtmlBody is null, and so is
            // expectedHtml.
            Assert.Equal(expectedHtml, sent.HtmlBody?.TrimEnd());
        }

        [Theory]
        [InlineData("", "vCc", null, true)]
        [InlineData("", null, "\"bcc@example.com\"", true)]
        [InlineData("", null, null, false)]
        public async Task ForwardNeedsARecipientButToMayBeEmpty(string to, string cc, string bcc, bool sends)
        {
            // The forward starts here and is awaited in either branch. It must complete with an
            // empty To when Cc or Bcc has an address, and fail with a GoogleApiException when all
            // three are empty.
            var forward = Forward(Load(Eml("src", "Report", TextOnly)), to, cc, bcc);

            if (sends)
                Assert.Empty((await forward).To);
            else
                Assert.Contains("Recipient address required", (await Assert.ThrowsAsync<GoogleApiException>(() => forward)).Message);
        }

        [Theory]
        [InlineData("\"tagx\"", "50", "dB,dA")]
        [InlineData("\"tagx invoice\"", "50", "dB")]
        [InlineData("\"tagx\"", "1", "dB")]
        [InlineData(null, "50", "dB,dA")]
        [InlineData("\"nomatch\"", "50", "")]
        public async Task GetDraftsFiltersAndLimits(string filter, string max, string expected)
        {
            // dA and dB differ only by date, and dC is the newest but carries TRASH. The expected
            // ids show newest first and dC never listed. "tagx invoice" matches only dB, so every
            // word must appear, not the exact phrase. Max 1 keeps only the newest match.
            foreach (var (id, date, subject, labels) in new[] { ("dA", "01", "tagx alpha", "DRAFT"), ("dB", "02", "tagx beta invoice", "DRAFT"), ("dC", "03", "tagx gamma", "DRAFT,TRASH") })
                Store($"Subject: {subject}\r\nDate: {date} Jan 2024 10:00:00 +0000\r\nContent-Type: text/plain\r\n\r\nbody\r\n", labels, "drafts", id);
            var host = await TestHost.SignIn();

            // v_MaxAmount is given as text; a null v_Filter lists every draft not in trash.
            await host.Run(new GetGmailDraftsCommand { v_InstanceName = "vGoogle", v_Filter = filter, v_MaxAmount = max, v_OutputUserVariableName = "vDrafts" });

            var drafts = (List<Google.Apis.Gmail.v1.Data.Draft>)host["vDrafts"];
            Assert.Equal(expected, string.Join(",", drafts.Select(d => d.Id)));
        }

        [Theory]
        [InlineData("INBOX,Label_7", new[] { "INBOX", "Label_7" })]
        [InlineData("", new string[0])]
        public async Task GetEmailLabelsOfTheMessageIdTheMimeMessageCarries(string labels, string[] expected)
        {
            // The Message-ID carries the stored id, so the loaded message points back at this
            // .labels file.
            var id = Store(Eml("<ID>", "Report", TextOnly), labels);
            var host = await TestHost.SignIn();
            // Loaded from the stored file rather than built with Load, so the Message-ID holds the
            // real id rather than the <ID> placeholder.
            host.Engine.AddVariable("vMail", MimeMessage.Load(Path.Combine(Mailbox, "messages", id + ".eml")));

            await host.Run(new GetGmailEmailLabelsCommand { v_InstanceName = "vGoogle", v_MimeMessage = "vMail", v_OutputUserVariableName = "vLabels" });

            // Labels come back in file order, and an empty .labels file gives an empty list.
            Assert.Equal(expected, (List<string>)host["vLabels"]);
        }

        [Theory]
        [InlineData("notes.txt", "notes.txt")]
        [InlineData("../x.txt", "x.txt")]
        public void GetAttachmentsSavesInsideTheFolder(string name, string savedAs)
        {
            // A fresh outer folder per run holds the target folder out, so the last assertion can
            // check that nothing was written one level up.
            var outer = Directory.CreateDirectory(Path.Combine(TestHost.DataFolder, "att-" + Guid.NewGuid().ToString("N"))).FullName;
            var folder = Directory.CreateDirectory(Path.Combine(outer, "out")).FullName;

            // GetAttachments takes a stored message id, the target folder and the service, and
            // returns the attachment names in part order, as the message gives them.
            var names = GmailHelper.GetAttachments(Store(Eml("m", "Report", TextAndHtml, name)), folder, Gmail);

            Assert.Equal(new[] { name, "data.bin" }, names);
            // A name with a parent-directory step is written under its bare file name, inside the
            // target folder.
            Assert.Equal("note contents", File.ReadAllText(Path.Combine(folder, savedAs)));
            Assert.Equal(new byte[] { 0, 1, 2, 3, 4 }, File.ReadAllBytes(Path.Combine(folder, "data.bin")));
            Assert.Empty(Directory.GetFiles(outer));
        }

        [Fact]
        public void GetAttachmentsOfASinglePartMessageIsEmpty()
        {
            var id = Store("Subject: Lunch\r\nContent-Type: text/plain\r\n\r\nLunch?\r\n");

            // A message with no multipart body yields an empty list rather than an error.
            Assert.Empty(GmailHelper.GetAttachments(id, TestHost.DataFolder, Gmail));
        }

        [Fact]
        public void MimeMessageGoesToGmailAndBack()
        {
            // Raw must use only letters, digits, '-', '_' and '=', the URL-safe base64 alphabet,
            // even though the subject holds characters outside plain ASCII letters.
            var message = GmailHelper.ConvertMimeMessageToMessage(Load(Eml("src", "Report >>> ???", TextAndHtml)));
            Assert.Matches("^[A-Za-z0-9_=-]+$", message.Raw);

            // The converted message is sent through the service, and the returned message is
            // turned back into a MimeMessage. Subject, both bodies and attachment names must
            // survive the round trip.
            var back = GmailHelper.ConvertFromMessageToMimeMessage(Gmail.Users.Messages.Send(message, "me").Execute(), Gmail);

            Assert.Equal("Report >>> ???", back.Subject);
            Assert.Equal("Plain text", back.TextBody.TrimEnd());
            Assert.Equal("<p>Html text</p>", back.HtmlBody.TrimEnd());
            Assert.Equal(new[] { "notes.txt", "data.bin" }, back.Attachments.OfType<MimePart>().Select(a => a.FileName));
        }

        [Theory]
        [InlineData(TextAndHtml)]
        [InlineData(TextOnly)]
        public void MsgNestedPartsGivesTheTextBodyNotTextAttachments(string bodies)
        {
            // Payload.Parts are the top-level parts of multipart/mixed: the alternative part or
            // the plain text first, then the two attachments.
            var parts = Gmail.Users.Messages.Get("me", Store(Eml("m", "Report", bodies))).Execute().Payload.Parts;

            // MsgNestedParts returns the base64 data of the plain text body. It reaches into the
            // alternative part when there is one and passes over the text/plain attachment that
            // sits in the same list.
            Assert.Equal("Plain text", GmailHelper.Base64Decode(GmailHelper.MsgNestedParts(parts)).TrimEnd());
        }

        [Theory]
        [InlineData("QUJD", "ABC")]
        [InlineData("YQ==", "a")]
        [InlineData("YQ", "a")]
        [InlineData("YWI", "ab")]
        [InlineData("LT8-Pz8_", "-?>???")]
        public void Base64DecodeTakesUrlSafeTextWithOrWithoutPadding(string data, string text)
        {
            // The unpadded rows and the row containing '-' and '_' check that padding is optional
            // and that the URL-safe alphabet is accepted.
            Assert.Equal(text, GmailHelper.Base64Decode(data));
        }

        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        [InlineData(3)]
        [InlineData(5)]
        [InlineData(64)]
        public void Base64ToByteRoundTripsPaddedAndUnpadded(int length)
        {
            // Byte values start at 251 and step down by 7, wrapping through the byte cast, so the
            // longer inputs cover a spread of values.
            var bytes = Enumerable.Range(0, length).Select(i => (byte)(251 - i * 7)).ToArray();
            // Standard base64 turned URL-safe. Lengths 1, 2, 3, 5 and 64 end in two, one, no, one
            // and two '=' signs, and each is then tried with its padding stripped.
            var padded = Convert.ToBase64String(bytes).Replace('+', '-').Replace('/', '_');

            Assert.Equal(bytes, GmailHelper.Base64ToByte(padded));
            Assert.Equal(bytes, GmailHelper.Base64ToByte(padded.TrimEnd('=')));
        }

        [Fact]
        public async Task AddRemoveMessageLabelsAddsAListAndRemovesOne()
        {
            var id = Store(Eml("m", "Report", TextOnly), "INBOX,UNREAD");
            var host = new TestHost();
            host.Engine.AddVariable("vAdd", new List<string> { "STARRED", "Label_9" });

            // The labels to add are a variable name and the label to remove is a quoted literal;
            // the helper resolves both through the engine.
            await GmailHelper.AddRemoveMessageLabels(host.Engine, id, Gmail, "vAdd", "\"UNREAD\"");

            // Added labels follow the existing ones in list order, and only UNREAD is removed.
            Assert.Equal(new[] { "INBOX", "STARRED", "Label_9" }, Gmail.Users.Messages.Get("me", id).Execute().LabelIds);
        }

        [Fact]
        public void DocsHelperGetsADocumentAndSendsBatches()
        {
            var dir = Directory.CreateDirectory(Path.Combine(TestHost.DataFolder, "docs")).FullName;
            // The document comes from a JSON file named after its id in the docs folder, with
            // title Minutes and revision r1.
            File.WriteAllText(Path.Combine(dir, "doc1.json"), "{\"documentId\":\"doc1\",\"title\":\"Minutes\",\"revisionId\":\"r1\"}");
            // The instance only holds the service and the fetched document, which the updates are
            // applied to.
            var docs = new OBDocsInstance(new DocsService(new BaseClientService.Initializer()), null);
            docs.GoogleDocument = DocsHelper.GetDocumentRequest(docs.Service, "doc1");
            Assert.Equal("Minutes", docs.GoogleDocument.Title);

            // A single request and then a two-request list are sent; each update must change the
            // revision id, checked first against r1 and then against the id after the first
            // update.
            DocsHelper.UpdateDocumentRequest(new DocsRequest(), docs.Service, docs.GoogleDocument);
            var once = DocsHelper.GetDocumentRequest(docs.Service, "doc1").RevisionId;
            DocsHelper.UpdateDocumentRequest(new List<DocsRequest> { new DocsRequest(), new DocsRequest() }, docs.Service, docs.GoogleDocument);

            Assert.NotEqual("r1", once);
            Assert.NotEqual(once, DocsHelper.GetDocumentRequest(docs.Service, "doc1").RevisionId);
        }
    }
}
