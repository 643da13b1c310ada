/*
 * Handles the default notification type, whose message may name a card list to open. A received
 * notification becomes a popup on the UI thread, with an open button only when a card list type is
 * present. An opened notification, or a tap on that button, goes through OpenPage, which maps the
 * card list type to a page in the master-detail container and then closes all popups.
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
    public class DefaultPushNotificationConfiguration : BasePushNotificationConfiguration<DefaultPushNotificationMessage>
    {
        public DefaultPushNotificationConfiguration() : base(PushNotificationMessageType.Default) { }

        private static async void OpenCommand(object bindingContext)
        {
            if (bindingContext is PushNotificationPopupViewModel<DefaultPushNotificationMessage> viewModel)
            {
                // IsWorking stays true afterwards, so further taps on this popup do nothing, even
                // if OpenPage matched no page.
                if (!viewModel.IsWorking)
                {
                    viewModel.IsWorking = true;
                    // CommandParameter holds the message set when the button was created, and the
                    // button only exists when CardListType has a value.
                    await OpenPage(viewModel.CommandParameter.CardListType);
                }
            }
        }

        /// <summary>
        /// Actions other than Received and Opened match no case and do nothing.
        /// </summary>
        private static async Task OnDefaultMessageProcess(DefaultPushNotificationMessage message, PushNotificationAction action)
        {
            switch (action)
            {
                case PushNotificationAction.Received:
                    {
                        PushNotificationPopupPage popup = new PushNotificationPopupPage();
                        PushNotificationPopupViewModel<DefaultPushNotificationMessage> viewModel = new PushNotificationPopupViewModel<DefaultPushNotificationMessage>();
                        viewModel.Title = message.Title;
                        viewModel.Body = message.Body;
                        viewModel.Icon = "Icon";
                        // Without a card list type there is nowhere to go, so the popup only shows
                        // title and body, no action button is added and CommandParameter stays
                        // unset.
                        if (message.CardListType.HasValue)
                        {
                            viewModel.CommandParameter = message;
                            var openAction = new UICommand("Відкрити", OpenCommand);
                            viewModel.ActionButtons = new List<UICommand>() { openAction };
                        }
                        popup.BindingContext = viewModel;
                        // Closing every open popup first leaves only this one on screen; false
                        // pushes it without animation.
                        await InvokeUISafe(async () =>
                        {
                            await Xamarin.Forms.Application.Current.MainPage.Navigation.PopAllPopupAsync();
                            await Xamarin.Forms.Application.Current.MainPage.Navigation.PushPopupAsync(popup, false);
                        });
                        break;
                    }

                case PushNotificationAction.Opened:
                    {
                        // Opened skips the popup; a null CardListType opens nothing.
                        await OpenPage(message.CardListType);
                        break;
                    }
            }
        }

        /// <summary>
        /// Does nothing for null, and nothing for a value that matches no case, such as a
        /// CardListType cast from an unlisted number in the custom data. Each case opens its page
        /// first and then closes all popups. If the main page is not a
        /// CustomMasterDetailNavigationContainer, the page is skipped but popups are still closed.
        /// </summary>
        private static async Task OpenPage(CardListType? type)
        {
            if (type.HasValue)
            {
                switch (type)
                {
                    case CardListType.Pupils:
                        (Xamarin.Forms.Application.Current.MainPage as CustomMasterDetailNavigationContainer)?.OpenPage(typeof(PupilClassPage));
                        await Xamarin.Forms.Application.Current.MainPage.Navigation.PopAllPopupAsync();
                        break;
                    case CardListType.Menu:
                        (Xamarin.Forms.Application.Current.MainPage as CustomMasterDetailNavigationContainer)?.OpenPage(typeof(MenuPupilOverviewPage));
                        await Xamarin.Forms.Application.Current.MainPage.Navigation.PopAllPopupAsync();
                        break;
                    case CardListType.Messages:
                        (Xamarin.Forms.Application.Current.MainPage as CustomMasterDetailNavigationContainer)?.OpenPage(typeof(MessageListPage));
                        await Xamarin.Forms.Application.Current.MainPage.Navigation.PopAllPopupAsync();
                        break;
                    case CardListType.News:
                        (Xamarin.Forms.Application.Current.MainPage as CustomMasterDetailNavigationContainer)?.OpenPage(typeof(NewsListPage));
                        await Xamarin.Forms.Application.Current.MainPage.Navigation.PopAllPopupAsync();
                        break;
                    // Teachers opens the same PupilClassPage as Pupils.
                    case CardListType.Teachers:
                        (Xamarin.Forms.Application.Current.MainPage as CustomMasterDetailNavigationContainer)?.OpenPage(typeof(PupilClassPage));
                        await Xamarin.Forms.Application.Current.MainPage.Navigation.PopAllPopupAsync();
                        break;
                    case CardListType.TimeTable:
                        {
                            (Xamarin.Forms.Application.Current.MainPage as CustomMasterDetailNavigationContainer)?.OpenPage(typeof(TimeTablePage));
                            await Xamarin.Forms.Application.Current.MainPage.Navigation.PopAllPopupAsync();
                            break;
                        }
                    case CardListType.Workshops:
                        {
                            (Xamarin.Forms.Application.Current.MainPage as CustomMasterDetailNavigationContainer)?.OpenPage(typeof(Pages.Workshops.WorkshopTimeTablePage));
                            await Xamarin.Forms.Application.Current.MainPage.Navigation.PopAllPopupAsync();
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Each call builds a new handler bound to this configuration's Type, with
        /// OnDefaultMessageProcess as its body.
        /// </summary>
        public override DelegatePushNotificationHandler<DefaultPushNotificationMessage> Handler()
        {
            return new DelegatePushNotificationHandler<DefaultPushNotificationMessage>(Type, OnDefaultMessageProcess);
        }

        public override DefaultPushNotificationMessage Map(OSNotification rawNotification)
        {
            return new DefaultPushNotificationMessage(rawNotification);
        }
    }
}
