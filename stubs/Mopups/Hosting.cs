// Stand-in for Mopups (package Mopups): the set-up call for MauiProgram.

namespace Mopups
{
    public static class AppHostBuilderExtensions
    {
        /// <summary>Registers the popup navigation in the app's services.</summary>
        public static MauiAppBuilder ConfigureMopups(this MauiAppBuilder builder)
        {
            builder.Services.AddSingleton(Services.MopupService.Instance);
            return builder;
        }
    }
}
