/*
 * Init takes a LessonHomeworkInitialModel and builds an editable copy of its homework, the
 * teacher's attachments and, only while the homework is not Done, three top-menu actions for
 * adding the pupil's own files. Each photo taken or picked, and each file chosen, is uploaded at
 * once through StoreAzureHelper, and the returned FileStorageModel is appended to the copy's
 * Files. Saving packs the copy into a TimetableHomeworkModel and picks the service call from the
 * lesson type. On a confirmed save the copy goes back through ApplyAction and the page closes;
 * otherwise a toast appears and the edits stay for another try.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using Sentry;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.MediaHandlers.Photo;
using SchoolApp.Base.Page;
using SchoolApp.Base.Popups;
using SchoolApp.Base.RestService;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.Resx;
using SchoolApp.RestService;
using SchoolApp.Shared.Helpers;
using SchoolApp.Shared.Models;

namespace SchoolApp.Pages.Lessons
{
    /// <summary>
    /// Navigation payload for the homework answer page. ApplyAction receives the saved homework so
    /// the calling screen can update itself without reloading.
    /// </summary>
    public class LessonHomeworkInitialModel
    {
        /// <summary>
        /// Invoked only after the server confirms the save, and with the edited copy rather than
        /// the homework passed in; it may be left null.
        /// </summary>
        public Action<TimetableItemHomework> ApplyAction { get; set; }

        public TimetableItemHomework ItemHomework { get; set; }

        public LessonType LessonType { get; set; }

        /// <summary>
        /// Passed to the workshop and class-lesson save calls only; online lessons are saved
        /// without it.
        /// </summary>
        public int TimetableID { get; set; }

        /// <summary>
        /// Like TimetableID, it reaches only the workshop and class-lesson save calls.
        /// </summary>
        public bool IsLastHomework { get; set; }
    }

    /// <summary>
    /// The pupil's answer to one homework: shows the task with its photos and files, and lets the
    /// pupil write an answer and attach files until the homework is done. Attachments are uploaded
    /// as soon as they are picked; the answer is sent on Save.
    /// </summary>
    public class LessonHomeworkAnswerViewModel : BasePageModel
    {
        /// <summary>
        /// Null when Init received no payload or another type; saving then does nothing, and
        /// uploads are filed as class-lesson files.
        /// </summary>
        private LessonHomeworkInitialModel _InitialModel;

        private TimetableItemHomework _ItemHomework;
        public TimetableItemHomework ItemHomework
        {
            get { return _ItemHomework; }
            set
            {
                _ItemHomework = value;
                RaisePropertyChanged(nameof(ItemHomework));
            }
        }

        private AttachmentsModel _HomeworkAttachments;
        /// <summary>
        /// The teacher's photos and files of the task.
        /// </summary>
        public AttachmentsModel HomeworkAttachments
        {
            get { return _HomeworkAttachments; }
            set
            {
                _HomeworkAttachments = value;
                RaisePropertyChanged(nameof(HomeworkAttachments));
            }
        }

        private bool _AllowEdit;
        /// <summary>
        /// A homework marked done can no longer be answered.
        /// </summary>
        public bool AllowEdit
        {
            get { return _AllowEdit; }
            set
            {
                _AllowEdit = value;
                RaisePropertyChanged(nameof(AllowEdit));
            }
        }

        public string HeaderText => ResourceStrings.Homework;

        /// <summary>
        /// Sized so about five thumbnails fit across the screen width.
        /// </summary>
        public double ItemHeight => App.ScreenWidth / 5;

        public int ItemHomeworkItemIndex { get; set; }

        public ICommand ShowHomeworkPhotoCommand => new Command<ExtendedFileStorageModel>(async (photo) => await OnShowHomeworkPhoto(photo));

        public ICommand ShowHomeworkFileCommand => new Command<object>(async (file) => await OnShowHomeworkFile(file));

        public ICommand SaveCommand => new Command(async () => await OnSaveAnswer());

        public override void Init(object initData)
        {
            base.Init(initData);

            _InitialModel = initData as LessonHomeworkInitialModel;
            // With no homework, every copied field falls back to null, zero, the default status or
            // an empty Files list.
            var homework = _InitialModel?.ItemHomework;

            // The answer is edited on a copy, so leaving without saving keeps the caller's
            // homework unchanged.
            ItemHomework = new TimetableItemHomework
            {
                Homework = homework?.Homework,
                HomeworkAnswer = homework?.HomeworkAnswer,
                Files = homework?.Files?.ToList() ?? new List<FileStorageModel>(),
                TimetablePupilID = homework?.TimetablePupilID ?? 0,
                CourseLessonURL = homework?.CourseLessonURL,
                CourseLessonFiles = homework?.CourseLessonFiles,
                HomeworkStatus = homework?.HomeworkStatus ?? default,
                HomeworkImages = homework?.HomeworkImages,
                HomeworkFiles = homework?.HomeworkFiles
            };

            // These collections hold the teacher's material only; the pupil's uploads go to
            // ItemHomework.Files and never appear here.
            HomeworkAttachments = new AttachmentsModel
            {
                Photos = new ObservableCollection<ExtendedFileStorageModel>(homework?.HomeworkImages.ToExtendedList() ?? new List<ExtendedFileStorageModel>()),
                Files = new ObservableCollection<ExtendedFileStorageModel>(homework?.HomeworkFiles.ToExtendedList() ?? new List<ExtendedFileStorageModel>())
            };

            // For example, a homework with status Done gets AllowEdit false, so it gets no
            // top-menu actions and OnSaveAnswer returns at once.
            AllowEdit = ItemHomework.HomeworkStatus != HomeworkStatus.Done;

            if (AllowEdit)
            {
                // The three entries take a photo, pick photos from the gallery and pick a file, in
                // that order.
                TopMenuCommands = new List<TopMenuCommand>()
                {
                    new TopMenuCommand("\uF030", new Command(OnTakePhoto)),
                    new TopMenuCommand("\uF302", new Command(async () => await OnAddPhoto())),
                    new TopMenuCommand("\uF15B", new Command(OnAddFile)),
                };
            }
        }

        async Task OnShowHomeworkPhoto(ExtendedFileStorageModel model)
        {
            try
            {
                // The viewer gets the whole photo list and the tapped photo's position.
                var list = HomeworkAttachments.Photos.Select(x => x.FileStorageModel).ToList();
                // If the tapped photo is null or its ID is not in the list, FirstOrDefault gives
                // null and IndexOf gives -1, which is passed to the viewer unchanged.
                var index = list.IndexOf(list.FirstOrDefault(x => x.ID == model?.FileStorageModel?.ID));

                await PopupPageNavigation.NavigateAsync<ImageViewerPopupPage>(new ImageViewerPopupPage(new ImageViewerViewModel(list, index)));
            }
            catch (Exception ex)
            {
                // Errors are sent to Sentry and otherwise ignored, so the user sees no message.
                SentrySdk.CaptureException(ex);
            }
        }

        /// <summary>
        /// Opens the tapped file; the parameter may be the file itself or its index in the list.
        /// </summary>
        async Task OnShowHomeworkFile(object parameter)
        {
            var file = parameter as ExtendedFileStorageModel;
            // For example, the value 2 with three files opens the third file; an index out of
            // range or any other parameter type opens nothing.
            if (file == null && parameter is int index && index >= 0 && index < HomeworkAttachments.Files.Count)
                file = HomeworkAttachments.Files[index];

            if (file?.FileStorageModel != null)
                await RestServiceClient.OpenFileAsync(file.FileStorageModel.StorageURL);
        }

        async void OnTakePhoto()
        {
            // The busy indicator covers only the upload inside the callback, not the time the
            // camera is open.
            await ServiceHelper.GetService<IPhotoHandler>().TakePhoto(this, async (image) =>
            {
                // A null image, such as a cancelled capture, does nothing.
                if (image != null)
                {
                    using (new BusyViewModelHelper())
                    {
                        await StorePhoto(image);
                    }
                }
            });
        }

        async Task OnAddPhoto()
        {
            await ServiceHelper.GetService<IPhotoHandler>().SelectPhoto(this, async (images) =>
            {
                if (images != null && images.Any())
                {
                    using (new BusyViewModelHelper())
                    {
                        // Photos are uploaded one after another in pick order; StorePhoto catches
                        // its own errors, so one failed upload does not stop the rest.
                        foreach (var image in images)
                        {
                            await StorePhoto(image);
                        }
                    }
                }
            });
        }

        async void OnAddFile()
        {
            try
            {
                FileResult result = await FilePicker.PickAsync(new PickOptions
                {
                    PickerTitle = ResourceStrings.SelectAFileToImport,
                });

                // A cancelled pick gives a null result and nothing is uploaded.
                if (result != null)
                {
                    using (new BusyViewModelHelper())
                    {
                        // A missing SchoolId becomes 0 through GetValueOrDefault; the upload is
                        // filed under the pupil's timetable entry and the file type chosen from
                        // the lesson type.
                        var file = await new StoreAzureHelper(SchoolHelper.SchoolId.GetValueOrDefault()).StoreStreamWithName(ItemHomework.TimetablePupilID, await result.OpenReadAsync(), GetStoreFileType(), result.FileName);
                        AddFile(file);
                    }
                }
            }
            catch (Exception ex)
            {
                SentrySdk.CaptureException(ex);
            }
        }

        async Task StorePhoto(PhotoModel image)
        {
            try
            {
                var file = await new StoreAzureHelper(SchoolHelper.SchoolId.GetValueOrDefault()).StoreImageStream(ItemHomework.TimetablePupilID, image.File, GetStoreFileType(), image.Path);
                // AddFile ignores a null result, so a failed store adds no entry.
                AddFile(file);
            }
            catch (Exception ex)
            {
                SentrySdk.CaptureException(ex);
            }
        }

        /// <summary>
        /// Appends through a copy, so the Files setter raises change notification.
        /// </summary>
        void AddFile(FileStorageModel file)
        {
            if (file == null)
                return;

            // A null Files list starts a new list, so the first upload still lands.
            var files = ItemHomework.Files?.ToList() ?? new List<FileStorageModel>();
            files.Add(file);
            ItemHomework.Files = files;
        }

        StoreFileType GetStoreFileType()
        {
            // Only Workshops gets the workshop file type; Online and every other lesson type use
            // the class-lesson type.
            return _InitialModel?.LessonType == LessonType.Workshops ? StoreFileType.WorkshopTimetablePupil_File : StoreFileType.ClassLessonTimetablePupil_File;
        }

        /// <summary>
        /// Sends the answer by the kind of lesson; only a save the server confirms is handed back
        /// to the caller, and the page then closes.
        /// </summary>
        async Task OnSaveAnswer()
        {
            if (_InitialModel == null || !AllowEdit)
                return;

            using (new BusyViewModelHelper())
            {
                // HomeworkAnswerFiles carries every file on the copy, the ones it started with
                // plus any uploaded on this page.
                var model = new TimetableHomeworkModel
                {
                    TimetablePupilID = ItemHomework.TimetablePupilID,
                    Homework = ItemHomework.Homework,
                    HomeworkAnswer = ItemHomework.HomeworkAnswer,
                    HomeworkAnswerFiles = ItemHomework.Files,
                    HomeworkStatus = ItemHomework.HomeworkStatus
                };

                var service = ServiceHelper.GetService<ITimetableItemService>();
                ExchangeResult<bool> result;
                // Online lessons go to the course save, Workshops to the workshop save, and every
                // other type to the class-lesson save.
                if (_InitialModel.LessonType == LessonType.Online)
                    result = await service.SaveTimetableCourseHomework(model);
                else if (_InitialModel.LessonType == LessonType.Workshops)
                    result = await service.SaveWorkshopTimetableHomework(model, _InitialModel.TimetableID, _InitialModel.IsLastHomework);
                else
                    result = await service.SaveTimetableHomework(model, _InitialModel.TimetableID, _InitialModel.IsLastHomework);

                // A null result, or Content that is false or null, counts as failure; the page
                // stays open with the edits intact.
                if (result?.Content == true)
                {
                    // The copy's status is updated before it is handed to ApplyAction, so the
                    // caller receives it with the new status.
                    ItemHomework.UpdateStatus();
                    _InitialModel.ApplyAction?.Invoke(ItemHomework);
                    await PageNavigation.BackAsync();
                }
                else
                {
                    UserDialogs.Instance.Toast(ResourceStrings.UnableToSavePleaseTryAgain, TimeSpan.FromSeconds(Base.Session.Session.USERDIALOGS_TOAST_DURATION));
                }
            }
        }
    }
}
