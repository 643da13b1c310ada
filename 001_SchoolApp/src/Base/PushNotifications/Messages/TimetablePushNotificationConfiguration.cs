/*
 * Handles timetable push notifications: OnMessageProcess, wired up through Handler, reacts to each
 * mapped message. When a message is received, it shows a popup whose Open button runs OpenCommand.
 * When a notification is opened, it shows the timetable right away only if the main page is root,
 * the user is authenticated and no location or user change is pending. Otherwise it queues the
 * work to run after synchronization initializes. Each path ends in OpenTimetable, which builds a
 * fresh timetable view model.
 */
namespace SchoolApp.Base.PushNotifications.Messages;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using SchoolApp.Base.Popups;
using SchoolApp.Pages.AppMain;
using SchoolApp.Pages.AppTimetable;
using SchoolApp.Resx;
using SchoolApp.Shared;
using SchoolApp.Synchronization;

using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Mopups.Services;
using SchoolApp.Base.Page;

public class TimetablePushNotificationConfiguration : BasePushNotificationConfiguration<TimetablePushNotificationMessage>
{
	public TimetablePushNotificationConfiguration() : base(PushNotificationMessageType.Timetable)
	{
	}

	protected override async Task OpenCommand(object bindingContext)
	{
		await base.OpenCommand(bindingContext);
		if (bindingContext is PushNotificationPopupViewModel<TimetablePushNotificationMessage> viewModel)
		{
			// IsWorking is set before the work starts, so any further taps on Open return here
			// without opening the timetable again.
			if (viewModel.IsWorking)
			{
				return;
			}
			viewModel.IsWorking = true;

			await MainThread.InvokeOnMainThreadAsync(async () =>
			{
				await OpenTimetable(viewModel.CommandParameter.TimetableId, viewModel.CommandParameter.TimetableType);

				// Popups are closed only after the timetable has opened, so the popup stays
				// visible while navigation runs.
				if (MopupService.Instance.PopupStack.Any())
				{
					await MopupService.Instance.PopAllAsync();
				}
			});
		}
	}

	private async Task OnMessageProcess(TimetablePushNotificationMessage message, PushNotificationAction action)
	{
		switch (action)
		{
			case PushNotificationAction.Received:
				{
					PushNotificationPopupPage popup = new PushNotificationPopupPage();
					PushNotificationPopupViewModel<TimetablePushNotificationMessage> viewModel =
						new PushNotificationPopupViewModel<TimetablePushNotificationMessage>();

					viewModel.Title = message.Title;
					viewModel.Body = message.Body;
					viewModel.Icon = "icon";
					viewModel.CommandParameter = message;

					UICommand button = new UICommand(ResourceStrings.Open, async () => await OpenCommand(viewModel));
					viewModel.ActionButtons = new List<UICommand> { button };

					popup.BindingContext = viewModel;

					await InvokeUISafe(async () =>
					{
						// Any popups already showing are cleared first, so a new notification
						// replaces older ones instead of stacking on them.
						if (MopupService.Instance.PopupStack.Any())
						{
							await MopupService.Instance.PopAllAsync();
						}

						await PopupPageNavigation.NavigateAsync(popup);
					});
					break;
				}
			case PushNotificationAction.Opened:
				{
					if (PageNavigation.RootPage is MainPage && AccountManager.Instance.IsAuthenticated)
					{
						// The direct path needs both a null ChangedLocationId and an empty
						// ChangedUserId; if either is set, control falls through to the deferred
						// action below.
						if (!AccountManager.Instance.ChangedLocationId.HasValue && string.IsNullOrEmpty(AccountManager.Instance.ChangedUserId))
						{
							await OpenTimetable(message.TimetableId, message.TimetableType);
							break;
						}
					}
					// The deferred action runs on the main thread, opens the timetable, then calls
					// VerifyMainPageRefresh.
					SyncManager.Instance.SetAfterInitialiazaitionAction(async () =>
					{
						await MainThread.InvokeOnMainThreadAsync(async () =>
						{
							await OpenTimetable(message.TimetableId, message.TimetableType);
							await VerifyMainPageRefresh();
						});
					});
					break;
				}
		}
	}

	private async Task OpenTimetable(int timetableId, int timetableType)
	{
		TimeTableViewViewModel timeTableViewViewModel = new TimeTableViewViewModel();
		// Init and ViewIsAppearing are called before OpenTimetable, so the model goes through its
		// setup calls in that order first.
		timeTableViewViewModel.Init(null);
		timeTableViewViewModel.ViewIsAppearing(this, EventArgs.Empty);
		await timeTableViewViewModel.OpenTimetable(timetableId, timetableType);
	}

	public override DelegatePushNotificationHandler<TimetablePushNotificationMessage> Handler()
	{
		return new DelegatePushNotificationHandler<TimetablePushNotificationMessage>(Type, OnMessageProcess);
	}

	public override TimetablePushNotificationMessage Map(OSNotification rawNotification)
	{
		return new TimetablePushNotificationMessage(rawNotification);
	}
}
