/*
 * Backs a widget that lists notifications a parent can send and shows the latest notification
 * received. The constructor subscribes to the "ParentNotificationCall" message, which triggers
 * RefreshAsync on the main thread. It also registers with AccountManager so Unsubscribe can be
 * called later. RefreshAsync gets data from the parent service through a callback, rebuilds Items
 * and LastNotification on the main thread, then raises DataUpdated and OnLoadFinished. The two
 * commands open popups: one lists the latest notifications, the other confirms and sends a chosen
 * item.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Sentry;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Popups;
using SchoolApp.Base.RestService;
using SchoolApp.Base.Session;
using SchoolApp.Base.ViewModels;
using SchoolApp.Resx;
using SchoolApp.RestService;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;

namespace SchoolApp.Pages.AppWidgets
{
	public class ParentNotificationWidgetViewModel : PropertyChangedBase, IRefreshableViewModel, IMessagingCenterSubscribtion
	{
		/// <summary>
		/// Receives true when at least one item or a last notification exists, and false when the
		/// callback gets a null model or the refresh throws.
		/// </summary>
		public Action<bool> OnLoadFinished;
		public Action DataUpdated;
		private ObservableCollection<SendNotificationItemModel> _Items;
		private NotificationItemModel _LastNotification;

		public ParentNotificationWidgetViewModel()
		{
			MessagingCenter.Instance.Subscribe<ParentNotificationCallMessage>(this, "ParentNotificationCall", message =>
			{
				MainThread.BeginInvokeOnMainThread(async () => await RefreshAsync());
			});

			AccountManager.Instance.RegisterMessagingCenterSubscribtion(this);
		}

		/// <summary>
		/// Expression-bodied, so every read of the property builds a new Command. Nothing opens
		/// when the response or its content is null. Times are shown as 24-hour hours and minutes,
		/// for example 14:05.
		/// </summary>
		public ICommand OpenLastNotificationsCommand => new Command(async () =>
		{
			var response = await ServiceHelper.GetService<IMessageService>().GetLatestNotifications();

			if (response?.Content != null)
			{
				await PopupPageNavigation.NavigateAsync(new NotificationListPopupPage(new NotificationListViewModel(
					response.Content.Select(x => new NotificationInfo
					{
						Parent = x.ParentFullName,
						Pupil = x.PupilFullName,
						Text = x.Text,
						Time = x.Time.ToString("HH:mm"),
						ID = x.ID,
						IsApproved = x.IsApproved
					}).ToList())));
			}
		});

		/// <summary>
		/// The notification is sent only from the confirmation callback of the question popup,
		/// which shows the item's text. The "sent" toast appears only when the service returns true
		/// content.
		/// </summary>
		public ICommand SendNotificationCommand => new Command<SendNotificationItemModel>(async model =>
		{
			await PopupPageNavigation.NavigateAsync(new QuestionPopupPage(new QuestionViewModel(async () =>
				{
					var notificationModel = new SendNotificationModel
					{
						Text = model.Text,
						NotifierID = model.NotifierID,
						NotificationID = model.NotificationID,
						Type = model.Type
					};

					var response = await ServiceHelper.GetService<IMessageService>().SendNotification(notificationModel);

					if (response?.Content == true)
					{
						UserDialogs.Instance.Toast(ResourceStrings.Sent, TimeSpan.FromSeconds(Session.USERDIALOGS_TOAST_DURATION));
					}
				}, model.Text, ResourceStrings.Send, null)));
		});

		public ObservableCollection<SendNotificationItemModel> Items
		{
			get => _Items;
			set => SetField(ref _Items, value);
		}

		public NotificationItemModel LastNotification
		{
			get => _LastNotification;
			set => SetField(ref _LastNotification, value);
		}

		public async Task RefreshAsync()
		{
			try
			{
				var parentService = ServiceHelper.GetService<IParentService>();

				if (parentService == null)
					throw new InvalidOperationException("Parent service is not available.");

				await parentService.GetParentNotifications(model =>
				{
					if (model != null)
					{
						MainThread.BeginInvokeOnMainThread(() =>
						{
							// When Notifications is null, Items keeps whatever it held before.
							if (model.Notifications != null)
							{
								var sendNotifications = model.Notifications.Select(x =>
									new SendNotificationItemModel(x.NotificationID, x.NotifierID, x.Text, x.Type)).ToList();

								// The first load creates the collection. Later loads clear and
								// refill the existing instance rather than replacing it.
								if (Items == null)
									Items = new ObservableCollection<SendNotificationItemModel>(sendNotifications);

								else
								{
									Items.Clear();
									foreach (var item in sendNotifications)
										Items.Add(item);
								}
							}

							if (model.LastNotification != null)
								LastNotification = new NotificationItemModel(model.LastNotification.ParentFullName,
									model.LastNotification.Notification, model.LastNotification.Time);
							
							else
							{
								// With no last notification, only non-parent users get a
								// placeholder carrying the "no notifications" text. For parents,
								// LastNotification keeps its previous value.
								var currentUser = AccountManager.Instance?.CurrentUser;
								if (currentUser != null && currentUser.UserType != UserGroupType.Parent)
									LastNotification = new NotificationItemModel(ResourceStrings.NoNotifications, null, null);
							}
							
							DataUpdated?.Invoke();
							// Example: with Items empty and LastNotification null, this passes
							// false.
							OnLoadFinished?.Invoke(Items?.Any() == true || LastNotification != null);
						});
					}
					else
					{
						MainThread.BeginInvokeOnMainThread(() => OnLoadFinished?.Invoke(false));
					}
				});
			}

			catch (Exception ex)
			{
				// Failures are reported to Sentry and otherwise swallowed, so a failed reload
				// never reaches the caller; OnLoadFinished is raised with false.
				SentrySdk.CaptureException(ex);
				MainThread.BeginInvokeOnMainThread(() => OnLoadFinished?.Invoke(false));
			}
		}

#region Messaging Center

		/// <summary>
		/// Removes the subscription made in the constructor. The message type and key must match
		/// the ones used there.
		/// </summary>
		public void Unsubscribe()
		{
			MessagingCenter.Instance.Unsubscribe<ParentNotificationCallMessage>(this, "ParentNotificationCall");
		}

#endregion
	}

	/// <summary>
	/// One sendable notification. Only Text raises change notifications; the IDs and Type are plain
	/// properties.
	/// </summary>
	public class SendNotificationItemModel : PropertyChangedBase
	{
		private string _Text;

		public int NotificationID { get; set; }

		public int NotifierID { get; set; }

		public NotificationDataType Type { get; set; }

		public SendNotificationItemModel(int notificationID, int notifierID, string text, NotificationDataType type)
		{
			NotificationID = notificationID;
			Text = text;
			Type = type;
			NotifierID = notifierID;
		}

		public string Text
		{
			get => _Text;
			set => SetField(ref _Text, value);
		}
	}

	/// <summary>
	/// Display values for one received notification. All three properties raise change
	/// notifications. Text and Time are null for the placeholder built in RefreshAsync.
	/// </summary>
	public class NotificationItemModel : PropertyChangedBase
	{
		private string _ParentFullName;
		private string _Time;
		private string _Text;


		public NotificationItemModel(string parentFullName, string text, string time)
		{
			ParentFullName = parentFullName;
			Text = text;
			Time = time;
		}

		public string ParentFullName
		{
			get => _ParentFullName;
			set => SetField(ref _ParentFullName, value);
		}

		public string Time
		{
			get => _Time;
			set => SetField(ref _Time, value);
		}

		public string Text
		{
			get => _Text;
			set => SetField(ref _Text, value);
		}
	}
}
