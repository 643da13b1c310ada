// Stand-in for CommunityToolkit.Maui (package CommunityToolkit.Maui): the set-up call and the
// toast duration the app's files use.

namespace CommunityToolkit.Maui
{
    public static class AppBuilderExtensions
    {
        /// <summary>The set-up call for MauiProgram; the parts of the toolkit here need no handlers.</summary>
        public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder)
        {
            return builder;
        }
    }
}

namespace CommunityToolkit.Maui.Core
{
    /// <summary>How long a toast stays on the screen.</summary>
    public enum ToastDuration
    {
        Short,
        Long
    }
}
