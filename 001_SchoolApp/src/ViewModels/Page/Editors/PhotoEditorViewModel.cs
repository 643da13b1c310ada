/*
 * Manages a set of stored images for one record, filled from the device gallery or the camera.
 * Init copies the caller's images and settings from PhotoEditorInitData and sizes the tiles from
 * the screen width. Gallery picks and camera shots both end in a ProcessPhoto overload, which
 * uploads the content through StoreAzureHelper and appends the returned model to Images; delete
 * removes an entry. Changes to the collection enable saving, and OnSave passes a copy of the list
 * to the caller's callback and navigates back. ShowAddButton is recomputed after each successful
 * add and each delete, using the same one-file rule as Init.
 */
using SchoolApp.Base.Page;
using SchoolApp.Base.ViewModels;
using SchoolApp.Resx;
using SchoolApp.Shared.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using SchoolApp.Shared;
using SchoolApp.Base.MediaHandlers.Photo;
using Sentry;
using SchoolApp.Base.Helpers;
using Microsoft.Maui.Controls;
using NativeMedia;

namespace SchoolApp.ViewModels.Page.Editors
{
    public class PhotoEditorViewModel : BasePageModel
    {
        #region  Fileds

        /// <summary>
        /// Callback supplied by the opener of the page; it receives the final image list on save.
        /// </summary>
        private Action<List<FileStorageModel>> _ApplyAction { get; set; }

        private int _ID { get; set; }

        /// <summary>
        /// Limits a gallery pick to a single item and hides the add button once one image is
        /// present.
        /// </summary>
        private bool _OneFileAllowed { get; set; }

        private StoreFileType _StoreFileType { get; set; }

        private bool _ShowAddButton;
        private string _HeaderText;
        /// <summary>
        /// Tile size bound by the view, set once in Init from the screen width.
        /// </summary>
        private double _Width;
        private double _Height;
        private ObservableCollection<FileStorageModel> _Images;

        #endregion

        #region Properties

        public ICommand SelectPhotoCommand => new Command(OnSelectPhoto);

        public ICommand TakePhotoCommand => new Command(OnTakePhoto);

        public ICommand DeletePhotoCommand => new Command<FileStorageModel>(OnDeletePhoto);


        public bool ShowAddButton
        {
            get => _ShowAddButton;
            set
            {
                _ShowAddButton = value;
                RaisePropertyChanged(nameof(ShowAddButton));
            }
        }

        public string HeaderText
        {
            get => _HeaderText;
            set
            {
                _HeaderText = value;
                RaisePropertyChanged(nameof(HeaderText));
            }
        }

        public double Width
        {
            get => _Width;
            set
            {
                _Width = value;
                RaisePropertyChanged(nameof(Width));
            }
        }

        public double Height
        {
            get => _Height;
            set
            {
                _Height = value;
                RaisePropertyChanged(nameof(Height));
            }
        }

        public ObservableCollection<FileStorageModel> Images
        {
            get => _Images;
            set
            {
                _Images = value;
                RaisePropertyChanged(nameof(Images));
            }
        }
        #endregion

        #region  Methodes

        public override void Init(object initData)
        {
            base.Init(initData);

            if (initData is PhotoEditorInitData editorData)
            {
                // Fits two tiles per row with 16 units taken off each, and height adds a sixth of
                // the screen width. For a 360-wide screen, Width = 180 - 16 = 164 and Height = 164
                // + 60 = 224.
                Width = App.ScreenWidth / 2 - 16;
                Height = Width + (App.ScreenWidth / 6);
                _ApplyAction = editorData.ApplyAction;
                _ID = editorData.ID;
                _OneFileAllowed = editorData.OneFileAllowed;
                _StoreFileType = editorData.StoreFileType;
                HeaderText = editorData.HeaderText;
                // Copies the incoming list so edits stay local until save; a null list becomes an
                // empty collection.
                Images = new ObservableCollection<FileStorageModel>(editorData.Images ?? new List<FileStorageModel>());

                // Hidden only when one file is allowed and exactly one image is present; otherwise
                // shown.
                if (_OneFileAllowed && Images.Count == 1)
                    ShowAddButton = false;
                else
                    ShowAddButton = true;

                // Any add or remove on this collection enables the save button.
                Images.CollectionChanged += (s, e) =>
                {
                    IsSaveButtonEnabled = true;
                };
            }
        }

        protected override async void OnSave()
        {
            using (new BusyViewModelHelper())
            {
                // A snapshot list is passed, so later changes to Images do not reach the caller's
                // copy.
                _ApplyAction.Invoke(Images.ToList());
            }
            IsSaveButtonEnabled = false;
            await PageNavigation.BackAsync();
        }

        private async void OnSelectPhoto()
        {
            try
            {
                // Exceptions escaping the gallery flow are captured here, because an async void
                // handler has no caller to observe them.
                await SelectPhotoWithMediaGallery();
            }
            catch (Exception ex)
            {
                SentrySdk.CaptureException(ex);
            }
        }



