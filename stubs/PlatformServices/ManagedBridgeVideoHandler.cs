// Stand-in for the video handler MauiProgram registers on platforms other than iOS and Android
// (no file of it exists); IVideoHandler asks for nothing yet.
namespace SchoolApp.Base.MediaHandlers.Video
{
    public class ManagedBridgeVideoHandler : IVideoHandler
    {
    }
}
