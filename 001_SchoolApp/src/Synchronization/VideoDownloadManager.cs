/*
 * Queues video file downloads for two background loops that share one queue, passing each item to
 * IDownloadService.DownloadFile. Enqueue skips IDs still waiting in the queue and remembers every
 * item offered by ID. It queues an item only when its ID is new or the remembered item is InQueue,
 * Stopped or None. Cancel calls Cancel on remembered items still marked InQueue.
 */
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using SchoolApp.Base.DownloadService;
using SchoolApp.Base.Helpers;
using SchoolApp.Models;

namespace SchoolApp.Synchronization
{
    public class VideoDownloadManager
    {
        /// <summary>
        /// Two loops take from the same queue, so up to two videos download at once.
        /// </summary>
        private const int MAX_WORKERS = 2;

        readonly BlockingCollection<ExtendedFileStorageModel> _Items;
        /// <summary>
        /// Keeps the first instance offered for each ID; entries are never removed here.
        /// </summary>
        readonly ConcurrentDictionary<string, ExtendedFileStorageModel> _AllItems;

        public static VideoDownloadManager Instance { get; } = new VideoDownloadManager();

        public VideoDownloadManager()
        {
            _Items = new BlockingCollection<ExtendedFileStorageModel>();
            _AllItems = new ConcurrentDictionary<string, ExtendedFileStorageModel>();

            // Create and start the downloader threads
            for (int index = 0; index < MAX_WORKERS; index++)
            {
                Task.Run(async () =>
                {
                    await Download();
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
            if (!_Items.Any(x => x.FileStorageModel.ID == item.FileStorageModel.ID))
            {
                bool shouldDownload = true;
                ExtendedFileStorageModel inArray;
                if (_AllItems.TryGetValue(item.FileStorageModel.ID, out inArray))
                {
                    // Decides from the stored item's status, not the passed item's; example: a
                    // remembered item still InQueue after a loop took it lets the same ID be
                    // queued again.
                    shouldDownload = inArray.DownloadStatus == DownloadStatus.InQueue
                            || inArray.DownloadStatus == DownloadStatus.Stopped
                            || inArray.DownloadStatus == DownloadStatus.None;
                }
                else
                {
                    _AllItems.TryAdd(item.FileStorageModel.ID, item);
                }
                if (shouldDownload)
                {
                    item.DownloadStatus = DownloadStatus.InQueue;
                    _Items.Add(item);
                }
            }
        }

        public void Cancel()
        {
            foreach (var item in _AllItems
                .Where(x => x.Value.DownloadStatus == DownloadStatus.InQueue)
                .Select(x => x.Value).ToList())
            {
                item.Cancel();
            }
        }

        async Task Download()
        {
            foreach (var item in _Items.GetConsumingEnumerable())
            {
                // A loop skips an item already marked Downloading, such as one queued again while
                // the other loop is downloading it.
                if (item.DownloadStatus != DownloadStatus.Downloading)
                {
                    await ServiceHelper.GetService<IDownloadService>().DownloadFile(item);
                }
            }
        }
    }
}
