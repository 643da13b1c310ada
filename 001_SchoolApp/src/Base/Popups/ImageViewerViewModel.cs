/*
 * Backs a popup image viewer that pages through a list of images by index. Setting SelectedIndex
 * also sets SelectedImage, so the constructor has to assign Images first, because the index setter
 * reads it. Previous and next wrap around at the ends of the list. Back closes the top popup,
 * while save and share wrap the current image in an ExtendedFileStorageModel and hand it to
 * FileHelper.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using Mopups.Services;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.Shared.Helpers;

namespace SchoolApp.Base.Popups
{
    public class ImageViewerViewModel : PropertyChangedBase
    {
        List<FileStorageModel> _Images;
        public List<FileStorageModel> Images
        {
            get { return _Images; }
            set { SetField(ref _Images, value); }
        }

        FileStorageModel _SelectedImage;
        public FileStorageModel SelectedImage
        {
            get { return _SelectedImage; }
            set { SetField(ref _SelectedImage, value); }
        }

        int _SelectedIndex;
        public int SelectedIndex
        {
            get { return _SelectedIndex; }
            set
            {
                SetField(ref _SelectedIndex, value);
                // An index at or beyond the count clears SelectedImage instead of indexing the
                // list.
                if (Images.Count > SelectedIndex)
                    SelectedImage = Images[SelectedIndex];
                else
                    SelectedImage = null;
            }
        }

        bool _HasManyItems;
        public bool HasManyItems
        {
            get { return _HasManyItems; }
            set { SetField(ref _HasManyItems, value); }
        }



        public ImageViewerViewModel(List<FileStorageModel> images, int selectedIndex)
        {
            Images = images;
            SelectedIndex = selectedIndex;
            // Computed once from the constructor's list.
            HasManyItems = images.Count > 1;
        }

        /// <summary>
        /// Each read of these properties builds a new Command instance.
        /// </summary>
        public ICommand BackCommand => new Command(OnBack);

        public ICommand PreviousImageCommand => new Command(OnPreviousImage);
        public ICommand NextImageCommand => new Command(OnNextImage);
        public ICommand SaveImageCommand => new Command(OnSaveImage);
        public ICommand ShareImageCommand => new Command(OnShareImage);


        async void OnBack()
        {
            // Pops only when at least one popup is open.
            if (MopupService.Instance.PopupStack.Any())
            {
                await MopupService.Instance.PopAsync(true);
            }
        }

        void OnPreviousImage()
        {
            // Wraps backward: with 4 images, going back from index 0 lands on index 3.
            if (SelectedIndex == 0)
                SelectedIndex = Images.Count - 1;
            else
                SelectedIndex--;
        }

        void OnNextImage()
        {
            // Wraps forward: with 4 images, going on from index 3 returns to index 0.
            if (SelectedIndex == Images.Count - 1)
                SelectedIndex = 0;
            else
                SelectedIndex++;
        }



        /// <summary>
        /// Being async void, any exception from the awaited call is not returned to a caller.
        /// </summary>
        async void OnSaveImage()
        {
            var file = SelectedImage;
            await FileHelper.DownloadFile(new ExtendedFileStorageModel
            {
                FileStorageModel = file
            });
        }

        async void OnShareImage()
        {
            var file = SelectedImage;
            await FileHelper.ShareFile(new ExtendedFileStorageModel
            {
                FileStorageModel = file
            });
        }
    }
}
