/*
 * Keeps one shared SignalR connection to the server's notification endpoint and turns pushed
 * notifications for this school and device into either an in-app popup (app in foreground) or a
 * local system notification (app in background). Initialize builds the connection with the custom
 * reconnect policy and registers the message handler once, guarded by IsInitizlized; it does not
 * connect. The handler filters by device id and uses VerifyMessageReceived to drop messages whose
 * MessageId was already seen. Any exception in the handler is reported to App Center Crashes
 * instead of escaping.
 */
using Akavache;
using Com.OneSignal;
using Microsoft.AppCenter.Crashes;
using Microsoft.AspNetCore.SignalR.Client;
using Newtonsoft.Json;
using Plugin.LocalNotification;
using Plugin.LocalNotification.AndroidOption;
using SchoolApp.Base;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Managers;
using SchoolApp.Base.Popups;
using SchoolApp.Base.Pub;
using SchoolApp.Base.PushNotifications.Interfaces;
using SchoolApp.Base.PushNotifications.Messages;
using SchoolApp.Base.RestService;
using SchoolApp.Base.Session;
using SchoolApp.Shared.Models.Notification;
using SchoolApp.Shared.Request.Plugins.CantBelieveIt;
using Syncfusion.SfPicker.XForms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Serialization;
using TinyIoC;
using Xamarin.Essentials;
using Xamarin.Forms;
using SchoolApp;
using SchoolApp.Shared.Models.App.Page;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;

namespace SchoolApp.Synchronization
{
    /// <summary>
    /// Singleton. SignalR client to connect to our notification hub
    /// </summary>
    public sealed class NotificationHubManager
    {
        static NotificationHubManager() { }
        private NotificationHubManager()
        {
            // Holds every MessageId seen by this instance; nothing removes entries, so repeats are
            // detected for as long as the singleton lives.
            _ReceivedMessages = new List<string>();
        }
        public static NotificationHubManager Instance { get; } = new NotificationHubManager();

        // Singleton over, stuff is below
        private HubConnection _HubConnection;
        /// <summary>
        /// Next local notification id, post-incremented per background notification, so they get 1,
        /// 2, 3 and so on and each has a distinct id.
        /// </summary>
        private int _Index = 1;
        private List<string> _ReceivedMessages;
        private string _DeviceGuid;
        private string DeviceGuid
        {
            get
            {
                // Caches the OneSignal user id once it is non-null; while OneSignal has no id yet,
                // the session lookup is repeated on each access.
                if(_DeviceGuid == null)
                {
                    _DeviceGuid = TinyIoCContainer.Current.Resolve<ISession>().OneSignal?.UserID;
                }
                return _DeviceGuid;
            }
        }

