/*
 * Backs a popup with two choices, sending or tracking an anonymous message; each command closes
 * the top popup and opens the matching one with a new view model.
 */
using System.Linq;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using Mopups.Pages;
using Mopups.Services;
using SchoolApp.Base.ViewModels;

namespace SchoolApp.Base.Popups
{
    public class AnonymousMessageViewModel: PropertyChangedBase
    {
        public ICommand SendCommand => new Command(async () =>
        {
            // Popping first makes the new popup replace the current one rather than stack over it;
            // an empty stack skips the pop.
            if (MopupService.Instance.PopupStack.Any())
            {
                await MopupService.Instance.PopAsync();
            }

            await PopupPageNavigation.NavigateAsync<SendAnonymousMessagePopupPage>(new(new SendAnonymousMessageViewModel()));
        });

        public ICommand TrackCommand => new Command(async () =>
        {
            if (MopupService.Instance.PopupStack.Any())
            {
                await MopupService.Instance.PopAsync();
            }

            await PopupPageNavigation.NavigateAsync<TrackAnonymousMessagePopupPage>(new(new TrackAnonymousMessageViewModel()));
        });
    }
}
