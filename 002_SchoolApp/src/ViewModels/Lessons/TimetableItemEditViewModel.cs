/*
 * Edits one lesson or other timetable entry. When the view appears, it fetches the entry and its
 * teachers from ITimetableItemService, copies the server values into TimetableItem and resolves
 * stored photo names to URLs. It then turns on change tracking so that any edit enables Save.
 * Picked or taken photos are uploaded to image storage straight away. Deleted photos are only
 * queued and are removed from storage after the server confirms a save. Images is rebuilt from
 * TimetableImages after every change, so PhotoPosition indexes both lists alike.
 */
using SchoolApp.Base.Helpers;
using SchoolApp.Base.RestService;
using SchoolApp.Base.Session;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.RestService;
using SchoolApp.Shared.Models;
using Acr.UserDialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using SchoolApp.Base.Page;
using SchoolApp.Synchronization;

namespace SchoolApp.ViewModels.Lessons
{
    public class TimetableItemEditViewModel : BasePageModel
    {
        /// <summary>
        /// Set by Init; ViewIsAppearing reads its Id and Type, so Init must run first.
        /// </summary>
        public TimetableItem TimetableItem { get; set; }

        private List<Teacher> _Teachers;
        public List<Teacher> Teachers
        {
            get { return _Teachers; }
            set
            {
                _Teachers = value;
                RaisePropertyChanged(nameof(Teachers));
            }
        }

        /// <summary>
        /// Stored name and displayable source of each current photo, kept in the same order as
        /// Images.
        /// </summary>
        public List<TimetableImage> TimetableImages { get; set; }

        private ObservableCollection<ImageSource> _Images;
        public ObservableCollection<ImageSource> Images
        {
            get { return _Images; }
            set
            {
                _Images = value;
                RaisePropertyChanged(nameof(Images));
            }
        }

        /// <summary>
        /// Index of the photo being shown; OnDeletePhoto removes the entry at this index.
        /// </summary>
        private int _PhotoPosition;
        public int PhotoPosition
        {
            get { return _PhotoPosition; }
            set
            {
                _PhotoPosition = value;
                RaisePropertyChanged(nameof(PhotoPosition));
            }
        }

        /// <summary>
        /// Last file returned by the picker or camera; each new pick overwrites it.
        /// </summary>
        private Plugin.Media.Abstractions.MediaFile file;
        /// <summary>
        /// Names queued by OnDeletePhoto for deletion from storage in OnSave.
        /// </summary>
        private List<string> ImageForRemoving = new List<string>();

        /// <summary>
        /// Callers pass either the lesson itself or TimetableItemEditInitData with the lesson and a
        /// callback for the saved model.
        /// </summary>
        public override void Init(object initData)
        {
            base.Init(initData);
            if (initData is TimetableItemEditInitData data)
            {
                TimetableItem = data.TimetableItem;
                _OnSuccessfulSave = data.OnSuccessfulSave;
            }
            else
            {
                TimetableItem = initData as TimetableItem;
            }
        }

        /// <summary>
        /// Only set when Init receives TimetableItemEditInitData; otherwise it stays null and
        /// OnSave skips the call.
        /// </summary>
        private Action<TimetableItemModel> _OnSuccessfulSave;

        public ICommand SelectPhotoCommand
        {
            get { return new Command(OnSelectPhoto); }
        }

        public ICommand TakePhotoCommand
        {
            get { return new Command(OnTakePhoto); }
        }

        public ICommand DeletePhotoCommand
        {
            get { return new Command(OnDeletePhoto); }
        }

        public async override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            // The picker and camera set this flag while they cover the page. The reload is skipped
            // then, so coming back from them does not overwrite unsaved edits and new photos.
            if (ServiceHelper.GetService<ISession>().IsExternalToolOpened)
                return;

