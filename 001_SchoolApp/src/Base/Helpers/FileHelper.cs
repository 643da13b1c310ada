/*
 * Shares, saves and picks media files on the device. ShareFile and the DownloadFile overloads
 * first check storage permission through CheckPermission. If the model points to a local copy,
 * they use it; otherwise they fetch the bytes from the storage URL with WebClient and finish in
 * its completion callback. Saving goes through the registered IFileService and ends with an alert
 * shown on the main thread. ShareFile and DownloadFile send errors to Sentry instead of throwing.
 * Pick opens the native gallery and runs the caller's processing under a loading dialog.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Acr.UserDialogs;
using CommunityToolkit.Maui.Storage;
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Controls.Compatibility;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;
using MediaManager.Library;
using NativeMedia;
using SchoolApp.Shared.Helpers;
using Sentry;
using Newtonsoft.Json;
using SchoolApp.Resx;
using Microsoft.Maui.Controls.PlatformConfiguration;
using SchoolApp.Models;

namespace SchoolApp.Base.Helpers
{
    // The namespace SchoolApp.Base.Share would hide MAUI's Share class here.
    using Share = Microsoft.Maui.ApplicationModel.DataTransfer.Share;

    public static class FileHelper
    {
        /// <summary>
        /// Shares a file through the platform share sheet. A permission refusal shows an alert
        /// instead.
        /// </summary>
        public static async Task ShareFile(ExtendedFileStorageModel model)
        {
            try
            {
                if (await CheckPermission())
                {
                    // The local copy is used only when the status is Downloaded and a path is set;
                    // any other case downloads from StorageURL.
                    if (model.DownloadStatus == DownloadStatus.Downloaded && !string.IsNullOrEmpty(model.LocalStorageFile))
                    {
                        try
                        {
                            byte[] content = await File.ReadAllBytesAsync(model.LocalStorageFile);

                            // The bytes are written under the file's own name into
                            // App.LocalDocumentsPath, replacing any file of that name, and that
                            // copy is shared. Path.GetFileName removes any directory part from
                            // Name.
                            string localFolder = App.LocalDocumentsPath;
                            string fileName = Path.GetFileName(model.FileStorageModel.Name);
                            var localFile = Path.Combine(localFolder, fileName);

                            File.WriteAllBytes(localFile, content);

                            // Only the share sheet title depends on the type: photo, video, or the
                            // generic file title for every other type.
                            if (model.FileStorageModel.FileType == FileStorageType.Photo)
                            {
                                ShareFileRequest request = new ShareFileRequest();
                                request.Title = ResourceStrings.SharePhoto;
                                request.File = new ShareFile(localFile);

                                await Share.RequestAsync(request);
                            }
                            else if (model.FileStorageModel.FileType == FileStorageType.Video)
                            {
                                ShareFileRequest request = new ShareFileRequest();
                                request.Title = ResourceStrings.ShareVideo;
                                request.File = new ShareFile(localFile);

                                await Share.RequestAsync(request);
                            }
                            else
                            {
                                ShareFileRequest request = new ShareFileRequest();
                                request.Title = ResourceStrings.ShareFile;
                                request.File = new ShareFile(localFile);

                                await Share.RequestAsync(request);
                            }

                        }
                        catch (System.Exception ex)
                        {
                            SentrySdk.CaptureException(ex);
                        }

                    }
                    else
                    {
                        // On this path ShareFile returns once the download has started, and the
                        // share sheet opens later in DownloadDataCompleted.
                        var wc = new WebClient();
                        wc.DownloadDataCompleted += async (s, e) =>
                        {
                            try
                            {
                                // e.Result throws if the download failed or was cancelled; the
                                // catch below sends that to Sentry.
                                var content = e.Result;

                                string localFolder = App.LocalDocumentsPath;
                                string fileName = Path.GetFileName(model.FileStorageModel.Name);
                                var localFile = Path.Combine(localFolder, fileName);

                                File.WriteAllBytes(localFile, content);

                                if (model.FileStorageModel.FileType == FileStorageType.Photo)
                                {
                                    ShareFileRequest request = new ShareFileRequest();
                                    request.Title = ResourceStrings.SharePhoto;
                                    request.File = new ShareFile(localFile);

                                    await Share.RequestAsync(request);
                                }
                                else if (model.FileStorageModel.FileType == FileStorageType.Video)
                                {
                                    ShareFileRequest request = new ShareFileRequest();
                                    request.Title = ResourceStrings.ShareVideo;
                                    request.File = new ShareFile(localFile);

                                    await Share.RequestAsync(request);
                                }
                                else
                                {
                                    ShareFileRequest request = new ShareFileRequest();
                                    request.Title = ResourceStrings.ShareFile;
                                    request.File = new ShareFile(localFile);

                                    await Share.RequestAsync(request);
                                }

                            }
                            catch (System.Exception ex)
                            {
                                SentrySdk.CaptureException(ex);
                            }
                        };

                        // A malformed or relative URL makes the Uri constructor throw, and the
                        // outer catch reports it.
                        Uri uri = new Uri(model.FileStorageModel.StorageURL);
                        wc.DownloadDataAsync(uri);
                    }                    

                }
                else
                {
                    UserDialogs.Instance.Alert(ResourceStrings.AccessDenied, ResourceStrings.UnableToSavePleaseTryAgain, ResourceStrings.OK);
                }
            }
            catch (System.Exception ex)
            {
                SentrySdk.CaptureException(ex);
            }
        }

        /// <summary>
        /// Saves a file into device storage. A local copy is used when the model has one; otherwise
        /// the file is downloaded first.
        /// </summary>
        public static async Task DownloadFile(ExtendedFileStorageModel model)
        {
            try
            {
                if (await CheckPermission())
                {
                    if (model.DownloadStatus == DownloadStatus.Downloaded && !string.IsNullOrEmpty(model.LocalStorageFile))
                    {
                        // The read and save run on a thread-pool task that is not awaited, so
                        // DownloadFile returns before the file is saved. The result alert is sent
                        // back to the main thread.
                        _ = Task.Run(async () =>
                        {
                            byte[] content = await File.ReadAllBytesAsync(model.LocalStorageFile);
                            // The existing local path is passed as the source path.
                            // DownloadInternal passes null there, because it holds only downloaded
                            // bytes.
                            var result = ServiceHelper.GetService<IFileService>().SaveFile(content, model.LocalStorageFile, model.FileStorageModel.Name, model.FileStorageModel.ContentType, model.FileStorageModel.FileType);
                            MainThread.BeginInvokeOnMainThread(async () =>
                            {
                                await UserDialogs.Instance.AlertAsync(result ? ResourceStrings.Saved : ResourceStrings.ProblemWithSaving, ResourceStrings.File, ResourceStrings.OK);
                            });
                        });
                    }
                    else
                    {
                        // This call returns at once, and the save and alert happen when the
                        // download completes.
                        DownloadInternal(model.FileStorageModel.StorageURL, model.FileStorageModel.Name, model.FileStorageModel.FileType, model.FileStorageModel.ContentType);
                    }

                }
                else
                {
                    UserDialogs.Instance.Alert(ResourceStrings.AccessDenied, ResourceStrings.UnableToSavePleaseTryAgain, ResourceStrings.OK);
                }
            }
            catch (System.Exception ex)
            {
                SentrySdk.CaptureException(ex);
            }
        }

        /// <summary>
        /// Same as the model overload, but always downloads from the given URL.
        /// </summary>
        public static async Task DownloadFile(string fileURL, string fileName, FileStorageType fileType, string contentType)
        {
            try
            {
                if (await CheckPermission())
                {
                    DownloadInternal(fileURL, fileName, fileType, contentType);
                }
                else
                {
                    UserDialogs.Instance.Alert(ResourceStrings.AccessDenied, ResourceStrings.UnableToSavePleaseTryAgain, ResourceStrings.OK);
                }
            }
            catch (System.Exception ex)
            {
                SentrySdk.CaptureException(ex);
            }   
        }

        public async static Task Pick(Func<List<NativeMedia.IMediaFile>, Task> processPhotos, NativeMedia.MediaFileType type, bool oneFileAllowed)
        {
            List<NativeMedia.IMediaFile> files = null;
            try
            {
                // Allows up to 20 files, or exactly 1 when oneFileAllowed is set, of the requested
                // media type.
                var config = new NativeMedia.MediaPickRequest(oneFileAllowed ? 1 : 20, type)
                {
                    PresentationSourceBounds = System.Drawing.Rectangle.Empty,
                    UseCreateChooser = true,
                    Title = "Select",
                };
                // If the picker returns no result or throws, files stays null and processPhotos is
                // not called. An empty list is still passed on.
                files = (await NativeMedia.MediaGallery.PickAsync(config, default))?.Files?.ToList();

            }
            catch(Exception ex)
            {
                SentrySdk.CaptureException(ex);
            }

            if (files != null)
            {
                // The loading dialog covers processPhotos and is disposed whether it completes or
                // throws. Exceptions from processPhotos reach Pick's caller.
                using var _ = new BusyViewModelHelper();
                await processPhotos(files);
            }
        }

        /// <summary>
        /// Starts an asynchronous download and returns at once. The completion callback saves the
        /// bytes through IFileService with no source path and shows Saved or ProblemWithSaving. The
        /// alert is titled File for FileStorageType.File and Photo for every other type.
        /// </summary>
        static void DownloadInternal(string fileURL, string fileName, FileStorageType fileType, string contentType)
        {
            var wc = new WebClient();
            wc.DownloadDataCompleted += (s, e) =>
            {
                try
                {
                    var content = e.Result;

                    var result = ServiceHelper.GetService<IFileService>().SaveFile(content, null, fileName, contentType, fileType);
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        await UserDialogs.Instance.AlertAsync(result ? ResourceStrings.Saved : ResourceStrings.ProblemWithSaving, fileType == FileStorageType.File ? ResourceStrings.File : ResourceStrings.Photo, ResourceStrings.OK);
                    });

                }
                catch (System.Exception ex)
                {
                    SentrySdk.CaptureException(ex);
                }
            };

            Uri uri = new Uri(fileURL);
            wc.DownloadDataAsync(uri);
        }

        static async Task<bool> CheckPermission()
        {
            // On Android with a major version of 13 or higher, true is returned without checking
            // StorageWrite.
            if (DeviceInfo.Platform == DevicePlatform.Android && DeviceInfo.Version.Major >= 13)
            {
                return true;
            }

            var status = await Permissions.CheckStatusAsync<Permissions.StorageWrite>();
            if (status == PermissionStatus.Granted)
            {
                return true;
            }

            if (Permissions.ShouldShowRationale<Permissions.StorageWrite>())
            {
                // This alert is not awaited, so the permission request below follows right away.
                UserDialogs.Instance.Alert(ResourceStrings.Access, ResourceStrings.PleaseGiveAccessForStorage, ResourceStrings.OK);
            }

            // Reached only when the permission is not yet granted. The result of this request
            // decides the return value.
            var task = await Permissions.RequestAsync<Permissions.StorageWrite>();
            if (task == PermissionStatus.Granted)
            {
                return true;
            }

            return false;
        }
    }
}
