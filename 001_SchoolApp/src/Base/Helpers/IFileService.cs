using SchoolApp.Shared.Helpers;

namespace SchoolApp.Base.Helpers
{
    /// <summary>
    /// The platform's file storage: saves a file where the user finds downloads, and clears the
    /// web view cache.
    /// </summary>
    public interface IFileService
    {
        void ClearWebViewCache();

        /// <summary>
        /// Returns false when the file could not be saved.
        /// </summary>
        bool SaveFile(byte[] fileData, string filePath, string filename, string contentType, FileStorageType fileType);
    }
}
