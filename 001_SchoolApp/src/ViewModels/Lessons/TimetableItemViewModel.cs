/*
 * Shows one lesson or workshop in read-only form. Init copies the ID, type and pupil from
 * TimetableItemViewModelInitData and decides whether the teacher rating is offered. Each time the
 * view appears, ViewIsAppearing fetches the full entry, fills TimetableItem, sorts attachments
 * into photos, videos and files, and downloads the videos. The commands open the photo, video and
 * file viewers, the course lesson web page, the homework answer page and the rating popup, using
 * the state set by those two steps. Init must run before ViewIsAppearing, because the fetch relies
 * on TimetableItem.Id and PupilID set there.
 */
using Microsoft.Maui.Controls;
using Sentry;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Page;
using SchoolApp.Base.RestService;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.Resx;
using SchoolApp.Shared.Helpers;
using SchoolApp.Shared.Models;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Input;

namespace SchoolApp.ViewModels.Lessons
{
    class TimetableItemViewModel : BasePageModel
    {
        /// <summary>
        /// Kept from the init data for the rating command; _ID is not updated when the fetch later
        /// replaces TimetableItem.Id with TimetableID.
        /// </summary>
        private int _ID;
        private TimetableType _TimetableType;

        /// <summary>
        /// File list of the fetched entry, passed unchanged to the course lesson popup.
        /// </summary>
        private List<FileStorageModel> _Files;
        public TimetableItemViewString TimetableItem { get; set; }

        public int PupilID { get; set; }

        /// <summary>
        /// CourseRead right captured in Init; HasCourseData also requires course files or a course
        /// lesson.
        /// </summary>
        private bool _IsCourseEnabled;
        private bool _HasCourseData;
        public bool HasCourseData
        {
            get { return _HasCourseData; }
            set
            {
                _HasCourseData = value;
                RaisePropertyChanged(nameof(HasCourseData));
            }
        }

        private AttachmentsModel _Attachments;
        public AttachmentsModel Attachments
        {
            get { return _Attachments; }
            set
            {
                _Attachments = value;
                RaisePropertyChanged(nameof(Attachments));
            }
        }

        private bool _HasPhoto;
        public bool HasPhoto
        {
            get { return _HasPhoto; }
            set
            {
                _HasPhoto = value;
                RaisePropertyChanged(nameof(HasPhoto));
            }
        }

        private bool _HasVideo;
        public bool HasVideo
        {
            get { return _HasVideo; }
            set
            {
                _HasVideo = value;
                RaisePropertyChanged(nameof(HasVideo));
            }
        }

        private bool _HasFile;
        public bool HasFile
        {
            get { return _HasFile; }
            set
            {
                _HasFile = value;
                RaisePropertyChanged(nameof(HasFile));
            }
        }

        private double _ItemHeight;
        public double ItemHeight
        {
            get { return _ItemHeight; }
            set
            {
                _ItemHeight = value;
                RaisePropertyChanged(nameof(ItemHeight));
            }
        }

        private int _SelectedPhotoIndex;
        public int SelectedPhotoIndex
        {
            get { return _SelectedPhotoIndex; }
            set
            {
                _SelectedPhotoIndex = value;
                RaisePropertyChanged(nameof(SelectedPhotoIndex));
            }
        }

        private string _LessonHomeworkName;
        public string LessonHomeworkName
        {
            get { return _LessonHomeworkName; }
            set
            {
                _LessonHomeworkName = value;
                RaisePropertyChanged(nameof(LessonHomeworkName));
            }
        }

        private bool _IsPhotoVideoEnabled;

        public bool IsPhotoVideoEnabled { get => _IsPhotoVideoEnabled; set { _IsPhotoVideoEnabled = value; RaisePropertyChanged("IsPhotoVideoEnabled"); } }

        private bool _IsTeacherRatingVisible;

        public bool IsTeacherRatingVisible { get => _IsTeacherRatingVisible; set { _IsTeacherRatingVisible = value; RaisePropertyChanged("IsTeacherRatingVisible"); } }

