namespace SchoolApp.Base.MediaHandlers.Video
{
    /// <summary>
    /// The platform's video handler, registered per platform in MauiProgram; no caller asks it
    /// for anything yet.
    /// </summary>
    public interface IVideoHandler
    {
    }
}
