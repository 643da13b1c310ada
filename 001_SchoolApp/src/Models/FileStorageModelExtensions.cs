/*
 * Turns file records into ExtendedFileStorageModel wrappers, reusing the wrapper a video or photo
 * download manager already holds for the same ID so its status, progress and token carry over.
 */
using SchoolApp.Shared.Helpers;
using SchoolApp.Synchronization;
using System.Collections.Generic;
using System.Linq;

namespace SchoolApp.Models
{
    public static class FileStorageModelExtensions
    {
        public static List<ExtendedFileStorageModel> ToExtendedList(this List<FileStorageModel> models)
        {
            // A null list gives an empty list, and null entries are dropped before ToExtended,
            // which would otherwise dereference them.
            var result = models?.Where(x => x != null)?.Select(f => ToExtended(f))?.ToList();
            if (result == null) result = new List<ExtendedFileStorageModel>();
            result.ForEach(f =>
            {
                // Images without a preview URL fall back to the full StorageURL; this changes the
                // shared FileStorageModel itself.
                if (f.FileStorageModel.FileType == FileStorageType.Image && string.IsNullOrEmpty(f.FileStorageModel.PreviewStorageURL))
                    f.FileStorageModel.PreviewStorageURL = f.FileStorageModel.StorageURL;
            });
            return result;
        }
        public static ExtendedFileStorageModel ToExtended(this FileStorageModel model)
        {
            var result = VideoDownloadManager.Instance.GetItem(model.ID);
            if (result != null)
                return result;
            result = PhotoDownloadManager.Instance.GetItem(model.ID);
            if (result != null)
                return result;
            return new ExtendedFileStorageModel()
            {
                FileStorageModel = model
            };
        }
    }
}
