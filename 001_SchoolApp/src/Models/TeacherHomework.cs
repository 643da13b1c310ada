/*
 * Models one pupil's homework as a teacher reviews it: topic, task, answer, attached files and
 * photos, review flag, mark and mark comment. It wraps one of three lesson models, for a regular
 * lesson, a workshop or a course. SaveCommand builds a TeacherHomeworkLessonSaveModel from
 * whichever of these is set, sends it to the timetable service and closes the top popup on
 * success. Setting Photos refreshes three preview slots and the count of extra photos, and setting
 * Mark enables or clears the mark comment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using SchoolApp.Base.ViewModels;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Page;
using SchoolApp.Base.RestService;
using Sentry;
using SchoolApp.Base.Popups;
using Mopups.Services;
using SchoolApp.Shared.Helpers;
using System.Net.Http;
using Newtonsoft.Json;
using SchoolApp.Shared.Models;
using Microsoft.Maui.Storage;
using Syncfusion.Maui.Buttons;


namespace SchoolApp.Models
{
	public class TeacherHomework : BaseEntityModel
	{
        #region Properties
        /// <summary>
        /// SaveCommand checks this first, then WorkshopHomeworkLessonModel, and otherwise uses
        /// CourseHomeworkLessonModel. When more than one is set, the earlier one wins and the later
        /// ones are ignored.
        /// </summary>
        public TeacherHomeworkLessonModel? HomeworkLessonModel
        {
            get; set;
        }

        public TeacherWorkshopHomeworkLessonModel? WorkshopHomeworkLessonModel
        {
            get; set;
        }

        /// <summary>
        /// SaveCommand reads this without a null check when the other two are null, so one of the
        /// three models must be set before saving.
        /// </summary>
        public TeacherCourseHomeworkLessonModel? CourseHomeworkLessonModel
        {
            get; set;
        }

        public string DisciplineName { get { return _DisciplineName; } set { SetField(ref _DisciplineName, value); } }
        string _DisciplineName;

        public string ClassName { get { return _ClassName; } set { SetField(ref _ClassName, value); } }
        string _ClassName;

        public string PupilFullName { get { return _PupilFullName; } set { SetField(ref _PupilFullName, value); } }
        string _PupilFullName;

        public string Topic { get { return _Topic; } set { SetField(ref _Topic, value); } }
        string _Topic;

        public string Homework { get { return _Homework; } set { SetField(ref _Homework, value); } }
        string _Homework;

        public string HomeworkAnswer { get { return _HomeworkAnswer; } set { SetField(ref _HomeworkAnswer, value); } }
        string _HomeworkAnswer;

        /// <summary>
        /// A plain auto-property; DayString is set separately and is not derived from it here.
        /// </summary>
        public DateTime? Day { get; set; }

        public string DayString { get { return _DayString; } set { SetField(ref _DayString, value); } }
        string _DayString;

        public bool IsReviewed { get { return _IsReviewed; } set { SetField(ref _IsReviewed, value); } }
        bool _IsReviewed;

        public string MarkTypeName { get { return _MarkTypeName; } set { SetField(ref _MarkTypeName, value); } }
        string _MarkTypeName;
        
        /// <summary>
        /// SaveCommand takes MarkTypeID from the lesson model's own HomeworkMarkType, not from this
        /// property.
        /// </summary>
        public MarkTypeModel? HomeworkMarkType { get { return _HomeworkMarkType; } set { SetField(ref _HomeworkMarkType, value); } }
        MarkTypeModel? _HomeworkMarkType;
        
        public int? Mark 
        {
            get
            {
                return _Mark;
            }
            set
            {
                SetField(ref _Mark, value);

                // Any mark allows the comment to be edited. Clearing the mark to null disables
                // editing and also empties MarkComment, so an unmarked homework keeps no old
                // comment.
                EditMarkComment = _Mark.HasValue;

                if (!EditMarkComment)
                {
                    MarkComment = string.Empty;
                }
            }
        }
        int? _Mark;

        public string MarkComment { get { return _MarkComment; } set { SetField(ref _MarkComment, value); } }
        string _MarkComment;

        /// <summary>
        /// Decides whether SaveCommand sends MarkComment for lesson and course homework; workshop
        /// homework never sends it.
        /// </summary>
        public bool ShowMarkComment { get { return _ShowMarkComment; } set { SetField(ref _ShowMarkComment, value); } }
        bool _ShowMarkComment;

        public bool EditMarkComment { get { return _EditMarkComment; } set { SetField(ref _EditMarkComment, value); } }
        bool _EditMarkComment;

        public List<FileStorageModel>? Files { get { return _Files; } set { SetField(ref _Files, value); } }
        List<FileStorageModel>? _Files;

        public List<FileStorageModel>? Photos
        {
            get
            {
                return _Photos;
            }
            set
            {
                SetField(ref _Photos, value);

                // Every assignment refills Photo1 to Photo3 from the new list.
                RefreshPhotos();
            }
        }
        List<FileStorageModel>? _Photos;

        public FileStorageModel Photo1 { get { return _Photo1; } set { SetField(ref _Photo1, value); } }
        FileStorageModel _Photo1;

        public FileStorageModel Photo2 { get { return _Photo2; } set { SetField(ref _Photo2, value); } }
        FileStorageModel _Photo2;

        public FileStorageModel Photo3 { get { return _Photo3; } set { SetField(ref _Photo3, value); } }
        FileStorageModel _Photo3;

        /// <summary>
        /// This value is computed from Photos, so RefreshPhotos raises its change rather than a
        /// setter. For example, 5 photos give 2, while 3 or fewer, or a null list, give null.
        /// </summary>
        public int? MorePhotos { get { return (Photos != null && Photos.Count > 3) ? Photos.Count - 3 : null; } }

        public double ItemHeight
        {
            get
            {
                // Recomputed on each read as a fifth of App.ScreenWidth; for example, 360 gives
                // 72.
                return App.ScreenWidth / 5;
            }
        }

        public ICommand ShowFileCommand
        {
            get
            {
                // Each read of the property builds a new Command, which hands the tapped file's
                // StorageURL to RestServiceClient.OpenFileAsync.
                return new Command<FileStorageModel>(async (model) =>
                {
                    await RestServiceClient.OpenFileAsync(model.StorageURL);
                });
            }
        }

        public ICommand ShowPhotoCommand
        {
            get
            {
                return new Command<FileStorageModel>(async (model) =>
                {
                    // The helper is disposed when the using block ends, after the popup navigation
                    // has finished or failed.
                    using (new BusyViewModelHelper())
                    {
                        try
                        {
                            // The viewer gets a copy of Photos and the tapped photo's index in it,
                            // so it opens at that photo; for example, tapping the third of five
                            // photos opens at position 2.
                            var photos = Photos.ToList();
                            var position = photos.IndexOf(model);

                            await PopupPageNavigation.NavigateAsync<ImageViewerPopupPage>(new ImageViewerPopupPage(new ImageViewerViewModel(photos, position)));
                        }
                        catch (Exception ex)
                        {
                            // Any failure while opening the viewer is reported to Sentry and is
                            // not rethrown.
                            SentrySdk.CaptureException(ex);
                        }
                    }
                });
            }
        }

        public ICommand SaveCommand
        {
            get
            {
                return new Command(async () =>
                {
                    using (new BusyViewModelHelper())
                    {
                        var homeworkLessonSaveModel = default(TeacherHomeworkLessonSaveModel);

                        if (HomeworkLessonModel != null)
                        {
                            homeworkLessonSaveModel = new TeacherHomeworkLessonSaveModel()
                            {
                                ClassLessonTimetablePupilID = HomeworkLessonModel.ClassLessonTimetablePupilID,
                                IsReviewed = IsReviewed,
                                Mark = Mark,
                                MarkTypeID = HomeworkLessonModel.HomeworkMarkType?.ID,
                                PupilID = HomeworkLessonModel.PupilID
                            };

                            if (ShowMarkComment)
                            {
                                homeworkLessonSaveModel.MarkComment = MarkComment;
                            }
                        }
                        else if (WorkshopHomeworkLessonModel != null)
                        {
                            // Workshop homework sends only the pupil, its timetable pupil ID and
                            // the review flag, and leaves Mark, MarkTypeID and MarkComment unset.
                            homeworkLessonSaveModel = new TeacherHomeworkLessonSaveModel()
                            {
                                WorkshopTimetablePupilID = WorkshopHomeworkLessonModel.WorkshopTimetablePupilID,
                                IsReviewed = IsReviewed,
                                PupilID = WorkshopHomeworkLessonModel.PupilID
                            };
                        }
                        else
                        {
                            homeworkLessonSaveModel = new TeacherHomeworkLessonSaveModel()
                            {
                                ClassCourseTimetablePupilID = CourseHomeworkLessonModel.ClassCourseTimetablePupilID,
                                IsReviewed = IsReviewed,
                                Mark = Mark,
                                MarkTypeID = CourseHomeworkLessonModel.HomeworkMarkType?.ID,
                                PupilID = CourseHomeworkLessonModel.PupilID
                            };

                            if (ShowMarkComment)
                            {
                                homeworkLessonSaveModel.MarkComment = MarkComment;
                            }
                        }

                        // Exceptions from this call are not caught here, unlike in
                        // ShowPhotoCommand.
                        var response = await ServiceHelper.GetService<SchoolApp.RestService.ITimetableService>().SaveTeacherHomework(homeworkLessonSaveModel);

                        // A save counts as successful only when the response and its Content are
                        // both non-null. In that case the top popup is closed if the popup stack
                        // holds any; otherwise nothing else happens.
                        if(response?.Content != null)
                        {
                            if (MopupService.Instance.PopupStack.Any())
                                await MopupService.Instance.PopAsync();
                        }
                    }
                });
            }

        }

        #endregion

        #region Methods
        public void RefreshPhotos()
        {
            // All three slots are cleared first, so a shorter or null list leaves no photo behind
            // from an earlier list.
            Photo3 = Photo2 = Photo1 = null;

            if (Photos != null && Photos.Any())
            {
                // Slots fill in order, up to three; for example, two photos set Photo1 and Photo2
                // and leave Photo3 null.
                Photo1 = Photos[0];

                if(Photos.Count > 1)
                {
                    Photo2 = Photos[1];

                    if (Photos.Count > 2)
                    {
                        Photo3 = Photos[2];
                    }
                }

                // MorePhotos has no setter, so its change is raised here, and only when the list
                // is non-empty.
                OnPropertyChanged(nameof(MorePhotos), true);
            }
        }
        #endregion
    }
}
