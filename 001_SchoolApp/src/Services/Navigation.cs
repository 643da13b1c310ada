using Acr.UserDialogs;
using CommunityToolkit.Maui.Core;

namespace SchoolApp.Services;

/// <summary>
/// The toast helper of the side screens (their routes are not part of this app); the toast goes
/// through UserDialogs, as the app's own toasts do.
/// </summary>
public static class Navigation
{
    public static Task ShowToastAsync(string message, ToastDuration duration = ToastDuration.Short)
    {
        UserDialogs.Instance.Toast(message, TimeSpan.FromSeconds(duration == ToastDuration.Long ? 3.5 : 2));
        return Task.CompletedTask;
    }
}