        public override void Init(object initData)
        {
            // A fifth of the screen width; for example, a width of 400 gives 80.
            ItemHeight = App.ScreenWidth / 5;

            base.Init(initData);

            // initData must be TimetableItemViewModelInitData; with any other type the as cast
            // yields null and the next member access throws.
            var initParam = initData as TimetableItemViewModelInitData;
            TimetableItem = new TimetableItemViewString
            {
                Id = initParam.TimetableItem.Id,
                Type = initParam.TimetableItem.Type,
                ItemName = initParam.TimetableItem.ItemName
            };

            PupilID = initParam.PupilID;
            _ID = initParam.TimetableItem.Id;
            _TimetableType = initParam.TimetableItem.Type;
            _IsCourseEnabled = HasRight(Right.CourseRead);

            var school = ServiceHelper.GetService<Base.Session.ISession>().School;
            // A missing school or any missing settings level counts as false.
            var showLessonRating = school?.SchoolSettings?.TimetableSettings?.ShowTeacherEvaluationsInLessons ?? false;
            var showWorkshopsRating = school?.SchoolSettings?.TimetableSettings?.ShowTeacherEvaluationsInWorkshops ?? false;
            IsTeacherRatingVisible = false;
            // The rating is offered only to pupils, only for a lesson or workshop whose matching
            // setting is on, and only after the entry has ended.
            if (UserGroup == UserGroupType.Pupil)
            {
                if ((_TimetableType == TimetableType.Lesson && showLessonRating) ||
                    (_TimetableType == TimetableType.Workshops && showWorkshopsRating))
                {

                    // With no school this date is null, the lifted comparison below yields false,
                    // and the rating stays hidden.
                    var date = school?.ToSchoolLocalTime(DateTime.Now);
                    // lesson date has passed
                    if (initParam.TimetableItem.Day.Add(initParam.TimetableItem.EndTime) < date)
                    {
                        IsTeacherRatingVisible = true;
                    }
                }
            }
        }

