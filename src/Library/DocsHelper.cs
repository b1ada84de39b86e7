/*
 * Thin wrappers over the Google Docs API: one fetches a document by id, and two send a batch
 * update, either wrapping a single request in a one-item list or passing a list as is. Each call
 * blocks on Execute, and the updates read only the DocumentId of the Document passed in.
 */
using Google.Apis.Docs.v1;
using Google.Apis.Docs.v1.Data;
using System.Collections.Generic;

namespace RenlaTo.Commands.GoogleWorkspace.Library
{
    public static class DocsHelper
    {
        public static Document GetDocumentRequest(DocsService service, string documentId)
        {
            var document = service.Documents.Get(documentId).Execute();

            return document;
        }

        public static void UpdateDocumentRequest(Request googleRequest, DocsService service, Document googleDocument)
        {
            var requests = new List<Request> { googleRequest };

            var body = new BatchUpdateDocumentRequest { Requests = requests };

            service.Documents.BatchUpdate(body, googleDocument.DocumentId).Execute();
        }

        public static void UpdateDocumentRequest(List<Request> googleRequests, DocsService service, Document googleDocument)
        {
            var body = new BatchUpdateDocumentRequest { Requests = googleRequests };

            service.Documents.BatchUpdate(body, googleDocument.DocumentId).Execute();
        }
    }
}
