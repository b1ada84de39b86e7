// Stand-in for Google's Docs client library (Google.Apis.Docs.v1), working on the local data folder (GOOGLE_WORKSPACE_DATA).
using System.Collections.Generic;
using System.Linq;
using Google.Apis.Docs.v1.Data;
using Google.Apis.Services;
using Google.Apis.Stubs;
using Newtonsoft.Json.Linq;

namespace Google.Apis.Docs.v1
{
    public class DocsService : BaseClientService
    {
        public DocsService(Initializer initializer) : base(initializer)
        {
            Documents = new DocumentsResource();
        }

        public DocumentsResource Documents { get; }

        public override string Name => "docs";
        public override string BaseUri => "https://docs.googleapis.com/";
        public override string BasePath => "";
        public override IList<string> Features => new string[0];
    }

    /// <summary>Documents are docs/&lt;documentId&gt;.json under the data folder; unknown ids fail with 404.</summary>
    public class DocumentsResource
    {
        const string Service = "docs", Kind = "docs";

        internal DocumentsResource() { }

        public GetRequest Get(string documentId) => new GetRequest(documentId);
        public BatchUpdateRequest BatchUpdate(BatchUpdateDocumentRequest body, string documentId) => new BatchUpdateRequest(body, documentId);

        public class GetRequest
        {
            readonly string documentId;
            internal GetRequest(string documentId) { this.documentId = documentId; }

            public Document Execute() => StubData.Load<Document>(Service, Kind, documentId);
        }

        public class BatchUpdateRequest
        {
            readonly BatchUpdateDocumentRequest body;
            readonly string documentId;
            internal BatchUpdateRequest(BatchUpdateDocumentRequest body, string documentId) { this.body = body; this.documentId = documentId; }

            /// <summary>
            /// Checks the document and the batch, then saves the document with a new revision id. The file is
            /// handled as plain JSON so members the model leaves out are kept.
            /// </summary>
            public BatchUpdateDocumentResponse Execute()
            {
                var document = StubData.Load<JObject>(Service, Kind, documentId);
                if (body?.Requests == null || body.Requests.Count == 0)
                    throw StubData.BadRequest(Service, "Must specify at least one request.");
                for (int i = 0; i < body.Requests.Count; i++)
                    if (body.Requests[i] == null)
                        throw StubData.BadRequest(Service, $"Invalid requests[{i}]: No request set.");

                document["revisionId"] = StubData.NewId();
                StubData.Save(Kind, documentId, document);
                return new BatchUpdateDocumentResponse
                {
                    DocumentId = documentId,
                    Replies = body.Requests.Select(r => new Response()).ToList(),
                };
            }
        }
    }
}
