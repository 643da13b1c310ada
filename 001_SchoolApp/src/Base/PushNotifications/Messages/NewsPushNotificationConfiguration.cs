/*
 * Handles school-news push notifications. NewsPushNotificationMessage takes a NewsId from the
 * notification's custom data, and NewsPushNotificationConfiguration maps raw notifications to it.
 * The configuration's handler, built from the inherited Type, routes both actions through
 * OnMessageProcess. A Received notification opens a popup whose Open button calls OpenCommand. An
 * Opened notification opens the news item directly, or queues that step with SyncManager when the
 * main page or account state is not ready. Every path reaches OpenNews, which uses a new
 * NewsListViewModel.
 */
using Acr.UserDialogs;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using Mopups.Pages;
using Mopups.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using SchoolApp.Base.Controls;
using SchoolApp.Base.Page;
using SchoolApp.Base.Popups;
using SchoolApp.Pages.AppMain;
using SchoolApp.Resx;
using SchoolApp.Synchronization;
using SchoolApp.ViewModels;
using SchoolApp.ViewModels.News;

namespace SchoolApp.Base.PushNotifications.Messages;

public class NewsPushNotificationMessage : PushNotificationMessage
{
    public NewsPushNotificationMessage(OSNotification notification) : base(notification)
    {
        // NewsId is set only when the "NewsId" key is present and otherwise stays 0. int.Parse
        // throws if the value is not a valid integer.
        if (notification.CustomData.ContainsKey("NewsId"))
        {
            NewsId = int.Parse(notification.CustomData["NewsId"]);
        }
    }

    public int NewsId { get; }

}

public class NewsPushNotificationConfiguration : BasePushNotificationConfiguration<NewsPushNotificationMessage>
{
    /// <summary>
    /// Passes the SchoolNews type to the base; Handler hands the inherited Type to the delegate
    /// handler.
    /// </summary>
    public NewsPushNotificationConfiguration() : base(Shared.PushNotificationMessageType.SchoolNews)
    {
    }

    protected override async Task OpenCommand(object bindingContext)
    {
        await base.OpenCommand(bindingContext);
        // Only the first tap on Open sets IsWorking and gets past this check. The flag is not
        // cleared here, so later taps on the same popup do nothing.
        if (bindingContext is PushNotificationPopupViewModel<NewsPushNotificationMessage> viewModel && !viewModel.IsWorking )
        {
            viewModel.IsWorking = true;
            // Runs on the main thread and closes the popups only after OpenNews has finished.
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                await OpenNews(viewModel.CommandParameter.NewsId);
                if (MopupService.Instance.PopupStack.Any())
                {
                    await MopupService.Instance.PopAllAsync(true);
                }

            });
        }
    }

    /// <summary>
    /// Only Received and Opened are handled; any other action leaves the switch without doing
    /// anything.
    /// </summary>
    async Task OnMessageProcess(NewsPushNotificationMessage message, PushNotificationAction action)
    {
        switch (action)
        {
            case PushNotificationAction.Received:
                {
                    // Each notification gets a new popup and view model. The message goes into
                    // CommandParameter so OpenCommand can read NewsId from it.
                    var popup = new PushNotificationPopupPage();
                    var viewModel = new PushNotificationPopupViewModel<NewsPushNotificationMessage>();
                    viewModel.Title = message.Title;
                    viewModel.Body = message.Body;
                    viewModel.Icon = "icon";
                    viewModel.CommandParameter = message;
                    var actionButtons = new UICommand(ResourceStrings.Open, async () => { await OpenCommand(viewModel); });
                    viewModel.ActionButtons = [actionButtons];
                    popup.BindingContext = viewModel;
                    await InvokeUISafe(async () =>
                    {
                        // Closing earlier popups first means a newer news notification replaces
                        // the one already shown.
                        if (MopupService.Instance.PopupStack.Any())
                        {
                            await MopupService.Instance.PopAllAsync(true);
                        }
                        await PopupPageNavigation.NavigateAsync(popup);
                    });
                }
                break;
            case PushNotificationAction.Opened:
                {
                    // Opens the news item at once only if MainPage is the root, the user is
                    // authenticated, and neither ChangedLocationId nor a non-empty ChangedUserId
                    // is set.
                    if (PageNavigation.RootPage is MainPage && AccountManager.Instance.IsAuthenticated)
                    {
                        if (!AccountManager.Instance.ChangedLocationId.HasValue && string.IsNullOrEmpty(AccountManager.Instance.ChangedUserId))
                            await OpenNews(message.NewsId);
                        else
                            SyncManager.Instance.SetAfterInitialiazaitionAction(async () =>
                            {
                                // With a pending location or user change, waits for the
                                // after-initialization action. VerifyMainPageRefresh runs before
                                // OpenNews on the main thread.
                                await MainThread.InvokeOnMainThreadAsync(async () =>
                                {
                                    await BasePushNotificationConfiguration<NewsPushNotificationMessage>.VerifyMainPageRefresh();
                                    await OpenNews(message.NewsId);
                                });
                            });
                    }
                    else
                    {
                        // The same deferred sequence is used when the root page is not MainPage or
                        // the user is not authenticated.
                        SyncManager.Instance.SetAfterInitialiazaitionAction(async () =>
                        {
                            await MainThread.InvokeOnMainThreadAsync(async () =>
                            {
                                await BasePushNotificationConfiguration<NewsPushNotificationMessage>.VerifyMainPageRefresh();
                                await OpenNews(message.NewsId);
                            });
                        });
                    }
                }
                break;
        }
    }

    async Task OpenNews(int newsId)
    {
        // The view model exists only for this call; Init runs before OpenNews is awaited.
        var vm = new NewsListViewModel();

        vm.Init();
        await vm.OpenNews(newsId);

    }


    public override DelegatePushNotificationHandler<NewsPushNotificationMessage> Handler()
    {
        return new DelegatePushNotificationHandler<NewsPushNotificationMessage>(Type, OnMessageProcess);
    }
    public override NewsPushNotificationMessage Map(OSNotification rawNotification)
    {
        return new NewsPushNotificationMessage(rawNotification);
    }
}
