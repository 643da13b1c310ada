/*
 * Shows and acts on class notifications. A received notification becomes a popup with one open
 * button, shown on the UI thread after any other popups are closed. An opened notification, or a
 * tap on that button, switches the main page to PupilClassPage. Navigation only happens when the
 * main page is a CustomMasterDetailNavigationContainer.
 */
using SchoolApp.Base.Popups;
using SchoolApp.Base.MasterDetailNavigation;
using SchoolApp.Pages.Pupils;
using SchoolApp.Shared;
using SchoolApp.Shared.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;
using SchoolApp.Pages.Meals;
using SchoolApp.Pages.Messages;
using SchoolApp.Pages.News;
using SchoolApp.Pages.Lessons;

namespace SchoolApp.Base.PushNotifications.Messages
{
    public class ClassNotificationPushNotificationConfiguration : BasePushNotificationConfiguration<ClassNotificationPushNotificationMessage>
    {
        public ClassNotificationPushNotificationConfiguration() : base(PushNotificationMessageType.ClassNotification) { }

        private static async void OpenCommand(object bindingContext)
        {
            if (bindingContext is PushNotificationPopupViewModel<ClassNotificationPushNotificationMessage> viewModel)
            {
                // IsWorking makes repeated taps on the button navigate only once. It is not reset
                // here, because the popups are closed right after.
                if (!viewModel.IsWorking)
                {
                    viewModel.IsWorking = true;
                    (Xamarin.Forms.Application.Current.MainPage as CustomMasterDetailNavigationContainer)?.OpenPage(typeof(PupilClassPage));
                    // This runs even when the main page is another type and nothing was opened, so
                    // the popup is still dismissed.
                    await Xamarin.Forms.Application.Current.MainPage.Navigation.PopAllPopupAsync();
                }
            }
        }

        private static async Task OnClassNotificationMessageProcess(ClassNotificationPushNotificationMessage message, PushNotificationAction action)
        {
            switch (action)
            {
                case PushNotificationAction.Received:
                    {
                        PushNotificationPopupPage popup = new PushNotificationPopupPage();
                        PushNotificationPopupViewModel<ClassNotificationPushNotificationMessage> viewModel = new PushNotificationPopupViewModel<ClassNotificationPushNotificationMessage>();
                        viewModel.Title = message.Title;
                        viewModel.Body = message.Body;
                        viewModel.Icon = "Icon";
                        viewModel.CommandParameter = message;
                        // OpenCommand only acts when it receives a view model of exactly this
                        // generic type, like the one bound to the popup below.
                        var openAction = new UICommand("Відкрити", OpenCommand);
                        viewModel.ActionButtons = new List<UICommand>() { openAction };
                        popup.BindingContext = viewModel;
                        // Closing existing popups first leaves only this notification's popup on
                        // screen; false pushes it without animation.
                        await InvokeUISafe(async () =>
                        {
                            await Xamarin.Forms.Application.Current.MainPage.Navigation.PopAllPopupAsync();
                            await Xamarin.Forms.Application.Current.MainPage.Navigation.PushPopupAsync(popup, false);
                        });
                        break;
                    }

                // For Opened, no popup is shown and the class page opens at once.
                case PushNotificationAction.Opened:
                    (Xamarin.Forms.Application.Current.MainPage as CustomMasterDetailNavigationContainer)?.OpenPage(typeof(PupilClassPage));
                    break;
            }
        }

        public override DelegatePushNotificationHandler<ClassNotificationPushNotificationMessage> Handler()
        {
            return new DelegatePushNotificationHandler<ClassNotificationPushNotificationMessage>(Type, OnClassNotificationMessageProcess);
        }

        public override ClassNotificationPushNotificationMessage Map(OSNotification rawNotification)
        {
            return new ClassNotificationPushNotificationMessage(rawNotification);
        }
    }
}
