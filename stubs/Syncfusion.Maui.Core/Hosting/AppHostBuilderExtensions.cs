// Stand-in for Syncfusion.Maui.Core.Hosting's ConfigureSyncfusionCore: the stand-in controls need no
// handlers of their own, so the builder is handed back as it is.
using Microsoft.Maui.Hosting;

namespace Syncfusion.Maui.Core.Hosting
{
    public static class AppHostBuilderExtensions
    {
        public static MauiAppBuilder ConfigureSyncfusionCore(this MauiAppBuilder builder)
        {
            return builder;
        }
    }
}