            using (UserDialogs.Instance.Loading("Завантаження"))
            {
                PageHeaderFilterSelected = new PageHeaderFilter() { Name = "12-12" };
                // A fresh list on each load, so repeated appearances do not duplicate photos.
                TimetableImages = new List<TimetableImage>();
                var service = ServiceHelper.GetService<ITimetableItemService>();
                var result = await service.EditTimetableItem(TimetableItem.Id, TimetableItem.Type);

                var timetableModel = result.Content;
                // When the server sends no item, the caller's values stay, no photos are shown,
                // and teachers are still loaded.
                if (timetableModel.TimetableItemModel != null)
                {
                    TimetableItem.Date = timetableModel.TimetableItemModel.Date;
                    TimetableItem.Id = timetableModel.TimetableItemModel.TimetableID;
                    TimetableItem.Notes = timetableModel.TimetableItemModel.Notes;
                    TimetableItem.Pupils = timetableModel.TimetableItemModel.Pupils.Select(x => new TimetableItemPupil
                    {
                        FullName = x.FullName,
                        IsPresent = x.IsPresent,
                        PupilId = x.PupilID,
                        Mark = x.Mark,
                        Homework = x.Homework
                    }).ToList();
                    TimetableItem.TeacherId = timetableModel.TimetableItemModel.TeacherID;
                    TimetableItem.Topic = timetableModel.TimetableItemModel.Topic;

                    // Names are resolved one after another. A name without a URL is not added to
                    // TimetableImages, so it is also missing from the ImageList that OnSave sends.
                    foreach (var imageName in timetableModel.TimetableItemModel.ImageList.Select(x => x.Name))
                    {
                        var storeHelper = new StoreImagesHelper();
                        // Lessons use the Photo storage type and all other types use Home; every
                        // storage call here makes the same choice.
                        var url = await storeHelper.GetImageURL(TimetableItem.Type == TimetableType.Lesson ? StoreImageType.Photo : StoreImageType.Home, TimetableItem.Id.ToString(), imageName);
                        if (!string.IsNullOrEmpty(url))
                        {
                            var imageSource = ImageSource.FromUri(new Uri(url));
                            TimetableImages.Add(new TimetableImage() { Image = imageSource, Name = imageName });
                        }
                    }
                }

                Teachers = timetableModel.Teachers.Select(x => new Teacher
                {
                    FullName = x.FullName,
                    Id = x.ID
                }).ToList();

                // A saved TeacherId is matched by id, giving null if that teacher is not in the
                // list. Otherwise the first teacher is used, or null when the list is empty. For
                // example, TeacherId 0 with teachers [A, B] picks A.
                if (TimetableItem.TeacherId > 0 && Teachers != null)
                    TimetableItem.Teacher = Teachers.FirstOrDefault(x => x.Id == TimetableItem.TeacherId);
                else
                    TimetableItem.Teacher = Teachers.Any() ? Teachers[0] : null;

                // Turned on after all loaded values, including Teacher, are in place. From here
                // on, each change to the lesson or any of its pupils sets IsSaveEnabled through
                // OnChanged.
                TimetableItem.TrackChanges = true;
                TimetableItem.OnChanged = () =>
                {
                    IsSaveEnabled = true;
                };
                TimetableItem.Pupils.ForEach(x =>
                {
                    x.TrackChanges = true;
                    x.OnChanged = () =>
                    {
                        IsSaveEnabled = true;
                    };
                });

                Images = new ObservableCollection<ImageSource>(TimetableImages.Select(x => x.Image));
            }
        }

        protected async override void OnSave()
        {
            // The loading dialog covers validation, the save and the storage deletions, and is
            // disposed on every path out of the block.
            using (UserDialogs.Instance.Loading("Збереження"))
            {
                var validate = TimetableItem.Validate();
                if (validate.Result)
                {
                    // UserID comes from the signed-in account and is null when there is none.
                    var teacherID = AccountManager.Instance.CurrentUser?.ID;

                    // ImageList carries only the photos still in TimetableImages, so photos
                    // deleted on this page are left out.
                    var model = new TimetableItemModel()
                    {
                        TimetableID = TimetableItem.Id,
                        Date = TimetableItem.Date,
                        Notes = TimetableItem.Notes,
                        Pupils = TimetableItem.Pupils.Select(x => new TimetablePupilModel
                        {
                            IsPresent = x.IsPresent,
                            PupilID = x.PupilId,
                            Mark = x.Mark,
                            Homework = x.Homework
                        }).ToList(),
                        Topic = TimetableItem.Topic,
                        Type = TimetableItem.Type,
                        UserID = teacherID,
                        ImageList = TimetableImages.Select(x => new Shared.Helpers.FileStorageModel { Name = x.Name }).ToList()
                };

                    var response = await ServiceHelper.GetService<ITimetableItemService>().SaveTimetableItem(model);

                    // A save the server did not confirm keeps the page, its edits and the removed
                    // photos in storage.
                    if (response?.Content != true)
                        return;

                    // Stored images are deleted only after the save, so removed photos stay in
                    // storage until the teacher saves.
                    foreach (var img in ImageForRemoving)
                    {
                        // Each deletion is awaited in turn, using the same storage type choice as
                        // the upload.
                        await new StoreImagesHelper().DeleteImage(TimetableItem.Type == TimetableType.Lesson ? StoreImageType.Photo : StoreImageType.Home, TimetableItem.Id.ToString(), img);
                    }

                    // The callback receives the model that was just sent, before navigation goes
                    // back.
                    _OnSuccessfulSave?.Invoke(model);
                    await PageNavigation.BackAsync();
                }
                else
                {
                    // On a validation failure the page stays open with its edits, and nothing is
                    // sent.
                    ShowValidationError(validate.Message);
                }
            }
        }