        private async void OnTakePhoto()
        {
            try
            {
                // The handler calls back with the captured image, and the busy indicator covers
                // only the upload inside the callback, not the camera screen.
                await ServiceHelper.GetService<IPhotoHandler>().TakePhoto(async (image) =>
                {

                    using (new BusyViewModelHelper())
                    {
                        await ProcessPhoto(image);
                    }
                });
            }
            catch (Exception ex)
            {
                SentrySdk.CaptureException(ex);
            }
        }

        /// <summary>
        /// Camera path: uploads the PhotoModel's stream together with its path, then appends the
        /// stored model. Errors are captured and swallowed.
        /// </summary>
        private async Task ProcessPhoto(PhotoModel image)
        {
            try
            {
                var result = await new StoreAzureHelper(SchoolHelper.SchoolId.GetValueOrDefault()).StoreImageStream(_ID, image.File, _StoreFileType, image.Path);

                if (result != null)
                {
                    // Recreates the collection if it is missing, so Add below has a target.
                    if (Images == null)
                    {
                        Images = new ObservableCollection<FileStorageModel>();
                    }
                    Images.Add(result);

                    if (_OneFileAllowed && Images.Count == 1)
                        ShowAddButton = false;
                    else
                        ShowAddButton = true;
                }
            }
            catch (Exception ex)
            {
                SentrySdk.CaptureException(ex);
            }
        }

        private void OnDeletePhoto(FileStorageModel model)
        {
            if (model != null)
            {
                // Removing fires CollectionChanged, which enables save.
                Images.Remove(model);

                if (_OneFileAllowed && Images.Count == 1)
                    ShowAddButton = false;
                else
                    ShowAddButton = true;
            }
        }

        /// <summary>
        /// Opens the gallery picker, then uploads the chosen items one after another under a single
        /// busy scope. If the pick is cancelled or fails, the error is captured and photos stays
        /// null, so nothing is uploaded.
        /// </summary>
        private async Task SelectPhotoWithMediaGallery()
        {
            var cts = new CancellationTokenSource();
            IMediaFile[] photos = null;

            try
            {
                // The pick is cancelled automatically if it is still open after five minutes.
                cts.CancelAfter(TimeSpan.FromMinutes(5));
                // Allows at most 1 item when one file is allowed and up to 20 otherwise; both
                // images and videos are offered.
                var mediaProvider = MediaGallery.PickAsync(new MediaPickRequest(_OneFileAllowed ? 1 : 20, MediaFileType.Image, MediaFileType.Video)
                {
                    PresentationSourceBounds = Rectangle.Empty,
                    UseCreateChooser = true,
                    Title = "Select"
                }, cts.Token);
                // A null result or a null Files list leaves photos null.
                photos = (await mediaProvider)?.Files?.ToArray();
            }
            catch (OperationCanceledException ocex)
            {
                SentrySdk.CaptureException(ocex);
            }
            catch (Exception ex)
            {
                SentrySdk.CaptureException(ex);
            }
            finally
            {
                // The token source is disposed whether or not the pick succeeded.
                cts.Dispose();
            }

            if (photos != null)
            {
                using (new BusyViewModelHelper())
                {
                    foreach (var file in photos)
                    {
                        // Each upload is awaited before the next starts, so successful uploads are
                        // appended in pick order.
                        await ProcessPhoto(file);
                    }
                }
            }
        }

        /// <summary>
        /// Gallery path: takes the extension and a file name (passing "Img" to GetFileName) from
        /// the media file, uploads the stream with the ID as a string and appends the result. The
        /// stream is released by using and the media file in finally, even when the upload throws.
        /// </summary>
        private async Task ProcessPhoto(IMediaFile file)
        {
            try
            {
                var extension = file.GetExtension();
                var fileName = file.GetFileName("Img");

                using (var stream = await file.OpenReadAsync())
                {
                    var result = await new StoreAzureHelper(SchoolHelper.SchoolId.GetValueOrDefault()).
                        StoreImageStream(_ID.ToString(), stream, _StoreFileType, fileName, extension);

                    if (result != null)
                    {
                        if (Images == null)
                        {
                            Images = new ObservableCollection<FileStorageModel>();
                        }
                        Images.Add(result);

                        if (_OneFileAllowed && Images.Count == 1)
                            ShowAddButton = false;
                        else
                            ShowAddButton = true;
                    }
                }
            }
            catch (Exception ex)
            {
                SentrySdk.CaptureException(ex);
            }
            finally
            {
                file.Dispose();
            }
        }

        #endregion
    }

    /// <summary>
    /// Parameters read by Init; ApplyAction receives the edited image list when the user saves.
    /// </summary>
    public class PhotoEditorInitData
    {
        public int ID { get; set; }
        public string HeaderText { get; set; }
        public List<FileStorageModel> Images { get; set; }
        public StoreFileType StoreFileType { get; set; }
        public System.Action<List<FileStorageModel>> ApplyAction { get; set; }
        public bool OneFileAllowed { get; set; }
    }
}
