// Stand-in for Sentry.Maui (package Sentry.Maui): UseSentry on MauiAppBuilder, handing on to the
// Sentry SDK (package Sentry, served).

using Sentry;
using Sentry.Maui;

namespace Sentry.Maui
{
    public class SentryMauiOptions : SentryOptions
    {
    }
}

namespace Microsoft.Maui.Hosting
{
    public static class SentryMauiAppBuilderExtensions
    {
        /// <summary>Starts the Sentry SDK with the options the app gives.</summary>
        public static MauiAppBuilder UseSentry(this MauiAppBuilder builder, Action<SentryMauiOptions> configureOptions)
        {
            var options = new SentryMauiOptions();
            configureOptions?.Invoke(options);
            var sdk = SentrySdk.Init(options);
            builder.Services.AddSingleton(sdk);
            builder.Services.AddSingleton<SentryOptions>(options);
            return builder;
        }

    }
}
