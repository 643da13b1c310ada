using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using Mopups.Services;
using Sentry;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.MediaHandlers.Photo;
using SchoolApp.Base.ViewModels;
using SchoolApp.Shared.Helpers;

namespace SchoolApp.Base.Popups
{
    /// <summary>
    /// View model for the profile photo popup: shows the current photo, lets the user pick one
    /// from the gallery or take one with the camera, stores it and hands the stored file to the
    /// caller, which saves it on the profile.
    /// </summary>
    public class PhotoSelectorViewModel : PropertyChangedBase
    {
        private readonly string _EntityID;
        private readonly Action<FileStorageModel> _OnPhotoSaved;
        private ImageSource _Photo;

        /// <summary>
        /// entityID keys the stored photo, e.g. the user ID or "pupil42".
        /// </summary>
        public PhotoSelectorViewModel(string entityID, ImageSource photo, Action<FileStorageModel> onPhotoSaved)
        {
            _EntityID = entityID;
            _OnPhotoSaved = onPhotoSaved;
            Photo = photo;
        }

        public ImageSource Photo
        {
            get => _Photo;
            set => SetField(ref _Photo, value);
        }

        public ICommand SelectPhotoCommand => new Command(async () =>
        {
            try
            {
                await ServiceHelper.GetService<IPhotoHandler>().SelectPhoto(async (images) =>
                {
                    // Only the first selected image is used.
                    if (images != null && images.Any())
                        await ProcessPhoto(images.First());
                }, false);
            }
            catch (Exception ex)
            {
                SentrySdk.CaptureException(ex);
            }
        });

        public ICommand TakePhotoCommand => new Command(async () =>
        {
            try
            {
                await ServiceHelper.GetService<IPhotoHandler>().TakePhoto(async (image) =>
                {
                    if (image != null)
                        await ProcessPhoto(image);
                });
            }
            catch (Exception ex)
            {
                SentrySdk.CaptureException(ex);
            }
        });

        public ICommand CloseCommand => new Command(async () => await Close());

        /// <summary>
        /// Stores the photo; only a stored photo is shown and passed on, and the popup then closes.
        /// </summary>
        private async Task ProcessPhoto(PhotoModel image)
        {
            try
            {
                FileStorageModel storageModel;
                using (new BusyViewModelHelper())
                {
                    storageModel = await new StoreAzureHelper(SchoolHelper.SchoolId.GetValueOrDefault()).StoreImageStream(_EntityID, image.File, StoreFileType.User_Photo, image.Path);
                }

                if (storageModel != null)
                {
                    storageModel.PreviewStorageURL = storageModel.PreviewStorageURL ?? storageModel.StorageURL;
                    Photo = ImageSource.FromUri(new Uri(storageModel.StorageURL));
                    await Close();
                    _OnPhotoSaved?.Invoke(storageModel);
                }
            }
            catch (Exception ex)
            {
                SentrySdk.CaptureException(ex);
            }
        }

        private async Task Close()
        {
            if (MopupService.Instance.PopupStack.Any())
            {
                await MopupService.Instance.PopAsync(true);
            }
        }
    }
}