        /// <summary>
        /// Checks if object is completely initizlized, does NOT connect. 
        /// </summary>
        private void Initialize()
        {
            if (!IsInitizlized)
            {
                // The hub lives at the /notification path under the REST server's base URL.
                var url = $"{SchoolApp.Base.RestService.RestServiceClient.GetRestServerURL()}/notification";

                // Automatic reconnect follows RetryPolicy (1 s, then 5 s, then 30 s waits); Build
                // only creates the connection object and nothing is started here.
                _HubConnection = new HubConnectionBuilder()
                .WithUrl(url)
                .WithAutomaticReconnect(new RetryPolicy()).Build();


                _HubConnection.Closed += _HubConnection_Closed;
                _HubConnection.Reconnected += _HubConnection_Reconnected;

                // Subscribes to a school-specific method name, e.g. SchoolId 7 listens on
                // "Notification7", so pushes meant for other schools never reach this handler.
                _HubConnection.On<Notification>("Notification" + SchoolHelper.SchoolId, async message =>
                {
                    try
                    {
                        if (message?.Message != null)
                        {
                            // Only devices listed in the message react; a null Devices list throws
                            // here and ends up in the catch below.
                            if (message?.Devices.Contains(DeviceGuid) == true)
                            {
                                // processMessage becomes true only for a repeated MessageId,
                                // because VerifyMessageReceived returns false for an id already
                                // recorded; new ids and messages without a MessageId leave it
                                // false and are displayed.
                                bool processMessage = false;
                                if (message.Message.AdditionalData?.ContainsKey("MessageId") == true)
                                {
                                    var id = message.Message.AdditionalData["MessageId"];
                                    processMessage = !VerifyMessageReceived(id);

                                }


                                if (!processMessage)
                                {

                                    // Only the first Title and Body entries are used; an empty
                                    // collection gives an empty string instead of throwing on
                                    // First.
                                    var title = message.Message.Title.Any() ? message.Message.Title.First().Value : "";
                                    var body = message.Message.Body.Any() ? message.Message.Body.First().Value : "";


                                    // Foreground shows an in-app popup; otherwise the OS
                                    // notification centre is used so the user still sees it.
                                    if (App.IsForeground)
                                    {
                                        var vm = new PushNotificationPopupViewModel<DefaultPushNotificationMessage>
                                        {
                                            Title = "- " + title,
                                            Body = body,
                                            Icon = "Icon"
                                        };

                                        var popup = new PushNotificationPopupPage
                                        {
                                            BindingContext = vm
                                        };
                                        // Popup navigation must run on the UI thread; any open
                                        // popups are closed first so the new notification replaces
                                        // them rather than stacking.
                                        Device.BeginInvokeOnMainThread(async () =>
                                        {
                                            if (PopupNavigation.Instance.PopupStack.Count > 0)
                                            {
                                                await Application.Current.MainPage.Navigation.PopAllPopupAsync(true);
                                            }


                                            await Application.Current.MainPage.Navigation.PushPopupAsync(popup, false);
                                        });
                                    }
                                    else // Background
                                    {
                                        // Posts a high-priority local notification on the
                                        // "Important" Android channel with the bullhorn icon and
                                        // beep.wav sound.
                                        await NotificationCenter.Current.Show(notification =>
                                        {
                                            return notification.WithAndroidOptions(android => android
                                            .WithChannelId("Important")
                                            .WithPriority(NotificationPriority.High)
                                            .WithIconSmallName(new AndroidIcon("bullhorn"))
                                            .Build()
                                            )
                                            .WithiOSOptions(ios => ios
                                            .ShouldPlayForegroundSound(true)
                                            .ShouldHideForegroundAlert(true)
                                            .Build())

                                            .WithTitle("- " + title)
                                            .WithDescription(body)
                                            .WithNotificationId(_Index++)
                                            .WithSound("beep.wav")

                                            .Create();
                                        });
                                    }


                                }
                            }

                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure, such as a malformed payload, is logged rather than
                        // propagated out of the SignalR callback.
                        Crashes.TrackError(ex);
                    }

                });


                // Set only after the handlers are registered, so a second Initialize call does not
                // add duplicate subscriptions.
                IsInitizlized = true;
            }
        }

        private Task _HubConnection_Reconnected(string arg)
        {
            return Task.CompletedTask;
        }

        private Task _HubConnection_Closed(Exception arg)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Do not use, as this is set when Initialize is called.
        /// </summary>
        public bool IsInitizlized { get; private set; } = false;
        /// <summary>
        /// Checks IsInitizlized first so _HubConnection is never read before it exists; Connecting,
        /// Connected and Reconnecting all count as running.
        /// </summary>
        public bool IsRunning => IsInitizlized && _HubConnection.State != HubConnectionState.Disconnected;
        public bool IsNotificationAllowed
        {
            get
            {
                var app = AccountManager.Instance.CurrentUser?.AppModel;
                if (SchoolHelper.HasNotifications)
                {
                    // True only when the school has notifications and at least one page is a
                    // widget page holding a Forum widget; a missing user, app model or page list
                    // yields false.
                    return app?.AppPages?.Any(x => x.PageConfiguration is WidgetPageConfiguration c && c.Widgets.Any(w => w.WidgetType == WidgetType.Forum)) == true;
                }

                return false;
            }
        }

        public async Task Start()
        {
        }

        public async Task Stop()
        {
        }

        /// <summary>
        /// Returns true and records the id the first time it is seen, false for repeats; e.g. ids
        /// A, B, A give true, true, false.
        /// </summary>
        public bool VerifyMessageReceived(string id)
        {
            if (_ReceivedMessages.Contains(id))
            {
                return false;
            }


            _ReceivedMessages.Add(id);
            return true;

        }

    }
}
