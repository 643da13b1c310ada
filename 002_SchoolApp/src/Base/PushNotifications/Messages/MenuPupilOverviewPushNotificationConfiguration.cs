/*
 * Handles push notifications of the menu overview type. Map wraps the raw notification in a
 * MenuPupilOverviewPushNotificationMessage, and Handler pairs the message type given to the base
 * constructor with OnMenuPupilOverviewMessageProcess. When a notification is received, a popup
 * with one button appears, and that button's OpenCommand switches the master-detail container to
 * MenuPupilOverviewPage and closes the popups. When the user opens a notification, the app goes
 * straight to that page.
 */
using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;
using SchoolApp.Base;
using SchoolApp.Base.MasterDetailNavigation;
using SchoolApp.Base.Popups;
using SchoolApp.Pages.Meals;
using Xamarin.Forms;
// ReSharper disable UnusedMember.Local

namespace SchoolApp.Base.PushNotifications.Messages
{
    public class
        MenuPupilOverviewPushNotificationConfiguration : BasePushNotificationConfiguration<
            MenuPupilOverviewPushNotificationMessage>
    {
        public MenuPupilOverviewPushNotificationConfiguration() : base(Shared.PushNotificationMessageType.MenuOverview)
        {
        }

        /// <summary>
        /// Bound to the popup's only action button. It receives the popup view model as its
        /// argument and does nothing for any other type.
        /// </summary>
        private static async void OpenCommand(object bindingContext)
        {
            if (bindingContext is PushNotificationPopupViewModel<MenuPupilOverviewPushNotificationMessage> ctx)
            {
                // IsWorking guards against repeated taps. The first tap sets it and nothing here
                // clears it, so further taps are ignored while the navigation and popup closing
                // are still running.
                if (ctx.IsWorking)
                    return;

                ctx.IsWorking = true;
                (Application.Current.MainPage as CustomMasterDetailNavigationContainer)
                    ?.OpenPage(typeof(MenuPupilOverviewPage));

                // The page is opened first, and then every popup is closed with animation, which
                // also removes this notification popup.
                await Application.Current.MainPage.Navigation.PopAllPopupAsync(true);
            }
        }

        private static async Task OnMenuPupilOverviewMessageProcess(MenuPupilOverviewPushNotificationMessage message,
            PushNotificationAction action)
        {
            // Any action other than Received or Opened matches no case and does nothing.
            switch (action)
            {
                case PushNotificationAction.Received:
                    var popup = new PushNotificationPopupPage();
                    var popupContext = new PushNotificationPopupViewModel<MenuPupilOverviewPushNotificationMessage>
                    {
                        Title = message.Title,
                        Body = message.Body,
                        Icon = "Icon",
                        CommandParameter = message,
                        ActionButtons = new System.Collections.Generic.List<UICommand>
                        {
                            new UICommand("Відкрити", OpenCommand)
                        }
                    };
                    popup.BindingContext = popupContext;

                    // All popups are closed before the new one is pushed, so a newer notification
                    // replaces any popup still on screen instead of stacking on top of it.
                    await InvokeUISafe(async () =>
                    {
                        await Application.Current.MainPage.Navigation.PopAllPopupAsync(true);

                        // ReSharper disable once PossibleNullReferenceException
                        await Application.Current.MainPage.Navigation.PushPopupAsync(popup, false);
                    });
                    break;

                // If MainPage is not the master-detail container, the null-conditional call skips
                // navigation without error.
                case PushNotificationAction.Opened:
                    (Application.Current.MainPage as CustomMasterDetailNavigationContainer)
                        ?.OpenPage(typeof(MenuPupilOverviewPage));
                    break;
            }
        }

        public override DelegatePushNotificationHandler<MenuPupilOverviewPushNotificationMessage> Handler() =>
            new DelegatePushNotificationHandler<MenuPupilOverviewPushNotificationMessage>(Type,
                OnMenuPupilOverviewMessageProcess);

        public override MenuPupilOverviewPushNotificationMessage Map(OSNotification rawNotification) =>
            new MenuPupilOverviewPushNotificationMessage(rawNotification);
    }
}
