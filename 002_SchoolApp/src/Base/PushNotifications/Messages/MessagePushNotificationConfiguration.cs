/*
 * Handles push notifications about messages between message groups. MessagePushNotificationMessage
 * reads the sender and recipient group ids from the notification's custom data, and the
 * configuration maps raw notifications to it and registers OnMessageProcess under the Messages
 * type. A received notification shows a popup whose button opens the message list and then the
 * conversation for those ids. An opened notification does the same without the popup. Both paths
 * depend on OpenPage making the message list the current detail page before its view model is
 * looked up.
 */
using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;
using SchoolApp.Base;
using SchoolApp.Base.MasterDetailNavigation;
using SchoolApp.Base.Popups;
using SchoolApp.Pages.Messages;
using SchoolApp.ViewModels.Messages;
using Xamarin.Forms;
// ReSharper disable UnusedMember.Local

namespace SchoolApp.Base.PushNotifications.Messages
{
    public class MessagePushNotificationMessage : PushNotificationMessage
    {
        public MessagePushNotificationMessage(OSNotification notification) : base(notification)
        {
            // Each id is optional: a missing key leaves the property at 0, and a present value
            // that is not an integer makes int.Parse throw FormatException, so no message is
            // built. For example, CustomData containing only MessageGroupFromId "12" gives
            // MessageGroupFromId 12 and MessageGroupToId 0.
            if (notification.CustomData.ContainsKey("MessageGroupFromId"))
                MessageGroupFromId = int.Parse(notification.CustomData["MessageGroupFromId"]);
            if (notification.CustomData.ContainsKey("MessageGroupToId"))
                MessageGroupToId = int.Parse(notification.CustomData["MessageGroupToId"]);
        }

        public int MessageGroupFromId { get; }
        public int MessageGroupToId { get; }
    }
    
    public class MessagePushNotificationConfiguration : BasePushNotificationConfiguration<MessagePushNotificationMessage>
    {
        public MessagePushNotificationConfiguration() : base(Shared.PushNotificationMessageType.Messages)
        {
        }

        /// <summary>
        /// Runs when the popup's button is tapped and receives the popup view model. Its
        /// CommandParameter is the notification message that supplies the two group ids.
        /// </summary>
        private static async void OpenCommand(object bindingContext)
        {
            if (bindingContext is PushNotificationPopupViewModel<MessagePushNotificationMessage> ctx)
            {
                // The first tap sets IsWorking, and it is not cleared here, so repeated taps
                // cannot open the conversation twice.
                if (ctx.IsWorking)
                    return;

                ctx.IsWorking = true;
                (Application.Current.MainPage as CustomMasterDetailNavigationContainer)
                    ?.OpenPage(typeof(MessageMainListPage));

                // This relies on OpenPage having already made the message list the detail's
                // current page. If the view model is not a MessageMainListViewModel, the
                // null-conditional chain gives null, no conversation is opened, and the
                // popups are still closed.
                await ((((Application.Current.MainPage as CustomMasterDetailNavigationContainer)?.Detail as NavigationPage)
                    ?.CurrentPage?.BindingContext as MessageMainListViewModel)
                    ?.OpenMessage(ctx.CommandParameter.MessageGroupFromId, ctx.CommandParameter.MessageGroupToId) ?? Task.CompletedTask);

                // Popups close only after OpenMessage has finished, or right away when the list
                // view model was not found.
                await Application.Current.MainPage.Navigation.PopAllPopupAsync(true);
            }
        }

        private static async Task OnMessageProcess(MessagePushNotificationMessage message,
            PushNotificationAction action)
        {
            switch (action)
            {
                case PushNotificationAction.Received:
                    var popup = new PushNotificationPopupPage();
                    // The message itself is stored as CommandParameter so that OpenCommand can
                    // read its group ids after the tap.
                    var popupContext = new PushNotificationPopupViewModel<MessagePushNotificationMessage>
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

                    // Closing every popup before pushing the new one means a newer message
                    // notification replaces whatever popup is showing.
                    await InvokeUISafe(async () =>
                    {
                        await Application.Current.MainPage.Navigation.PopAllPopupAsync(true);

                        // ReSharper disable once PossibleNullReferenceException
                        await Application.Current.MainPage.Navigation.PushPopupAsync(popup, false);
                    });
                    break;

                // Opened skips the popup: the list page is opened and OpenMessage is awaited
                // directly with the ids carried by the notification.
                case PushNotificationAction.Opened:
                    (Application.Current.MainPage as CustomMasterDetailNavigationContainer)
                        ?.OpenPage(typeof(MessageMainListPage));
                    await ((((Application.Current.MainPage as CustomMasterDetailNavigationContainer)?.Detail as NavigationPage)
                        ?.CurrentPage?.BindingContext as MessageMainListViewModel)
                        ?.OpenMessage(message.MessageGroupFromId, message.MessageGroupToId));
                    break;
            }
        }

        public override DelegatePushNotificationHandler<MessagePushNotificationMessage> Handler() =>
            new DelegatePushNotificationHandler<MessagePushNotificationMessage>(Type,
                OnMessageProcess);

        /// <summary>
        /// Builds the typed message, with the group ids parsed as its constructor describes.
        /// </summary>
        public override MessagePushNotificationMessage Map(OSNotification rawNotification) =>
            new MessagePushNotificationMessage(rawNotification);
    }
}