        public override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            // The busy indicator is disposed once the awaited GetTimetableItem call returns.
            using (new Base.Helpers.BusyHelper(this, ResourceStrings.Downloading))
            {
                await ServiceHelper.GetService<RestService.ITimetableItemService>().
                    GetTimetableItem(TimetableItem.Id, PupilID, TimetableItem.Type, async (timetableItem) =>
                    {
                        var schoolSettings = ServiceHelper.GetService<Base.Session.ISession>().School.SchoolSettings;

                        IsPhotoVideoEnabled = schoolSettings?.EducationSettings?.AllowPhotoView ?? false;
                        LessonHomeworkName = schoolSettings?.EducationSettings?.LessonHomeworkName ?? "";

                        var photos = new List<ExtendedFileStorageModel>();
                        var videos = new List<ExtendedFileStorageModel>();
                        var files = new List<ExtendedFileStorageModel>();

                        // When the service returns null, TimetableItem keeps its init values and
                        // the attachment lists below stay empty, so all three Has flags become
                        // false.
                        if (timetableItem != null)
                        {
                            TimetableItem.Id = timetableItem.TimetableID;
                            TimetableItem.Notes = timetableItem.Notes;
                            TimetableItem.Topic = timetableItem.Topic;
                            TimetableItem.TeacherFullName = timetableItem.TeacherFullName;
                            TimetableItem.IsPresent = timetableItem.IsPresent;
                            // A mark is shown only when the school setting ShowSchoolMarks and the
                            // entry's IsPointsEnabled are both true; otherwise Mark is null and
                            // MarkString is empty.
                            TimetableItem.Mark = schoolSettings.TimetableSettings.ShowSchoolMarks && timetableItem.IsPointsEnabled ? timetableItem.Mark : null;
                            TimetableItem.Comment = timetableItem.Comment;
                            TimetableItem.CommentAudioUrl = timetableItem.CommentAudioUrl;
                            TimetableItem.LatenessTime = timetableItem.LatenessTime;

                            // Null presence gives an empty string, true gives Present and false
                            // gives Absent.
                            TimetableItem.IsPresentString = timetableItem.IsPresent == null ? "" : (bool)timetableItem.IsPresent ? ResourceStrings.Present : ResourceStrings.Absent; ;
                            TimetableItem.MarkString = schoolSettings.TimetableSettings.ShowSchoolMarks && timetableItem.IsPointsEnabled ? (timetableItem.Mark != null ? ((decimal)timetableItem.Mark).ToString(CultureInfo.InvariantCulture) : "") : "";
                            TimetableItem.CourseLessonURL = timetableItem.CourseLesson != null ? Base.RestService.RestServiceClient.GetSiteURL(timetableItem.CourseLesson.StorageURL) : null;

                            TimetableItem.ItemHomework = TimetableItemHomework.FromModel(timetableItem.Homework);

                            TimetableItem.VideoConferenceLink = timetableItem.VideoConferenceLink;

                            TimetableItem.Day = timetableItem.Day;
                            TimetableItem.StartTime = timetableItem.StartTime;
                            TimetableItem.EndTime = timetableItem.EndTime;

                            // A null ItemHomework or empty homework text both count as no
                            // homework.
                            TimetableItem.HasHomework = !string.IsNullOrEmpty(TimetableItem.ItemHomework?.Homework);

                            foreach (var itm in timetableItem?.ImageList ?? new List<FileStorageModel>())
                            {
                                photos.Add(itm.ToExtended());
                            }

                            foreach (var itm in timetableItem?.VideoList ?? new List<FileStorageModel>())
                            {
                                videos.Add(itm.ToExtended());
                            }

                            foreach (var itm in timetableItem?.FileList ?? new List<FileStorageModel>())
                            {
                                files.Add(itm.ToExtended());
                            }

                            _Files = timetableItem.Files;
                            // Needs the CourseRead right plus either a non-null Files list, even
                            // an empty one, or a course lesson.
                            HasCourseData = _IsCourseEnabled && (timetableItem.Files != null || timetableItem.CourseLesson != null);
                        }
                        Attachments = new AttachmentsModel
                        {
                            Photos = new ObservableCollection<ExtendedFileStorageModel>(photos),
                            Videos = new ObservableCollection<ExtendedFileStorageModel>(videos),
                            Files = new ObservableCollection<ExtendedFileStorageModel>(files)
                        };

                        HasPhoto = Attachments.Photos.Any();
                        HasVideo = Attachments.Videos.Any();
                        HasFile = Attachments.Files.Any();

                        // Videos are downloaded one after another inside the callback; OnShowVideo
                        // later plays each one's LocalStorageFile.
                        foreach (var video in Attachments.Videos)
                        {
                            await video.Download();
                        }
                    });
            }
        }

        /// <summary>
        /// Each read of a command property builds a new Command.
        /// </summary>
        public ICommand ShowPhotoCommand
        {
            get
            {
                return new Command<ExtendedFileStorageModel>(async (photo) =>
                {
                    await OnShowPhoto(photo);
                });
            }
        }

        public ICommand ShowVideoCommand
        {
            get
            {
                return new Command<ExtendedFileStorageModel>(async (video) =>
                {
                    await OnShowVideo(video);
                });
            }
        }

        public ICommand ShowFileCommand
        {
            get
            {
                return new Command<ExtendedFileStorageModel>(async (file) =>
                {
                    await OnShowFile(file);
                });
            }
        }

        public ICommand ShowLessonCommand
        {
            get
            {
                return new Command(OnShowLesson);
            }
        }

        public ICommand EditHomeworkCommand
        {
            get
            {
                return new Command(OnEditHomework);
            }
        }

        public ICommand TeacherRatingCommand
        {
            get
            {
                return new Command(OnTeacherRating);
            }
        }

