/*
 * Feeds photo downloads to IDownloadService through two queues, a normal one and a high-priority
 * one, each drained by its own background loop started in the constructor. Every item offered is
 * remembered by FileStorageModel.ID. An item is queued only when its ID is not already waiting in
 * that queue and is either new or remembered with status InQueue, Stopped or None. Queued items
 * are marked InQueue and downloaded one at a time per loop. The normal loop leaves items whose ID
 * is still waiting in the high-priority queue, and the two cancel methods call Cancel on items
 * still marked InQueue.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.DownloadService;
using System.Linq;
using SchoolApp.Models;

namespace SchoolApp.Synchronization
{
    public class PhotoDownloadManager
    {
        // A system could easily support multiple CPUs, but for simplicity, let's assume just 1.
        private const int MAX_WORKERS = 1;
        /// <summary>
        /// A separate single loop serves the high-priority queue, so one normal and one
        /// high-priority download can run at the same time.
        /// </summary>
        private const int MAX_HIGHT_WORKERS = 1;

        private readonly BlockingCollection<ExtendedFileStorageModel> _AllInProgressItems;
        private readonly BlockingCollection<ExtendedFileStorageModel> _HighPriorityInProgressItems;
        /// <summary>
        /// Holds the first instance offered for each ID; entries are added but never removed here,
        /// so later checks read that instance's current status.
        /// </summary>
        private readonly ConcurrentDictionary<string, ExtendedFileStorageModel> _AllItems;

        public static PhotoDownloadManager Instance { get; } = new PhotoDownloadManager();

        public PhotoDownloadManager()
        {
            _AllInProgressItems = new BlockingCollection<ExtendedFileStorageModel>();
            _HighPriorityInProgressItems = new BlockingCollection<ExtendedFileStorageModel>();
            _AllItems = new ConcurrentDictionary<string, ExtendedFileStorageModel>();

            // Create and start the downloader threads
            for (int index = 0; index < MAX_WORKERS; index++)
            {
                Task.Run(async () =>
                {
                    await Download();
                });
            }


            // Create and start the highprior downloader threads
            for (int index = 0; index < MAX_HIGHT_WORKERS; index++)
            {
                Task.Run(async () =>
                {
                    await HighPriorityDownload();
                });
            }
        }

        public ExtendedFileStorageModel GetItem(string id)
        {
            ExtendedFileStorageModel elem;
            if (_AllItems.TryGetValue(id, out elem))
            {
                return elem;
            }
            return null;
        }

        public void Enqueue(ExtendedFileStorageModel item)
        {
            // A second call for an ID still waiting here is dropped before ShouldDownload runs;
            // once a loop has taken the item, the status rule decides.
            if (!_AllInProgressItems.Any(x => x.FileStorageModel.ID == item.FileStorageModel.ID) && ShouldDownload(item))
            {
                item.DownloadStatus = DownloadStatus.InQueue;
                _AllInProgressItems.Add(item);
            }
        }

        public void HighPriorityEnqueue(ExtendedFileStorageModel item)
        {
            if (!_HighPriorityInProgressItems.Any(x => x.FileStorageModel.ID == item.FileStorageModel.ID) && ShouldDownload(item))
            {
                item.DownloadStatus = DownloadStatus.InQueue;
                _HighPriorityInProgressItems.Add(item);
            }
        }

        /// <summary>
        /// Returns true and records the item when its ID is unseen. For a known ID it judges the
        /// stored item's status, not the passed item's, so a fresh instance with the same ID can be
        /// queued while GetItem keeps returning the first one.
        /// </summary>
        bool ShouldDownload(ExtendedFileStorageModel item)
        {
            bool shouldDownload = true;
            ExtendedFileStorageModel inArray;
            if (_AllItems.TryGetValue(item.FileStorageModel.ID, out inArray))
            {
                // Example: if the stored item for ID "a" is Stopped, a new request for "a" is
                // queued again; if it is Downloading, the request is dropped.
                shouldDownload = inArray.DownloadStatus == DownloadStatus.InQueue
                        || inArray.DownloadStatus == DownloadStatus.Stopped
                        || inArray.DownloadStatus == DownloadStatus.None;
            }
            else
            {
                _AllItems.TryAdd(item.FileStorageModel.ID, item);
            }
            return shouldDownload;
        }

        public void HighPriorityCancel()
        {
            // ToList snapshots the waiting items; only those still in the high-priority queue are
            // cancelled, and they stay in it for the loop to take.
            foreach (var item in _HighPriorityInProgressItems
                .Where(x => x.DownloadStatus == DownloadStatus.InQueue)
                .ToList())
            {
                item.Cancel();
            }
        }


        public void Cancel()
        {
            // Covers remembered items from both queues, including ones a loop has already taken,
            // as long as they are still marked InQueue.
            foreach (var item in _AllItems
                .Where(x => x.Value.DownloadStatus == DownloadStatus.InQueue)
                .Select(x => x.Value).ToList())
            {
                item.Cancel();
            }
        }

        async Task Download()
        {
            foreach (var item in _AllInProgressItems.GetConsumingEnumerable())
            {
                // An item whose ID is also waiting in the high-priority queue is left to that
                // loop, so it is not downloaded twice.
                if (item.DownloadStatus != DownloadStatus.Downloading
                && !_HighPriorityInProgressItems.Any(x => x.FileStorageModel.ID == item.FileStorageModel.ID))
                {
                    await ServiceHelper.GetService<IDownloadService>().DownloadFile(item);
                }
            }
        }

        async Task HighPriorityDownload()
        {
            foreach (var item in _HighPriorityInProgressItems.GetConsumingEnumerable())
            {
                if (item.DownloadStatus != DownloadStatus.Downloading)
                {
                    await ServiceHelper.GetService<IDownloadService>().DownloadFile(item);
                }
            }
        }
    }
}
