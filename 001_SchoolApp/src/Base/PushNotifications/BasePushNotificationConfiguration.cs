/*
 * Generic base for push notification configurations. Each subclass supplies a Map that turns a raw
 * OSNotification into its message type, and a Handler that reacts to that message. The base
 * exposes both through the untyped MapBase and HandlerBase, so a registry can hold mixed types. It
 * also gives subclasses shared steps: OpenCommand switches school, user or location to match the
 * message, InvokeUISafe queues work on the main thread, and VerifyMainPageRefresh refreshes the
 * main page once when the sync manager asks for it.
 */
namespace SchoolApp.Base.PushNotifications;

using Base.Popups;
using Base.PushNotifications.Messages;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Page;
using SchoolApp.Base.RestService;
using SchoolApp.Base.Session;
using SchoolApp.Pages.AppMain;
using SchoolApp.Shared;
using SchoolApp.Synchronization;
using CommunityToolkit.Maui.Markup;
using Sentry;

public abstract class BasePushNotificationConfiguration<T>: BasePushNotificationConfiguration, IPushNotificationConfiguration<T>
    where T : PushNotificationMessage
{
    public BasePushNotificationConfiguration(PushNotificationMessageType type)
    {
        Type = type;
    }

    public override PushNotificationMessageType Type { get; set; }

    protected virtual async Task OpenCommand(object bindingContext)
    {
        var viewModel = bindingContext as PushNotificationPopupViewModel<T>;
        // The pattern matches only when the message carries a school ID that differs from the
        // current one. The new school is stored, set on the helper and given to the REST client,
        // and only then does the session initialize it.
        if (viewModel?.CommandParameter?.SchoolID is int messageSchoolId
            && messageSchoolId != SchoolHelper.SchoolId)
        {
            var school = new SchoolData { ShoolID = (int)viewModel.CommandParameter.SchoolID, Name = "" };
            
            CacheManager.Instance.PutSecureValue(Session.SCHOOL_KEY, school);

            SchoolHelper.SchoolId = school.ShoolID;
            ServiceHelper.GetService<IRestServiceClient>().SetSchoolID(SchoolHelper.SchoolId.Value);
            await ServiceHelper.GetService<ISession>().InitializeSchool(true);
        }

        // A user ID takes precedence over a location. If a user ID is present, that user signs in,
        // and the location is passed only if it is positive. Otherwise a positive location alone
        // switches location; for example, no user and LocationID 3 calls SwichToLocation(3).
        if (!string.IsNullOrEmpty(viewModel?.CommandParameter?.UserID))
        {
            int? locationId = null;
            if (viewModel?.CommandParameter?.LocationID is int locId && locId > 0)
            {
                locationId = viewModel.CommandParameter.LocationID;
            }

            await AccountManager.Instance.ConnectUserSignIn(viewModel.CommandParameter.UserID, locationId);
        }
        else if (viewModel?.CommandParameter?.LocationID is int locationId
                 && locationId > 0)
        {
            await AccountManager.Instance.SwichToLocation(locationId);
        }
    }

    protected async Task InvokeUISafe(Action process)
    {
        // The returned task finishes once the action is queued on the main thread, not when the
        // action has run.
        await Task.Run(() =>
        {
            MainThread.BeginInvokeOnMainThread(process);
        });
    }

    /// <summary>
    /// Returns Map's result as the base message type. The where-constraint makes every T one,
    /// so no cast is needed.
    /// </summary>
    public override PushNotificationMessage MapBase(OSNotification rawNotification)
    {
        return this.Map(rawNotification);
    }

    public override IPushNotificationHandler HandlerBase()
    {
        return this.Handler();
    }

    protected static async Task VerifyMainPageRefresh()
    {
        if (SyncManager.Instance.AfterInitialiazaitionActionRequireMainPageRefresh)
        {
            try
            {
                if (PageNavigation.RootPage is MainPage mainPage)
                {
                    await mainPage.RefreshCurrentTab();
                }
            }
            catch (Exception e)
            {
                SentrySdk.CaptureException(e);
            }
            finally
            {
                // Cleared in finally, so the refresh is attempted once per request even when it
                // throws, and any error goes to Sentry.
                SyncManager.Instance.AfterInitialiazaitionActionRequireMainPageRefresh = false;
            }
        }
    }

    public abstract DelegatePushNotificationHandler<T> Handler();

    public abstract T Map(OSNotification rawNotification);
}