        /// <summary>
        /// The viewer opens at the index of the photo whose ID matches the tapped one; if no photo
        /// matches, IndexOf returns -1. Any exception is sent to Sentry and not rethrown.
        /// </summary>
        async Task OnShowPhoto(ExtendedFileStorageModel model)
        {
            using (new Base.Helpers.BusyHelper(this, ResourceStrings.Downloading))
            {
                try
                {
                    var list = Attachments.Photos.Select(x => x.FileStorageModel).ToList();

                    var photo = list.FirstOrDefault(x => x.ID == model.FileStorageModel.ID);
                    var index = list.IndexOf(photo);

                    await Base.Popups.PopupPageNavigation.NavigateAsync<Base.Popups.ImageViewerPopupPage>(new Base.Popups.ImageViewerPopupPage(
                    new Base.Popups.ImageViewerViewModel(list, index)));
                }
                catch (Exception ex)
                {

                    SentrySdk.CaptureException(ex);
                }
            }
        }

        async Task OnShowVideo(ExtendedFileStorageModel model)
        {
            // With more than three videos, tapping Video3 opens a viewer with all the videos; any
            // other tap plays the chosen file directly. For example, with five videos Video3 opens
            // the viewer, but with three it plays.
            if (Attachments.Video3 == model && Attachments.Videos.Count > 3)
            {
                await Base.Popups.PopupPageNavigation.NavigateAsync<Base.Popups.VideoViewerPopupPage>(new Base.Popups.VideoViewerPopupPage(
                    new Base.Popups.VideoViewerViewModel(Attachments.Videos)));
            }
            else
            {
                await VideoHelper.PlayVideo(model.LocalStorageFile);
            }
        }

        async Task OnShowFile(ExtendedFileStorageModel model)
        {
            await Base.RestService.RestServiceClient.OpenFileAsync(model.FileStorageModel.StorageURL);
        }

        async void OnShowLesson()
        {
            // The course lesson page opens only when a connection is available; it shows
            // CourseLessonURL together with the files stored from the fetch.
            if (Base.RestService.RestServiceClient.VerifyConnection(ConnectionMissingAction.ConnectionMessage, true, "OnShowLessonView"))
            {
                await Base.Popups.PopupPageNavigation.NavigateAsync<Base.Popups.WebViewPopupPage>(new Base.Popups.WebViewPopupPage(new Base.Popups.WebViewViewModel
                {
                    HeaderText = ResourceStrings.Lesson,
                    ShowFiles = true,
                    WebPageURL = TimetableItem.CourseLessonURL,
                    Files = _Files
                }));
            }
        }

        async void OnEditHomework()
        {
            // ApplyAction writes the edited homework back into TimetableItem.ItemHomework; any
            // type other than Lesson is sent as Workshops.
            await PageNavigation.NavigateAsync<Pages.Lessons.LessonHomeworkAnswerViewModel, Pages.Lessons.LessonHomeworkAnswerPage>(
                new Pages.Lessons.LessonHomeworkInitialModel
                {
                    ApplyAction = (homework) =>
                    {
                        TimetableItem.ItemHomework = homework;
                    },
                    ItemHomework = TimetableItem.ItemHomework,
                    LessonType = TimetableItem.Type == TimetableType.Lesson ? LessonType.Lesson : LessonType.Workshops,
                    TimetableID = TimetableItem.Id,
                    IsLastHomework = false
                }, null);
        }

        async void OnTeacherRating()
        {
            // Types other than Lesson and Workshops open nothing; the popup receives the ID from
            // the init data, not the fetched TimetableID.
            if (_TimetableType == TimetableType.Lesson || _TimetableType == TimetableType.Workshops)
            {
                var ratingType = _TimetableType == TimetableType.Lesson ? RatingType.Lesson : RatingType.Workshops;
                await Base.Popups.PopupPageNavigation.NavigateAsync<Base.Popups.TeacherRatingPopupPage>(
                    new Base.Popups.TeacherRatingPopupPage(new Base.Popups.TeacherRatingViewModel(_ID, ratingType)));
            }
        }
    }

    /// <summary>
    /// TimetableItem supplies the ID, type, Day and EndTime that Init uses for the rating check;
    /// PupilID is 0 when the item was opened from a class or teacher view.
    /// </summary>
    public class TimetableItemViewModelInitData
    {
        public TimetableItemView TimetableItem { get; set; }

        public int PupilID { get; set; }
    }
}
