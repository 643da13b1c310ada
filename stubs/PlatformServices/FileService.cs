// Stand-in for the Android FileService (001_SchoolApp/src/Platforms/Services/FileService.cs),
// which can't compile here: saves a file into the Downloads folder of the app's data folder.
using System;
using System.IO;
using Microsoft.Maui.Storage;
using SchoolApp.Base.Helpers;
using SchoolApp.Shared.Helpers;

namespace SchoolApp.Platforms.Services
{
    public class FileService : IFileService
    {
        /// <summary>
        /// This does nothing, as on Android.
        /// </summary>
        public void ClearWebViewCache()
        {
        }

        /// <summary>
        /// Writes the file as Downloads/filename, replacing a file of the same name; any failure
        /// is reported and gives false.
        /// </summary>
        public bool SaveFile(byte[] fileData, string filePath, string filename, string contentType, FileStorageType fileType)
        {
            try
            {
                var folder = Path.Combine(FileSystem.AppDataDirectory, "Downloads");
                Directory.CreateDirectory(folder);

                File.WriteAllBytes(Path.Combine(folder, Path.GetFileName(filename)), fileData);
            }
            catch (Exception ex)
            {
                Sentry.SentrySdk.CaptureException(ex);
                return false;
            }

            return true;
        }
    }
}
