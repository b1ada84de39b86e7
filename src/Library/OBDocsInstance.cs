/*
 * Pairs a Docs service with the document it works on, so that both can be reached through one
 * stored object.
 */
using Google.Apis.Docs.v1;
using Google.Apis.Docs.v1.Data;

namespace RenlaTo.Commands.GoogleWorkspace.Library
{
    public class OBDocsInstance
    {
        public DocsService Service { get; set; }
        public Document GoogleDocument { get; set; }

        public OBDocsInstance()
        {

        }

        public OBDocsInstance(DocsService service, Document googleDocument)
        {
            Service = service;
            GoogleDocument = googleDocument;
        }
    }
}
