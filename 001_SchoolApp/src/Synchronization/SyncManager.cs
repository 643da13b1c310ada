/*
 * Tracks device connectivity and runs queued SyncJobs one at a time on a thread-pool thread while
 * the app is online and authenticated. The single instance reads the current network access on
 * creation, sets NetworkStatus and the app-facing AppNetworkStatus, and subscribes to connectivity
 * changes, where any online notice calls Start to resume the queue. AddSync replaces or skips
 * duplicate jobs under a lock on the job list and calls StartQueue. StartQueue launches
 * ProcessQueuedItems only when online and no run is already queued or active.
 * ChangeAppNetworkStatus applies a fixed set of status transitions and broadcasts each change
 * through MessagingCenter on the main thread.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Networking;
using Sentry;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;

namespace SchoolApp.Synchronization;

public sealed class SyncManager
{
    public const string ParentNotificationCall = "ParentNotificationCall";

    static SyncManager()
    {
        Instance = new SyncManager();
    }

    SyncManager()
    {
        InitSyncItems();
    }

    public static SyncManager Instance { get; }
    public NetworkStatus NetworkStatus { get; private set; }
    /// <summary>
    /// The list is also the lock object; every read or change of it happens inside lock(_Jobs).
    /// </summary>
    List<SyncJob> _Jobs = new();
    public System.Action AfterInitialiazaitionAction { get; set; }
    public bool AfterInitialiazaitionActionRequireMainPageRefresh { get; set; }

    public bool IsOnlineAndAuthenticated => NetworkStatus == NetworkStatus.Online && AccountManager.Instance.IsAuthenticated;
    void InitSyncItems()
    {
        // Local access counts as offline, while Unknown and any other value count as online.
        switch (Connectivity.NetworkAccess)
        {
            case NetworkAccess.None:
            case NetworkAccess.Local:
                NetworkStatus = NetworkStatus.Offline;
                break;

            case NetworkAccess.Internet:
            case NetworkAccess.ConstrainedInternet:
            case NetworkAccess.Unknown:
            default:
                NetworkStatus = NetworkStatus.Online;
                break;
        }
        ChangeAppNetworkStatus(NetworkStatus == NetworkStatus.Online ? AppNetworkStatus.Online : AppNetworkStatus.Offline);
        // Attached once, since the private constructor runs only from the static constructor.
        // Going offline just updates status; a running job finishes and the loop stops at its next
        // check.
        Connectivity.ConnectivityChanged += (sender, e) =>
        {
            switch (e.NetworkAccess)
            {
                case NetworkAccess.None:
                case NetworkAccess.Local:
                    NetworkStatus = NetworkStatus.Offline;
                    ChangeAppNetworkStatus(AppNetworkStatus.Offline);
                    break;

                case NetworkAccess.Internet:
                case NetworkAccess.ConstrainedInternet:
                case NetworkAccess.Unknown:
                default:
                    NetworkStatus = NetworkStatus.Online;
                    ChangeAppNetworkStatus(AppNetworkStatus.Online);
                    Start();
                    break;
            }
        };
    }

    /// <summary>
    /// Re-reads NetworkStatus only; AppNetworkStatus, messages and queued jobs are left as they
    /// are.
    /// </summary>
    public void ClearManager()
    {
        switch (Connectivity.NetworkAccess)
        {
            case NetworkAccess.None:
            case NetworkAccess.Local:
                NetworkStatus = NetworkStatus.Offline;
                break;

            case NetworkAccess.Internet:
            case NetworkAccess.ConstrainedInternet:
            case NetworkAccess.Unknown:
            default:
                NetworkStatus = NetworkStatus.Online;
                break;
        }
    }

    /// <summary>
    /// For a key with at least two '|' parts, queued jobs sharing the first two parts are removed
    /// first. Example: adding "A|B|2" drops "A|B" and "A|B|1", then adds "A|B|2". A key without '|'
    /// is added only if no job has the same key. A job the loop has already taken can be removed
    /// too; its later Remove then finds nothing.
    /// </summary>
    public void AddSync(SyncJob job, bool isTopPriority = false)
    {
        lock (_Jobs)
        {
            var serviceKeys = job.Key.Split('|');
            if (serviceKeys.Length > 1)
            {
                _Jobs.RemoveAll(x => x.Key == $"{serviceKeys[0]}|{serviceKeys[1]}" || x.Key.StartsWith($"{serviceKeys[0]}|{serviceKeys[1]}|"));
            }
            if (!_Jobs.Any(x => x.Key == job.Key))
            {
                if (isTopPriority)
                {
                    // Front position only matters among equal Priority values, since the loop
                    // orders by Priority; a Priority 2 job inserted here still runs after Priority
                    // 1 jobs.
                    _Jobs.Insert(0, job);
                }
                else
                {
                    _Jobs.Add(job);
                }

                StartQueue();
            }
        }
    }

    /// <summary>
    /// Set by StartQueue and cleared at every exit of ProcessQueuedItems; while true, StartQueue
    /// queues no further loop.
    /// </summary>
    bool _delegateQueuedOrRunning = false;


    /// <summary>
    /// Runs on a thread-pool thread, taking one job per pass. A job stays in the list while it
    /// runs, so AddSync still sees its key, and it is removed only after success.
    /// </summary>
    async void ProcessQueuedItems(object ignored)
    {
        while (true)
        {
            // Checked before each job, so going offline or losing authentication stops the loop
            // once the current job ends.
            if (!IsOnlineAndAuthenticated)
            {
                _delegateQueuedOrRunning = false;
                break;
            }

            SyncJob job;

            lock (_Jobs)
            {
                if (_Jobs.Count == 0)
                {
                    _delegateQueuedOrRunning = false;
                    break;
                }

                // OrderBy is stable, so jobs with equal Priority run in list order.
                job = _Jobs.OrderBy(x => x.Priority).FirstOrDefault();
            }

            SentrySdk.AddBreadcrumb("Run job", "Event", "Custom", new Dictionary<string, string>
            {
                {"Job", job.Key}
            });

            // The job runs outside the lock, so AddSync is not blocked during it.
            if (await job.ExecuteAsync())
            {
                lock (_Jobs)
                {
                    _Jobs.Remove(job);
                }
            }
            else
            {
                // A failed job stays in the list and the loop stops instead of retrying; the next
                // StartQueue tries the lowest-Priority job again.
                _delegateQueuedOrRunning = false;
                break;
            }
        }
    }

    void StartQueue()
    {
        // Only NetworkStatus is checked here; authentication is checked inside the loop.
        if (NetworkStatus == NetworkStatus.Online && !_delegateQueuedOrRunning)
        {
            _delegateQueuedOrRunning = true;

            ThreadPool.UnsafeQueueUserWorkItem(ProcessQueuedItems, null);
        }
    }

    public void Start()
    {
        // Authentication is verified before the queue restarts, so the loop's
        // IsOnlineAndAuthenticated check sees the result.
        AccountManager.Instance.VerifyAuthentication();
        StartQueue();
    }

    public void SetAfterInitialiazaitionAction(System.Action action)
    {
        this.AfterInitialiazaitionAction = action;
    }

    public AppNetworkStatus AppNetworkStatus { get; private set; }

    public const string AppNetworkStatusMessage = "AppNetworkStatusMessage";

    /// <summary>
    /// Online is accepted from Offline or ServerOffline, Offline from Online or ServerOffline, and
    /// ServerOffline only from Online. ServerOnline is accepted only from ServerOffline and is
    /// stored as Online. Example: ServerOffline while Offline is ignored, and other values change
    /// nothing.
    /// </summary>
    public void ChangeAppNetworkStatus(AppNetworkStatus newStatus)
    {
        if (AppNetworkStatus != newStatus)
        {
            if (newStatus == AppNetworkStatus.Online)
            {
                if (AppNetworkStatus == AppNetworkStatus.Offline || AppNetworkStatus == AppNetworkStatus.ServerOffline)
                {
                    AppNetworkStatus = AppNetworkStatus.Online;
                    // The status is set right away; the message follows later on the main thread.
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        MessagingCenter.Instance.Send(new AppNetworkStatusMessage() { Status = AppNetworkStatus.Online }, AppNetworkStatusMessage);
                    });
                }
            }
            else if (newStatus == AppNetworkStatus.Offline)
            {
                if (AppNetworkStatus == AppNetworkStatus.Online || AppNetworkStatus == AppNetworkStatus.ServerOffline)
                {
                    AppNetworkStatus = AppNetworkStatus.Offline;
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        MessagingCenter.Instance.Send(new AppNetworkStatusMessage() { Status = AppNetworkStatus.Offline }, AppNetworkStatusMessage);
                    });
                }
            }
            else if (newStatus == AppNetworkStatus.ServerOffline)
            {
                if (AppNetworkStatus == AppNetworkStatus.Online)
                {
                    AppNetworkStatus = AppNetworkStatus.ServerOffline;
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        MessagingCenter.Instance.Send(new AppNetworkStatusMessage() { Status = AppNetworkStatus.ServerOffline }, AppNetworkStatusMessage);
                    });
                }
            }
            else if (newStatus == AppNetworkStatus.ServerOnline)
            {
                if (AppNetworkStatus == AppNetworkStatus.ServerOffline)
                {
                    AppNetworkStatus = AppNetworkStatus.Online;
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        MessagingCenter.Instance.Send(new AppNetworkStatusMessage() { Status = AppNetworkStatus.Online }, AppNetworkStatusMessage);
                    });
                }
            }
        }
    }
}

public class AppNetworkStatusMessage
{
    public AppNetworkStatus Status { get; set; }
}

public class ParentNotificationCallMessage
{
}