        /// <summary>
        /// Initializes the media plugin, then lets the user pick a small photo and uploads it at
        /// once. A cancelled pick returns null and ends without changes. The finally block always
        /// resets the external-tool flag and IsBusy.
        /// </summary>
        private async void OnSelectPhoto()
        {
            await Plugin.Media.CrossMedia.Current.Initialize();

            try
            {
                IsBusy = true;
                if (!Plugin.Media.CrossMedia.Current.IsPickPhotoSupported)
                {
                    await DisplayAlert("Фото не підтримуються", ":( Не надано прав на фото.", "OK");
                    return;
                }
                ServiceHelper.GetService<ISession>().IsExternalToolOpened = true;

                file = await Plugin.Media.CrossMedia.Current.PickPhotoAsync(new Plugin.Media.Abstractions.PickMediaOptions
                {
                    PhotoSize = Plugin.Media.Abstractions.PhotoSize.Small
                });

                if (file == null)
                    return;

                var url = "";
                // The storage name is the current UTC tick count, so each upload gets a new name.
                string name = DateTime.UtcNow.Ticks.ToString();
                // The photo is stored before any save, so leaving without saving leaves the upload
                // in storage.
                url = await new StoreImagesHelper().StoreImage(file.GetStream(), TimetableItem.Type == TimetableType.Lesson ? StoreImageType.Photo : StoreImageType.Home, TimetableItem.Id.ToString(), name);
                if (!string.IsNullOrEmpty(url))
                {
                    var imageSource = ImageSource.FromUri(new Uri(url));
                    TimetableImages.Add(new TimetableImage() { Image = imageSource, Name = name });
                    // Rebuilding the whole collection, rather than adding one item, keeps Images
                    // in step with TimetableImages.
                    Images = new ObservableCollection<ImageSource>(TimetableImages.Select(x => x.Image));
                }
                // Save is enabled even when the upload returned no URL.
                IsSaveEnabled = true;
            }
            catch (Exception ex)
            {
                // Any failure ends the command silently; the finally block still runs.
                return;
            }
            finally
            {
                ServiceHelper.GetService<ISession>().IsExternalToolOpened = false;
                IsBusy = false;
            }
        }

        /// <summary>
        /// Same flow as OnSelectPhoto, but with the camera, which must be both available and
        /// supported. The file name on the device and the storage name are taken from separate tick
        /// reads.
        /// </summary>
        private async void OnTakePhoto()
        {
            await Plugin.Media.CrossMedia.Current.Initialize();

            try
            {
                IsBusy = true;
                if (!Plugin.Media.CrossMedia.Current.IsCameraAvailable || !Plugin.Media.CrossMedia.Current.IsTakePhotoSupported)
                {
                    await DisplayAlert("Нема камери", ":( Немає доступної камери.", "OK");
                    return;
                }
                ServiceHelper.GetService<ISession>().IsExternalToolOpened = true;

                file = await Plugin.Media.CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
                {
                    PhotoSize = Plugin.Media.Abstractions.PhotoSize.Small,
                    Directory = "School",
                    Name = $"{DateTime.UtcNow.Ticks}.jpg"
                });

                if (file == null)
                    return;

                var url = "";
                string name = DateTime.UtcNow.Ticks.ToString();
                url = await new StoreImagesHelper().StoreImage(file.GetStream(), TimetableItem.Type == TimetableType.Lesson ? StoreImageType.Photo : StoreImageType.Home, TimetableItem.Id.ToString(), name);
                if (!string.IsNullOrEmpty(url))
                {
                    var imageSource = ImageSource.FromUri(new Uri(url));
                    TimetableImages.Add(new TimetableImage() { Image = imageSource, Name = name });
                    Images = new ObservableCollection<ImageSource>(TimetableImages.Select(x => x.Image));
                }
                IsSaveEnabled = true;
            }
            catch (Exception ex)
            {
                return;
            }
            finally
            {
                ServiceHelper.GetService<ISession>().IsExternalToolOpened = false;
                IsBusy = false;
            }
        }

        /// <summary>
        /// Removes the photo at PhotoPosition from the lists and queues its name for deletion on
        /// save. An index outside the list, for example on an empty list, throws before anything
        /// changes and is swallowed.
        /// </summary>
        private void OnDeletePhoto()
        {
            try
            {
                IsBusy = true;
                var img = TimetableImages[PhotoPosition];
                ImageForRemoving.Add(img.Name);
                TimetableImages.RemoveAt(PhotoPosition);
                Images = new ObservableCollection<ImageSource>(TimetableImages.Select(x => x.Image));
                IsSaveEnabled = true;
            }
            catch (Exception ex)
            {
                return;
            }
            finally
            {
                IsBusy = false;
            }
        }
    }

    /// <summary>
    /// Pairs the stored file name, which is what is saved and deleted, with the source used for
    /// display.
    /// </summary>
    public class TimetableImage
    {
        public string Name { get; set; }

        public ImageSource Image { get; set; }
    }
}
