/*
 * Handles push notifications about news items. NewsPushNotificationMessage reads an optional
 * NewsId from the notification's custom data, and the configuration maps raw notifications to it
 * and registers OnMessageProcess under the News type. A received notification shows a popup whose
 * button opens the news list and then asks its view model to open that item. An opened
 * notification does the same without the popup. Both rely on OpenPage leaving NewsListPage as the
 * detail's current page.
 */
using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;
using SchoolApp.Base;
using SchoolApp.Base.MasterDetailNavigation;
using SchoolApp.Base.Popups;
using SchoolApp.Pages.News;
using SchoolApp.ViewModels.News;
using Xamarin.Forms;
// ReSharper disable UnusedMember.Local

namespace SchoolApp.Base.PushNotifications.Messages
{
    public class NewsPushNotificationMessage : PushNotificationMessage
    {
        public NewsPushNotificationMessage(OSNotification notification) : base(notification)
        {
            // NewsId stays 0 when the key is absent, and a non-numeric value makes int.Parse throw
            // FormatException. For example, "NewsId" set to "305" yields NewsId 305.
            if (notification.CustomData.ContainsKey("NewsId"))
                NewsId = int.Parse(notification.CustomData["NewsId"]);
        }

        public int NewsId { get; }
    }
    
    public class NewsPushNotificationConfiguration : BasePushNotificationConfiguration<NewsPushNotificationMessage>
    {
        public NewsPushNotificationConfiguration() : base(Shared.PushNotificationMessageType.News)
        {
        }

        /// <summary>
        /// Runs from the popup's single button with the popup view model as argument. The
        /// CommandParameter message supplies the NewsId.
        /// </summary>
        private static async void OpenCommand(object bindingContext)
        {
            if (bindingContext is PushNotificationPopupViewModel<NewsPushNotificationMessage> ctx)
            {
                // IsWorking is set on the first tap and not cleared here, so later taps cannot
                // start a second navigation.
                if (ctx.IsWorking)
                    return;

                ctx.IsWorking = true;
                (Application.Current.MainPage as CustomMasterDetailNavigationContainer)
                    ?.OpenPage(typeof(NewsListPage));

                // The detail's current page must already be the news list after OpenPage.
                // Otherwise the chain yields null and no news item is opened.
                await ((((Application.Current.MainPage as CustomMasterDetailNavigationContainer)?.Detail as NavigationPage)
                        ?.CurrentPage?.BindingContext as NewsListViewModel)
                    ?.OpenNews(ctx.CommandParameter.NewsId) ?? Task.CompletedTask);

                // Popups close after OpenNews completes, or immediately when no NewsListViewModel
                // was found.
                await Application.Current.MainPage.Navigation.PopAllPopupAsync(true);
            }
        }

        private static async Task OnMessageProcess(NewsPushNotificationMessage message,
            PushNotificationAction action)
        {
            switch (action)
            {
                case PushNotificationAction.Received:
                    var popup = new PushNotificationPopupPage();
                    // The message is kept as CommandParameter so that OpenCommand can later read
                    // its NewsId.
                    var popupContext = new PushNotificationPopupViewModel<NewsPushNotificationMessage>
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

                    // Existing popups are closed first, so each new news notification replaces the
                    // popup currently shown.
                    await InvokeUISafe(async () =>
                    {
                        await Application.Current.MainPage.Navigation.PopAllPopupAsync(true);

                        // ReSharper disable once PossibleNullReferenceException
                        await Application.Current.MainPage.Navigation.PushPopupAsync(popup, false);
                    });
                    break;

                // Opened skips the popup and awaits OpenNews directly with the notification's
                // NewsId.
                case PushNotificationAction.Opened:
                    (Application.Current.MainPage as CustomMasterDetailNavigationContainer)
                        ?.OpenPage(typeof(NewsListPage));
                    await ((((Application.Current.MainPage as CustomMasterDetailNavigationContainer)?.Detail as NavigationPage)
                        ?.CurrentPage?.BindingContext as NewsListViewModel)
                        ?.OpenNews(message.NewsId));
                    break;
            }
        }

        public override DelegatePushNotificationHandler<NewsPushNotificationMessage> Handler() =>
            new DelegatePushNotificationHandler<NewsPushNotificationMessage>(Type,
                OnMessageProcess);

        public override NewsPushNotificationMessage Map(OSNotification rawNotification) =>
            new NewsPushNotificationMessage(rawNotification);
    }
}
