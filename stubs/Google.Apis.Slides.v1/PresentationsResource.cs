// Stand-in for Google's Slides client library (Google.Apis.Slides.v1), working on the local data folder (GOOGLE_WORKSPACE_DATA).
using System.Collections.Generic;
using Google.Apis.Slides.v1.Data;
using Google.Apis.Stubs;

namespace Google.Apis.Slides.v1
{
    /// <summary>presentations.create / get / batchUpdate on presentations stored as slides/&lt;presentationId&gt;.json.</summary>
    public class PresentationsResource
    {
        internal const string Kind = "slides";
        internal const string ServiceName = "slides";
        readonly SlidesService service;

        public PresentationsResource(SlidesService service) { this.service = service; }

        public virtual CreateRequest Create(Presentation body) => new CreateRequest(service, body);
        public virtual GetRequest Get(string presentationId) => new GetRequest(service, presentationId);
        public virtual BatchUpdateRequest BatchUpdate(BatchUpdatePresentationRequest body, string presentationId) => new BatchUpdateRequest(service, body, presentationId);

        /// <summary>Creates a presentation (new id) with one title slide holding empty title and subtitle placeholders.</summary>
        public class CreateRequest
        {
            readonly Presentation body;
            public CreateRequest(SlidesService service, Presentation body) { Service = service; this.body = body; }
            public SlidesService Service { get; }

            public virtual Presentation Execute()
            {
                var presentation = new Presentation
                {
                    PresentationId = StubData.NewId(),
                    Title = string.IsNullOrEmpty(body?.Title) ? "Untitled presentation" : body.Title,
                    Slides = new List<Page>(),
                };
                SlidesEditor.InsertSlide(presentation, "g" + StubData.NewId(), "TITLE", 0);
                SlidesEditor.Store(presentation);
                return SlidesEditor.Load(presentation.PresentationId);
            }
        }

        /// <summary>Reads a stored presentation, empty lists left out; 404 when there is none.</summary>
        public class GetRequest
        {
            public GetRequest(SlidesService service, string presentationId) { Service = service; PresentationId = presentationId; }
            public SlidesService Service { get; }
            public virtual string PresentationId { get; }

            public virtual Presentation Execute() => SlidesEditor.Answer(SlidesEditor.Load(PresentationId));
        }

        /// <summary>Applies the requests in order to a copy and saves it only when every one succeeded.</summary>
        public class BatchUpdateRequest
        {
            readonly BatchUpdatePresentationRequest body;
            public BatchUpdateRequest(SlidesService service, BatchUpdatePresentationRequest body, string presentationId)
            {
                Service = service; this.body = body; PresentationId = presentationId;
            }
            public SlidesService Service { get; }
            public virtual string PresentationId { get; }

            public virtual BatchUpdatePresentationResponse Execute()
            {
                var stored = SlidesEditor.Load(PresentationId);
                var work = StubData.Copy(stored);
                var replies = SlidesEditor.Apply(work, body?.Requests);
                SlidesEditor.Store(work);
                return new BatchUpdatePresentationResponse { PresentationId = work.PresentationId, Replies = replies };
            }
        }
    }
}
