/*
 * Backs a popup that sends an anonymous message with a title, body and an optional photo
 * attachment, then shows a returned code that the user can copy. Picking a photo uploads it
 * through StoreAzureHelper and replaces Files with the stored file. Sending packs Message, Title
 * and Files into an AnonymousMessageModel for IMessageService. Failures in sending, uploading and
 * copying are reported to Sentry rather than shown to the user.
 */
using System;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Maui.Controls;
using SchoolApp.Base.ViewModels;
using SchoolApp.Base.Helpers;
using SchoolApp.Shared.Models;
using SchoolApp.RestService;
using Acr.UserDialogs;
using Sentry;
using SchoolApp.Resx;
using SchoolApp.Base.MediaHandlers.Photo;
using SchoolApp.Base.Session;
using Mopups.Pages;
using Mopups.Services;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using SchoolApp.Shared.Helpers;

namespace SchoolApp.Base.Popups
{
    public class SendAnonymousMessageViewModel : PropertyChangedBase
    {
        private string _Code;
        private bool _ShowCode;
        private string _Title;
        private string _Message;
        private ObservableCollection<FileStorageModel> _Files;

        /// <summary>
        /// Files starts as an empty collection so that SendCommand's ToList and UpdatePhotos' Count
        /// check have an instance to work on.
        /// </summary>
        public SendAnonymousMessageViewModel()
        {
            Files = new ObservableCollection<FileStorageModel>();
        }

        public string Code
        {
            get => _Code;
            set => SetField(ref _Code, value);
        }

        public bool ShowCode
        {
            get => _ShowCode;
            set => SetField(ref _ShowCode, value);
        }

        public string Title
        {
            get => _Title;
            set => SetField(ref _Title, value);
        }

        public string Message
        {
            get => _Message;
            set => SetField(ref _Message, value);
        }

        public ObservableCollection<FileStorageModel> Files
        {
            get => _Files;
            set => SetField(ref _Files, value);
        }

        public ICommand SendCommand => new Command(async () => 
        { 
            try
            {
            // Sending happens only when both Title and Message are non-empty; otherwise the
            // command does nothing and shows no prompt.
            if (!string.IsNullOrEmpty(this.Message) && !string.IsNullOrEmpty(this.Title))
            {
                var message = new AnonymousMessageModel
                { 
                    Message = this.Message, 
                    Title = this.Title,
                    Files = this.Files.ToList()
                };

                var response = await ServiceHelper.GetService<IMessageService>().SendAnonymousMessage(message);
                // A null response or null Content ends the command silently, with no code shown
                // and no alert.
                if (response?.Content != null)
                {
                    // If the server accepts the sender's IP address, the returned Code is stored
                    // and ShowCode is set so the view can reveal it; otherwise the user is told
                    // too many messages came from that address.
                    if (response.Content.IsOkIPAddress)
                    {
                        this.Code = response.Content.Code;
                        this.ShowCode = true;
                    }
                    else
                    {
                        await UserDialogs.Instance.AlertAsync(ResourceStrings.ManyAnonymousMessagesFromIPAddress, null, ResourceStrings.OK);
                    }
                }
            }
            }
            catch (Exception ex)
            {
                // Errors from building or sending the message are only captured to Sentry, so the
                // user sees no error message.
                SentrySdk.CaptureException(ex);
            }
        });

        public ICommand EditFileCommand => new Command(OnEditFile);
        public ICommand CopyToClipboardCommand => new Command(OnCopyToClipboard);
        public ICommand CloseCommand => new Command(async () => 
        { 
            // Popping only when the popup stack has an entry keeps PopAsync from being called when
            // no popup is open.
            if (MopupService.Instance.PopupStack.Any())
            {
                await MopupService.Instance.PopAsync(true);
            }
        });

        private async void OnEditFile()
        {
            try
            {
                await ServiceHelper.GetService<IPhotoHandler>().SelectPhoto(async (images) =>
                {
                    // An empty or null selection leaves Files unchanged, and only the first
                    // selected image is used.
                    if (images != null && images.Any())
                    {
                        using(new BusyViewModelHelper())
                        {
                            var image = images.First();
                            await ProcessPhoto(0, StoreFileType.ServiceRequestAttachment, image);
                        }
                    }
                }, false);
            }
            catch (Exception ex)
            {
                SentrySdk.CaptureException(ex);
            }
        }    

        private async Task ProcessPhoto(int id, StoreFileType storeFileType, PhotoModel image)
        {
            try
            {
                // SchoolId falls back to its type's default when it has no value; a null storage
                // result leaves the attachments unchanged.
                var storageModel = await new StoreAzureHelper(SchoolHelper.SchoolId.GetValueOrDefault()).StoreImageStream(id, image.File, storeFileType, image.Path);
                if (storageModel != null)
                {
                    UpdatePhotos(new List<FileStorageModel>() { storageModel});
                }
            }
            catch (Exception ex)
            {
                SentrySdk.CaptureException(ex);
            }
        }

        /// <summary>
        /// The given photos replace the current attachments rather than being appended, so picking
        /// again swaps out the previous photo.
        /// </summary>
        private void UpdatePhotos(List<FileStorageModel> photos)
        {
            using (new BusyViewModelHelper())
            {
                // A missing preview URL falls back to the stored file's URL. For example, a null
                // PreviewStorageURL with StorageURL "a" gives a preview URL of "a".
                photos.ForEach(x => x.PreviewStorageURL = x.PreviewStorageURL ?? x.StorageURL);

                // An empty list is replaced through the setter, which raises a property change. A
                // non-empty list keeps the same instance and is cleared and refilled, which raises
                // collection change events instead.
                if (Files.Count == 0)
                {
                    this.Files = new ObservableCollection<FileStorageModel>(photos);
                }
                else
                {
                    Files.Clear();
                    foreach (var item in photos)
                    {
                        this.Files.Add(item);
                    }
                }
            }
        }

        public async void OnCopyToClipboard()
        {
            try
            {
                // Copies whatever Code currently holds, then shows a toast whose length in seconds
                // comes from the session constant.
                await Clipboard.SetTextAsync(Code);
                UserDialogs.Instance.Toast(ResourceStrings.CopiedToClipboard, TimeSpan.FromSeconds(Session.Session.USERDIALOGS_TOAST_DURATION));
            }
            catch (Exception ex)
            {
                SentrySdk.ConfigureScope(scope =>
                {
                    // The code is attached to the Sentry scope as extra data before the exception
                    // is captured.
                    scope.SetExtra("code", Code);
                    SentrySdk.CaptureException(ex);
                });
            }
        }
    }
}
