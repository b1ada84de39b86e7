// Stand-in for Google's Slides client library (Google.Apis.Slides.v1), working on the local data folder (GOOGLE_WORKSPACE_DATA).
using System.Collections.Generic;
using Google.Apis.Services;

namespace Google.Apis.Slides.v1
{
    /// <summary>The Slides service; its only resource is Presentations.</summary>
    public class SlidesService : BaseClientService
    {
        public SlidesService(Initializer initializer) : base(initializer)
        {
            Presentations = new PresentationsResource(this);
        }

        public override string Name => "slides";
        public override string BaseUri => "https://slides.googleapis.com/";
        public override string BasePath => "";
        public override IList<string> Features => new string[0];

        public virtual PresentationsResource Presentations { get; }
    }
}
