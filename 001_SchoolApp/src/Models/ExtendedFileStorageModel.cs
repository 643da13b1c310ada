/*
 * Wraps a FileStorageModel with the local download state a list item needs: status, progress,
 * local path, preview image and a cancellation source. Download and VerifyFile first ask
 * FileExists, which checks the ID against the cached download list and then the disk. A hit marks
 * the item Downloaded and fills LocalStorageFile; a miss in Download hands the item itself to the
 * video or photo download manager, so the token created here is the one Cancel signals.
 * FileStorageModel must be set before these methods run, since each reads its FileType or ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using FFImageLoading.Maui;
using SchoolApp.Base.DownloadService;
using SchoolApp.Base.ViewModels;
using SchoolApp.Shared.Helpers;
using SchoolApp.Synchronization;
using Acr.UserDialogs;
using Microsoft.Maui.Storage;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using System.Threading;
using SchoolApp.Base.Helpers;

namespace SchoolApp.Models
{
    public class ExtendedFileStorageModel : BaseEntityModel
    {
        /// <summary>
        /// In this class it is only ever assigned together with CancellationTokenSource, from that
        /// source's Token.
        /// </summary>
        public CancellationToken CancellationToken;

        public CancellationTokenSource CancellationTokenSource;

        private string _LocalStorageFile;
        private double _ProgressValue;
        private DownloadStatus _DownloadStatus;
        private ImageSource _PreviewImage;
        public ICommand DownloadCommand
        {
            get { return new Microsoft.Maui.Controls.Command(async () => await Download()); }
        }
        public ICommand CancelCommand
        {
            get { return new Microsoft.Maui.Controls.Command(() => Cancel()); }
        }

        private FileStorageModel _FileStorageModel;

        public ExtendedFileStorageModel()
        {
            // MAUI's implicit string-to-ImageSource conversion turns this name into an image, so
            // every item starts with this placeholder until PreviewImage is replaced.
            PreviewImage = "grey_gradient";
        }

        public string LocalStorageFile { get => _LocalStorageFile; set => SetField(ref _LocalStorageFile, value); }
        public double ProgressValue { get => _ProgressValue; set => SetField(ref _ProgressValue, value); }
        public DownloadStatus DownloadStatus
        {
            get => _DownloadStatus; set
            {
                SetField(ref _DownloadStatus, value);
                // Any status other than Downloading resets the progress to 0, so leaving the
                // Downloading state always clears the bar.
                if (DownloadStatus != DownloadStatus.Downloading) ProgressValue = 0;
            }
        }
        public ImageSource PreviewImage { get => _PreviewImage; set => SetField(ref _PreviewImage, value); }

        public FileStorageModel FileStorageModel { get => _FileStorageModel; set => SetField(ref _FileStorageModel, value); }


        public async Task Download()
        {
            if (await FileExists())
            {
                DownloadStatus = DownloadStatus.Downloaded;
                LocalStorageFile = DownloadService.GetFilePath(this);
                if (FileStorageModel.FileType == FileStorageType.Video)
                {
                    VideoHelper.FetchPlaceholders(this);
                }
            }
            else
            {
                // An item already downloading keeps its existing source and token, so Cancel still
                // reaches the token handed out earlier.
                if (DownloadStatus != DownloadStatus.Downloading)
                {
                    CancellationTokenSource = new CancellationTokenSource();
                    CancellationToken = CancellationTokenSource.Token;
                }

                // Only Video and Image types are queued; any other file type ends here with no
                // download started.
                if (FileStorageModel.FileType == FileStorageType.Video)
                {
                    VideoDownloadManager.Instance.Enqueue(this);
                }
                else if (FileStorageModel.FileType == FileStorageType.Image)
                {
                    PhotoDownloadManager.Instance.Enqueue(this);
                }
            }
        }

        /// <summary>
        /// Same check as the first branch of Download, but a missing file never starts a download.
        /// </summary>
        public async Task VerifyFile()
        {
            if (await FileExists())
            {
                DownloadStatus = DownloadStatus.Downloaded;
                LocalStorageFile = DownloadService.GetFilePath(this);
                if (FileStorageModel.FileType == FileStorageType.Video)
                {
                    VideoHelper.FetchPlaceholders(this);
                }
            }
        }

        /// <summary>
        /// Skips the FileExists check and puts image items on the photo manager's high-priority
        /// queue; other types are ignored.
        /// </summary>
        public void PhotoHighPriorityDownload()
        {
            if (FileStorageModel.FileType == FileStorageType.Image)
            {
                if (DownloadStatus != DownloadStatus.Downloading)
                {
                    CancellationTokenSource = new CancellationTokenSource();
                    CancellationToken = CancellationTokenSource.Token;
                }
                
                PhotoDownloadManager.Instance.HighPriorityEnqueue(this);
            }
        }
        
        public void Cancel()
        {
            CancellationTokenSource.Cancel();
        }
        /// <summary>
        /// A file counts as present only when its ID is in the cached download list and
        /// DownloadService also finds it on disk. If the list has the ID but the file is gone, the
        /// ID is removed, the list is stored back and the status reset to None. A null list or null
        /// FileIDs gives false.
        /// </summary>
        private async Task<bool> FileExists() 
        {
            DownloadFileList downloadFileList = await CacheManager.Instance.GetDownloadFileList();
            if (downloadFileList?.FileIDs?.Contains(FileStorageModel.ID) ?? false)
            {
                if (DownloadService.FileExists(this)) 
                {
                    return true;
                }
                else 
                {
                    downloadFileList.FileIDs.Remove(FileStorageModel.ID);
                    CacheManager.Instance.SetDownloadFileList(downloadFileList);
                    DownloadStatus = DownloadStatus.None;
                }
            }
            return false;
        }
        /// <summary>
        /// Always builds a new wrapper, whereas ToExtended reuses an instance already held by a
        /// download manager.
        /// </summary>
        public static ExtendedFileStorageModel FromFileStorageModel(FileStorageModel model) 
        {
            var result = new ExtendedFileStorageModel()
            {
                FileStorageModel = model
            };
            return result;
        }
    }
}
