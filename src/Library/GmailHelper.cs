/*
 * Gmail helpers built on the Gmail API and MimeKit. Outgoing mail is composed as a MimeKit
 * message, with recipients and attachments taken from engine-evaluated expressions, and is then
 * serialized into a Gmail message's Raw field. Incoming mail is either refetched raw and parsed
 * back, scanned for body data, or unpacked into attachment files. Every Gmail call addresses user
 * "me", the authenticated account, and blocks on Execute.
 */
using Google.Apis.Gmail.v1;
using Google.Apis.Gmail.v1.Data;
using MimeKit;
using RenlaTo.Core.Interfaces;
using RenlaTo.Core.Utilities.CommonUtilities;
using System.IO;
using System.Text;
using MessagePart = Google.Apis.Gmail.v1.Data.MessagePart;

namespace RenlaTo.Commands.GoogleWorkspace.Library
{
    public static class GmailHelper
    {
        /// <summary>
        /// Adds To, Cc and Bcc addresses to message and files to builder, in that order. Each
        /// argument is an expression that the engine evaluates to a list of strings.
        /// MailboxAddress.Parse throws on an address it cannot parse, and any additions made before
        /// that point stay in place.
        /// </summary>
        public static async Task AddRecipientsAndAttachments(IAutomationEngineInstance engine, MimeMessage message, BodyBuilder builder, string recipients, string ccRecipients, string bccRecipients, string attachments, bool isRecipientsRequired = true)
        {
            //Recipients
            if (!string.IsNullOrEmpty(recipients) || isRecipientsRequired)
            {
                var recipientsList = await recipients.EvaluateListCode<string>(engine);
                foreach (var recipient in recipientsList)
                    message.To.Add(MailboxAddress.Parse(recipient));
            }
            
            //CC Recipients
            if (!string.IsNullOrEmpty(ccRecipients))
            {
                var ccRecipientsList = await ccRecipients.EvaluateListCode<string>(engine);
                foreach (var ccRecipient in ccRecipientsList)
                    message.Cc.Add(MailboxAddress.Parse(ccRecipient));
            }

            //Bcc Recipients
            if (!string.IsNullOrEmpty(bccRecipients))
            {
                var bccRecipientsList = await bccRecipients.EvaluateListCode<string>(engine);
                foreach (var bccRecipient in bccRecipientsList)
                    message.Bcc.Add(MailboxAddress.Parse(bccRecipient));
            }
            
            //Attachments
            if (!string.IsNullOrEmpty(attachments))
            {
                var attachmentList = await attachments.EvaluateListCode<string>(engine);
                foreach (var fileLocation in attachmentList)
                {
                    // Each file is read whole into memory and attached with its location string
                    // passed as the name; a missing file makes File.ReadAllBytes throw.
                    using (MemoryStream stream = new MemoryStream(File.ReadAllBytes(fileLocation)))
                    {
                        builder.Attachments.Add(fileLocation, stream.ToArray());
                        stream.Close();
                        stream.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Saves each top-level part that has a file name into outputDir and returns the names as
        /// the message states them. Nested parts are not visited, and an existing file with the
        /// same name is overwritten.
        /// </summary>
        public static List<string> GetAttachments(string messageId, string outputDir, GmailService service)
        {
            try
            {
                List<string> fileNames = new List<string>();
                var email = service.Users.Messages.Get("me", messageId).Execute();
                // A single-part message has no Parts, and so no attachments to save.
                var parts = email.Payload.Parts ?? new List<MessagePart>();

                foreach (var part in parts)
                {
                    // A part with a name is treated as an attachment, and its bytes are fetched
                    // separately by AttachmentId.
                    if (!string.IsNullOrEmpty(part.Filename))
                    {
                        var attId = part.Body.AttachmentId;
                        var attachPart = service.Users.Messages.Attachments.Get("me", messageId, attId).Execute();
                        byte[] data = Base64ToByte(attachPart.Data);
                        File.WriteAllBytes(GetAttachmentPath(outputDir, part.Filename), data);
                        fileNames.Add(part.Filename);
                    }
                }
                return fileNames;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Builds the target path by making outputDir absolute (the current directory when it is
        /// null or empty) and joining it with only the last segment of fileName, so "out" and
        /// "docs/a.pdf" give the full path of out/a.pdf. If the result does not lie under that
        /// directory, as with the name "..", it throws InvalidOperationException.
        /// </summary>
        private static string GetAttachmentPath(string outputDir, string fileName)
        {
            var baseDir = Path.GetFullPath(string.IsNullOrEmpty(outputDir) ? "." : outputDir);
            // The trailing separator makes the prefix test match whole directory names, so a
            // sibling directory such as "out2" is not taken to be inside "out".
            var prefix = baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()) ? baseDir : baseDir + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(Path.Combine(baseDir, Path.GetFileName(fileName)));
            if (!fullPath.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                throw new InvalidOperationException($"Attachment name '{fileName}' does not resolve to a file inside '{outputDir}'.");
            return fullPath;
        }

        /// <summary>
        /// Maps the URL-safe characters '-' and '_' back to '+' and '/' and treats spaces as '+'.
        /// It then strips the '=' padding and adds it back until the length is a multiple of four:
        /// 6 characters get two '=', and 7 get one. The decoded bytes are read as UTF-8 text.
        /// </summary>
        public static string Base64Decode(string base64Text)
        {
            string data = base64Text.Replace("-", "+");
            data = data.Replace("_", "/");
            data = data.Replace(" ", "+");
            data = data.TrimEnd('=');
            if ((data.Length % 4) > 0)
                data = data + new string('=', 4 - data.Length % 4);
            var encodedDataAsBytes = System.Convert.FromBase64String(data);
            return Encoding.UTF8.GetString(encodedDataAsBytes);
        }

        /// <summary>
        /// Uses the same normalization as Base64Decode but returns the bytes instead of text.
        /// </summary>
        public static byte[] Base64ToByte(string base64Text)
        {
            string data = base64Text.Replace("-", "+");
            data = data.Replace("_", "/");
            data = data.Replace(" ", "+");
            data = data.TrimEnd('=');
            if ((data.Length % 4) > 0)
                data = data + new string('=', 4 - data.Length % 4);
            var encodedDataAsBytes = System.Convert.FromBase64String(data);
            return encodedDataAsBytes;
        }

        /// <summary>
        /// Appends the Data of every text/plain part, then of every multipart/alternative part, and
        /// skips other types; the result is the body data joined together in its still-encoded
        /// form.
        /// </summary>
        public static string MsgNestedParts(IList<MessagePart> parts)
        {
            string str = string.Empty;

            if (parts.Count() < 0) { return string.Empty; }

            IList<MessagePart> plainTextPart = parts.Where(x => x.MimeType == "text/plain").ToList();
            IList<MessagePart> alternativePart = parts.Where(x => x.MimeType == "multipart/alternative").ToList();

            if (plainTextPart.Count() > 0)
            {
                foreach (var part in plainTextPart)
                {
                    // A matching part that has sub-parts ends the call: the result of recursing
                    // into them is returned at once, and anything gathered so far is dropped.
                    if (part.Parts == null)
                    {
                        if (part.Body != null && part.Body.Data != null)
                            str = str + part.Body.Data;
                    }
                    else
                        return MsgNestedParts(part.Parts);
                }
            }

            if (alternativePart.Count() > 0)
            {
                foreach (var part in alternativePart)
                {
                    if (part.Parts == null)
                    {
                        if (part.Body != null && part.Body.Data != null)
                            str = str + part.Body.Data;
                    }
                    else
                        return MsgNestedParts(part.Parts);
                }
            }
            return str;
        }

        /// <summary>
        /// Only Raw is set on the result, so recipients and headers reach Gmail through the
        /// serialized MIME text alone; the '=' padding is kept.
        /// </summary>
        public static Google.Apis.Gmail.v1.Data.Message ConvertMimeMessageToMessage(MimeKit.MimeMessage mimeMessage)
        {
            Google.Apis.Gmail.v1.Data.Message message;
            using (var memoryStream = new MemoryStream())
            {
                mimeMessage.WriteTo(memoryStream);
                // URL-safe base64 of the full serialized MIME message goes into Raw for sending.
                var rawString = Convert.ToBase64String(memoryStream.ToArray(), 0, (int)memoryStream.Length).Replace('+', '-').Replace('/', '_');
                message = new Google.Apis.Gmail.v1.Data.Message
                {
                    Raw = rawString
                };

                memoryStream.Close();
                memoryStream.Dispose();

                return message;
            }
        }

        /// <summary>
        /// Only message.Id is used. The message is fetched again in Raw format, decoded with
        /// Base64ToByte and parsed by MimeKit, and the parsed message replaces the empty
        /// MimeMessage created first.
        /// </summary>
        public static MimeKit.MimeMessage ConvertFromMessageToMimeMessage(Google.Apis.Gmail.v1.Data.Message message, GmailService service)
        {
            var tempMail = service.Users.Messages.Get("me", message.Id);
            tempMail.Format = UsersResource.MessagesResource.GetRequest.FormatEnum.Raw;
            byte[] data = Base64ToByte(tempMail.Execute().Raw);
            MimeKit.MimeMessage mimeMessage = new MimeKit.MimeMessage();

            using (Stream stream = new MemoryStream(data))
            {
                mimeMessage = MimeKit.MimeMessage.Load(stream);
            }
            return mimeMessage;
        }

        /// <summary>
        /// Evaluates both label expressions and sends one modify call for msgId. A
        /// List&lt;string&gt; result is used as is; anything else is cast to string and wrapped in
        /// a one-item list, so a single id works, while a value of another type throws
        /// InvalidCastException.
        /// </summary>
        public static async Task AddRemoveMessageLabels(IAutomationEngineInstance engine, string msgId, GmailService service, string addLabelIds, string removeLabelIds)
        {
            var vraw_addLabelIds = await addLabelIds.EvaluateCode(engine);
            List<string> vAddLabelIdsList;
            if (vraw_addLabelIds is List<string>)
                vAddLabelIdsList = ((List<string>)vraw_addLabelIds);
            else
                vAddLabelIdsList = new List<string>() { (string)vraw_addLabelIds };

            var vraw_removeLabelIds = await removeLabelIds.EvaluateCode(engine);
            List<string> vRemoveLabelIdsList;
            if (vraw_removeLabelIds is List<string>)
                vRemoveLabelIdsList = ((List<string>)vraw_removeLabelIds);
            else
                vRemoveLabelIdsList = new List<string>() { (string)vraw_removeLabelIds };

            Google.Apis.Gmail.v1.Data.ModifyMessageRequest modifyMessageRequest = new Google.Apis.Gmail.v1.Data.ModifyMessageRequest();

            modifyMessageRequest.AddLabelIds = vAddLabelIdsList;
            modifyMessageRequest.RemoveLabelIds = vRemoveLabelIdsList;
            service.Users.Messages.Modify(modifyMessageRequest, "me", msgId).Execute();
        }
    }
}
