namespace RenlaTo.Commands.GoogleWorkspace.Library
{
    /// <summary>
    /// A Slides command that targets a slide by location (First, Last or Index); the editor shows
    /// the index input only for Index.
    /// </summary>
    public interface ISlidesCommand
    {
        string v_SlideLocation { get; set; }
        string v_SlideIndex { get; set; }
        bool HasRendered { get; }
        void SwapControls(string[] show, string[] hide);
    }

    /// <summary>
    /// A Slides content command that targets its slide either by id or by location.
    /// </summary>
    public interface ISlidesContentCommand : ISlidesCommand
    {
        string v_SlideOptions { get; set; }
        string v_SlideId { get; set; }
    }
}
