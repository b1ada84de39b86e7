// Stand-in for Google's Gmail client library (Google.Apis.Gmail.v1), working on the local data folder (GOOGLE_WORKSPACE_DATA).
using System.Collections.Generic;
using Google.Apis.Gmail.v1.Data;
using Google.Apis.Services;

namespace Google.Apis.Gmail.v1
{
    public class GmailService : BaseClientService
    {
        public GmailService(Initializer initializer) : base(initializer)
        {
            Users = new UsersResource();
        }

        public UsersResource Users { get; }

        public override string Name => "gmail";
        public override string BaseUri => "https://gmail.googleapis.com/";
        public override string BasePath => "";
        public override IList<string> Features => new string[0];
    }

    /// <summary>The user's mailbox. The user id ("me") is accepted as given: there is one mailbox.</summary>
    public class UsersResource
    {
        internal UsersResource() { }

        public MessagesResource Messages { get; } = new MessagesResource();
        public DraftsResource Drafts { get; } = new DraftsResource();

        public class MessagesResource
        {
            internal MessagesResource() { }

            public AttachmentsResource Attachments { get; } = new AttachmentsResource();

            public SendRequest Send(Message body, string userId) => new SendRequest(body);
            public GetRequest Get(string userId, string id) => new GetRequest(id);
            public ModifyRequest Modify(ModifyMessageRequest body, string userId, string id) => new ModifyRequest(body, id);

            public class SendRequest
            {
                readonly Message body;
                internal SendRequest(Message body) { this.body = body; }
                public Message Execute() => Mailbox.Send(body);
            }

            public class GetRequest
            {
                readonly string id;
                internal GetRequest(string id) { this.id = id; }

                public FormatEnum? Format { get; set; }

                /// <summary>
                /// The library's enum also has Minimal and Metadata, but this stub offers only Full
                /// and Raw, and any value but Raw, null included, gives the full payload.
                /// </summary>
                public enum FormatEnum { Full, Raw }

                public Message Execute() => Mailbox.Get(id, Format == FormatEnum.Raw);
            }

            public class ModifyRequest
            {
                readonly ModifyMessageRequest body;
                readonly string id;
                internal ModifyRequest(ModifyMessageRequest body, string id) { this.body = body; this.id = id; }
                public Message Execute() => Mailbox.Modify(id, body);
            }

            public class AttachmentsResource
            {
                internal AttachmentsResource() { }

                public GetRequest Get(string userId, string messageId, string id) => new GetRequest(messageId, id);

                public class GetRequest
                {
                    readonly string messageId, id;
                    internal GetRequest(string messageId, string id) { this.messageId = messageId; this.id = id; }
                    public MessagePartBody Execute() => Mailbox.GetAttachment(messageId, id);
                }
            }
        }

        public class DraftsResource
        {
            internal DraftsResource() { }

            public ListRequest List(string userId) => new ListRequest();

            /// <summary>
            /// There is no PageToken here and no NextPageToken in the reply, so matches beyond
            /// MaxResults are dropped, where the service would page through them.
            /// </summary>
            public class ListRequest
            {
                internal ListRequest() { }

                /// <summary>Words match anywhere in subject, from, to and body text; from:, to:, subject: narrow a term. All terms must match.</summary>
                public string Q { get; set; }
                public long? MaxResults { get; set; }
                /// <summary>When not true, drafts labelled SPAM or TRASH are left out.</summary>
                public bool? IncludeSpamTrash { get; set; }

                public ListDraftsResponse Execute() => Mailbox.ListDrafts(Q, MaxResults, IncludeSpamTrash);
            }
        }
    }
}
