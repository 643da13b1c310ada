/*
 * Downloads a remote file into the app cache directory, reporting progress and status on the model
 * it is given. DownloadFile requests the URL, first reuses a cached copy whose size matches the
 * Content-Length header, and otherwise streams the body to disk. After a successful write it
 * checks the size again, then adds the file ID to the cached download list and, for videos, calls
 * VideoHelper.FetchPlaceholders. The helper methods all derive the local path from the file ID
 * alone, so every model with the same ID shares one cached file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Maui.Storage;
using SchoolApp.Base.Helpers;
using SchoolApp.Models;
using SchoolApp.Shared.Helpers;
using SchoolApp.Synchronization;
using Sentry;

namespace SchoolApp.Base.DownloadService
{
    public class DownloadService : IDownloadService
    {
        #region Fields

        private const int BUFFER_SIZE = 4095;

        /// <summary>
        /// Static, so one HttpClient and its connection pool serve every DownloadService instance.
        /// </summary>
        private static readonly HttpClient _HttpClient = new();

        #endregion
        #region Methods

        public async Task DownloadFile(ExtendedFileStorageModel model)
        {
            try
            {
                model.ProgressValue = 0;

                model.DownloadStatus = DownloadStatus.Downloading;

                // ResponseHeadersRead returns once headers arrive, so the size check below can run
                // without pulling the body when a cached copy already matches.
                using var response = await _HttpClient.GetAsync(model.FileStorageModel.StorageURL, HttpCompletionOption.ResponseHeadersRead,
                                                                model.CancellationToken);

                if(!response.IsSuccessStatusCode)
                {
                    // This plain Exception is caught by the last handler, which deletes the local
                    // file and reports it to Sentry.
                    throw new Exception(string.Format("The request returned with HTTP status code {0}", response.StatusCode));
                }

                // Without a Content-Length header this is -1, which makes IsStoredFileValid false
                // and sends the method to the Stopped branch without writing anything.
                var totalData = response.Content.Headers.ContentLength ?? -1;

                // A cached file counts as complete only if its length equals the announced size;
                // the response body is then left unread.
                if(IsStoredFileValid(model, totalData))
                {
                    model.DownloadStatus = DownloadStatus.Downloaded;

                    model.LocalStorageFile = GetFilePath(model);

                    // The stored list is read, created if absent, given this ID at most once, and
                    // written back, so repeated downloads never duplicate an entry.
                    var downloadedFileList = await CacheManager.Instance.GetDownloadFileList();

                    if(downloadedFileList == null || downloadedFileList.FileIDs == null)
                    {
                        downloadedFileList = new DownloadFileList()
                        {
                            FileIDs = new List<string>()
                        };
                    }

                    if(downloadedFileList.FileIDs.Contains(model.FileStorageModel.ID) == false)
                    {
                        downloadedFileList.FileIDs.Add(model.FileStorageModel.ID);
                    }

                    CacheManager.Instance.SetDownloadFileList(downloadedFileList);

                    if(model.FileStorageModel.FileType == FileStorageType.Video)
                    {
                        await VideoHelper.FetchPlaceholders(model);
                    }

                    return;
                }
                if(totalData > 0)
                {
                    var filePath = GetFilePath(model);

                    // Create truncates any leftover file, so no old tail survives the write.
                    // The size check afterwards then compares only the newly written data.
                    using (var fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None, BUFFER_SIZE))
                    using (Stream stream = await response.Content.ReadAsStreamAsync())
                    {
                        var totalRead = 0L;
                        var buffer = new byte[BUFFER_SIZE];
                        var isMoreDataToRead = true;
                        // Percent per byte: for 1,000 bytes this is 0.1, so 150 bytes read gives a
                        // progress of 15.
                        double compareBufferValue = 100.0 / ((double)totalData * 1);

                        do
                        {
                            // Checked on every chunk so a cancel stops the loop promptly and lands
                            // in the OperationCanceledException handler.
                            model.CancellationToken.ThrowIfCancellationRequested();
                            var read = await stream.ReadAsync(buffer, 0, buffer.Length, model.CancellationToken);
                            if(read == 0)
                            {
                                isMoreDataToRead = false;
                            }
                            else
                            {
                                await fileStream.WriteAsync(buffer, 0, read);
                                totalRead += read;

                                var buferComparrisonValue = totalRead * compareBufferValue;

                                // Progress moves only in jumps of more than 10 points: from 15,
                                // reaching 25 is not enough, and the next update needs more than
                                // 25.
                                if(buferComparrisonValue - model.ProgressValue > 10)
                                {
                                    model.ProgressValue = buferComparrisonValue;
                                }
                            }
                        }
                        while(isMoreDataToRead);
                    }

                    // Re-checks the written length against the header so a short or interrupted
                    // body is not marked Downloaded.
                    if(IsStoredFileValid(model, totalData))
                    {
                        model.DownloadStatus = DownloadStatus.Downloaded;

                        model.LocalStorageFile = GetFilePath(model);

                        var downloadedFileList = await CacheManager.Instance.GetDownloadFileList();

                        if(downloadedFileList == null || downloadedFileList.FileIDs == null)
                        {
                            downloadedFileList = new DownloadFileList()
                            {
                                FileIDs = new List<string>()
                            };
                        }

                        if(downloadedFileList.FileIDs.Contains(model.FileStorageModel.ID) == false)
                        {
                            downloadedFileList.FileIDs.Add(model.FileStorageModel.ID);
                        }

                        CacheManager.Instance.SetDownloadFileList(downloadedFileList);

                        if(model.FileStorageModel.FileType == FileStorageType.Video)
                        {
                            await VideoHelper.FetchPlaceholders(model);
                        }
                    }
                    else
                    {
                        // The mismatched file is left on disk here; only the catch handlers delete
                        // it.
                        model.DownloadStatus = DownloadStatus.Stopped;
                        return;
                    }
                }
                else
                {
                    model.DownloadStatus = DownloadStatus.Stopped;
                }
            }
            catch(OperationCanceledException)
            {
                // Removes the partial file so a later size check cannot mistake it for a complete
                // download.
                DeleteFileIfExists(model);
                model.DownloadStatus = DownloadStatus.Stopped;
            }
            catch(HttpRequestException)
            {
                // Network failures stop the download without a Sentry report, as cancellation
                // does.
                DeleteFileIfExists(model);
                model.DownloadStatus = DownloadStatus.Stopped;
            }
            catch(Exception ex)
            {
                // Any other failure, including the non-success status thrown above, is both
                // reported and cleaned up.
                DeleteFileIfExists(model);
                SentrySdk.CaptureException(ex);
                model.DownloadStatus = DownloadStatus.Stopped;
            }
        }

        /// <summary>
        /// The path is the cache directory combined with the file ID, so the name carries no
        /// extension and depends on nothing else in the model.
        /// </summary>
        public static string GetFilePath(ExtendedFileStorageModel model)
        {
            var localPath = FileSystem.CacheDirectory;

            var name = model.FileStorageModel.ID;

            string userFilePath = Path.Combine(localPath, name);

            return userFilePath;
        }

        public static bool FileExists(ExtendedFileStorageModel model)
        {
            var filePath = GetFilePath(model);
            return File.Exists(filePath);
        }

        private void DeleteFileIfExists(ExtendedFileStorageModel model)
        {
            var filePath = GetFilePath(model);
            if(FileExists(model))
            {
                File.Delete(filePath);
            }
        }

        /// <summary>
        /// Returns the length in bytes, or -1 when no file is present.
        /// </summary>
        private double GetFileSizeIfExists(ExtendedFileStorageModel model)
        {
            var filePath = GetFilePath(model);

            if(FileExists(model))
            {
                FileInfo Info = new(filePath);
                return Info.Length;
            }

            return -1;
        }

        /// <summary>
        /// True only when the file exists, the expected size is positive and the lengths match
        /// exactly; an unknown size of -1 or 0 is never valid.
        /// </summary>
        public bool IsStoredFileValid(ExtendedFileStorageModel model, double expectedSize)
        {
            if(FileExists(model))
            {
                var size = GetFileSizeIfExists(model);
                return expectedSize > 0 && expectedSize == size;
            }

            return false;
        }
        #endregion
    }
}
