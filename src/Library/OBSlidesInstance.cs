/*
 * Pairs a Slides service with the presentation it works on; the empty constructor leaves both null
 * until the properties are set.
 */
using Google.Apis.Slides.v1;
using Google.Apis.Slides.v1.Data;

namespace RenlaTo.Commands.GoogleWorkspace.Library
{
    public class OBSlidesInstance
    {
        public SlidesService Service { get; set; }
        public Presentation GooglePresentation { get; set; }

        public OBSlidesInstance()
        {

        }

        public OBSlidesInstance(SlidesService service, Presentation googlePresentation)
        {
            Service = service;
            GooglePresentation = googlePresentation;
        }
    }
}
