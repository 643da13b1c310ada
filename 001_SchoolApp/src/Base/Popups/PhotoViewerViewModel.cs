/*
 * View model for a photo viewer popup that holds a list of images and an index into it. Setting
 * the index picks the displayed image, and the previous and next commands move that index around
 * the list with wrap-around. Back closes the top popup and cancels high-priority downloads. Save
 * and share pass the current image to FileHelper.
 */
using SchoolApp.Base.Helpers;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.Synchronization;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace SchoolApp.Base.Popups
{
    public class PhotoViewerViewModel : PropertyChangedBase
    {
        public PhotoViewerViewModel(List<ExtendedFileStorageModel> images, int selectedIndex)
        {
            Images = images;
            // Images must be assigned first, because the SelectedIndex setter reads Images.Count
            // and would fail while the list is still null.
            SelectedIndex = selectedIndex;
        }

        private List<ExtendedFileStorageModel> _Images;
        public List<ExtendedFileStorageModel> Images
        {
            get => _Images; set => SetField(ref _Images, value);
        }

        private ExtendedFileStorageModel _SelectedImage;
        public ExtendedFileStorageModel SelectedImage
        {
            get => _SelectedImage; set => SetField(ref _SelectedImage, value);
        }

        private int _SelectedIndex;
        public int SelectedIndex
        {
            get => _SelectedIndex;
            set
            {
                SetField(ref _SelectedIndex, value);
                // An index past the end of the list sets SelectedImage to null instead of
                // throwing. For example, with 3 images, index 3 gives null.
                if (Images.Count > SelectedIndex)
                    SelectedImage = Images[SelectedIndex];
                else
                    SelectedImage = null;
            }
        }

        /// <summary>
        /// Each read of these properties builds a new Command instance.
        /// </summary>
        public ICommand BackCommand => new Microsoft.Maui.Controls.Command(OnBack);

        public ICommand PreviousImageCommand => new Microsoft.Maui.Controls.Command(OnPreviousImage);

        public ICommand NextImageCommand => new Microsoft.Maui.Controls.Command(OnNextImage);

        public ICommand SaveImageCommand => new Microsoft.Maui.Controls.Command(OnSaveImage);

        public ICommand ShareImageCommand => new Microsoft.Maui.Controls.Command(OnShareImage);

        private async void OnBack()
        {
            // PopAsync is only called when a popup is on the stack, but the download cancel runs
            // in either case.
            if (Mopups.Services.MopupService.Instance.PopupStack.Any())
                await Mopups.Services.MopupService.Instance.PopAsync(true);
            PhotoDownloadManager.Instance.HighPriorityCancel();
        }

        private void OnPreviousImage()
        {
            // This wraps around the list. With 4 images, stepping back from index 0 goes to index
            // 3.
            if (SelectedIndex == 0)
            {
                SelectedIndex = Images.Count - 1;
            }
            else
            {
                SelectedIndex--;
            }
        }

        private void OnNextImage()
        {
            // This wraps forward. With 4 images, stepping on from index 3 returns to index 0.
            if (SelectedIndex == Images.Count - 1)
            {
                SelectedIndex = 0;
            }
            else
            {
                SelectedIndex++;
            }
        }

        private async void OnSaveImage()
        {
            await FileHelper.DownloadFile(SelectedImage);
        }

        private async void OnShareImage()
        {
            await FileHelper.ShareFile(SelectedImage);
        }
    }
}
