/*
 * Loads a pupil's daybook for the selected filter and date and turns the lessons of the chosen day
 * into PupilDayView rows for the page. Init reads school settings and picks a starting date. A
 * pupil change (onPupilChanged) or a date outside the cached week (selectedDateChanged) triggers
 * filterList, which asks IPupilDaybookService for data and stores it in _PupilDaybookData.
 * changeSelectedDayList then rebuilds Items from that cached data for SelectedDate and records the
 * Monday-based week it covers in LastFilteredWeek. The commands move between school days, show
 * comments, marks and tests, and open homework or lesson pages whose callbacks write results back
 * into the displayed rows.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using SchoolApp.Base.Popups;
using SchoolApp.Base.RestService;
using SchoolApp.Base.Session;
using SchoolApp.Models;
using SchoolApp.Pages.Diaries;
using SchoolApp.Pages.Lessons;
using SchoolApp.RestService;
using SchoolApp.Shared.Models;
using SchoolApp.Base.ViewModels;
using Color = Microsoft.Maui.Graphics.Color;
using DatetimeHelper = SchoolApp.Base.Helpers.DatetimeHelper;
using DaybookLessonTestModel = SchoolApp.Models.DaybookLessonTestModel;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Page;
using SchoolApp.Synchronization;
using Acr.UserDialogs;
using SchoolApp.Pages.AppMain;

namespace SchoolApp.ViewModels.PupilDaybook
{
    public class PupilDaybookViewModel : BasePupilPageModel
    {
        /// <summary>
        /// Bound list of lesson rows for the selected day; changeSelectedDayList refills this same
        /// instance rather than replacing it, so bindings keep the collection they hold.
        /// </summary>
        public ObservableCollection<PupilDayView> Items
        {
            get => _Items;
            set { _Items = value; RaisePropertyChanged("Items"); }
        }
        private ObservableCollection<PupilDayView> _Items;
        private bool _IsCourseEnabled;
        private bool _IsTestEnabled;
        private bool _IsHomeworkEnabled;
        /// <summary>
        /// Last daybook data received from the service; every day switch inside the cached week
        /// rebuilds Items from this without a new request.
        /// </summary>
        private PupilDaybookData _PupilDaybookData;
        private bool _ShowPreviousHomework;
        private bool _ShowHomework;
        private bool _ShowMarkComment;
        /// <summary>
        /// Filter used by the last request; filterList compares it with SelectedFilter to skip a
        /// refetch while a modal page is open.
        /// </summary>
        private SelectedFilter _PreviousSelectedFilter;

        public bool IsCourseEnabled
        {
            get => _IsCourseEnabled;
            set { _IsCourseEnabled = value; RaisePropertyChanged("IsCourseEnabled"); }
        }

        public bool IsTestEnabled
        {
            get => _IsTestEnabled;
            set { _IsTestEnabled = value; RaisePropertyChanged("IsTestEnabled"); }
        }

        public bool IsHomeworkEnabled
        {
            get => _IsHomeworkEnabled;
            set { _IsHomeworkEnabled = value; RaisePropertyChanged("IsHomeworkEnabled"); }
        }

        /// <summary>
        /// Restricts the base class to fetching pupil filters only.
        /// </summary>
        protected override List<FilterType> FetchTypes { get { return new List<FilterType>() { FilterType.Pupil }; } }

        /// <summary>
        /// Items is created before base.Init so later code can clear or refill it rather than
        /// checking for null.
        /// </summary>
        public override void Init(object initData)
        {
            Items = new ObservableCollection<PupilDayView>();
            base.Init(initData);

            var school = ServiceHelper.GetService<ISession>().School;
            // TimetableSettings must be set before GetFirstDate, which uses it to skip days past
            // the timetable's last day; a school without settings falls back to default settings.
            TimetableSettings = school?.SchoolSettings?.TimetableSettings ?? new SchoolTimetableSettings();
            // Setting the date here runs the setter: LastFilteredWeek is still null, so no fetch
            // happens, and changeSelectedDayList with no data just clears Items and records the
            // week of this date.
            SelectedDate = GetFirstDate();
            
            IsCourseEnabled = HasRight(Right.CompletedWorkFullInformation);
            IsTestEnabled = HasRight(Right.TakingTest);

            var educationSettings = school?.SchoolSettings?.EducationSettings;
            // Missing education settings show current and previous homework but hide mark
            // comments.
            _ShowPreviousHomework = educationSettings?.ShowPreviousHomework ?? true;
            _ShowHomework = educationSettings?.ShowHomework ?? true;
            _ShowHomework = educationSettings?.ShowHomework ?? true;
            _ShowMarkComment = educationSettings?.ShowMarkComment ?? false;
            
            // Homework stays enabled here; changeSelectedDayList clears the HasItemHomework flags
            // only when this is false.
            IsHomeworkEnabled = true;
        }

        /// <summary>
        /// Runs after the selected pupil changes; initial is true for the first load.
        /// </summary>
        protected override async Task onPupilChanged(bool initial)
        {
            if (RequirePayment)
            {
                // While payment is required nothing is fetched; rows from an earlier pupil are
                // cleared on later changes but the initial call leaves Items as is.
                if (!initial)
                    Items?.Clear();
                return;
            }
            // Class characteristics are loaded first so the mark mapping in changeSelectedDayList
            // can resolve their IDs.
            await FetchClassCharacteristics();
            await filterList(initial);
        }

        /// <summary>
        /// Requests the daybook for the selected filter and date and rebuilds the rows in the
        /// callback; initial decides what a null result does.
        /// </summary>
        private async Task filterList(bool initial)
        {
            if (SelectedFilter == null)
            {
                return;
            }

            // With the same filter and a modal page still on the stack, the current data is kept
            // and no request is made.
            if (_PreviousSelectedFilter == SelectedFilter && Application.Current.MainPage.Navigation.ModalStack.Count != 0)
            {
                return;
            }

            _PreviousSelectedFilter = SelectedFilter;
            // The result arrives through the callback, which stores the data and rebuilds the day
            // list.
            await ServiceHelper.GetService<IPupilDaybookService>().GetPupilDaybook(SelectedFilter.SelectedID, SelectedDate, pupilDaybookData =>
            {
                if (pupilDaybookData != null)
                {
                    _PupilDaybookData = pupilDaybookData;
                    changeSelectedDayList();
                }
                else
                {
                    // A null result on the first load leaves the state untouched; on later loads
                    // it clears the cached data so the page shows no lessons instead of another
                    // week's lessons.
                    if (!initial)
                    {
                        _PupilDaybookData = null;
                        changeSelectedDayList();
                    }
                }
            });
        }

        /// <summary>
        /// Monday-to-end-of-week range of the last rebuild; dates inside it reuse
        /// _PupilDaybookData, dates outside it cause a new request.
        /// </summary>
        protected Tuple<DateTime, DateTime> LastFilteredWeek { get; set; }

        protected SchoolTimetableSettings TimetableSettings { get; set; }

        public DateTime SelectedDate
        {
            get => _SelectedDate;
            set
            {
                // The change event is raised even for an equal value, but the fetch check and the
                // rebuild run only when the date really changed.
                var flag = _SelectedDate != value;
                _SelectedDate = value;
                RaisePropertyChanged("SelectedDate");
                if (!flag)
                {
                    return;
                }

                // selectedDateChanged is async void and is not awaited, so the next line first
                // rebuilds from the cached data, and the fetch callback rebuilds again once new
                // data arrives.
                selectedDateChanged();
                changeSelectedDayList();
            }
        }
        private DateTime _SelectedDate;

        public ICommand PreviousDayCommand => new Command(OnPreviousDay);

        public ICommand NextDayCommand => new Command(OnNextDay);

        public ICommand ShowCommentCommand => new Command<PupilDayView>(OnShowComment);

        public ICommand ShowCommentAudioCommand => new Command<PupilDayView>(OnShowCommentAudio);

        public ICommand ShowMarksCommand => new Command<PupilDayView>(OnShowMarks);

        public ICommand EditLastHomeworkCommand => new Command<PupilDayHomeworkView>(OnEditLastHomework);

        public ICommand EditHomeworkCommand => new Command<PupilDayView>(OnEditHomework);

        public ICommand ShowLastLessonCommand => new Command<PupilDayHomeworkView>(OnShowLastLesson);

        public ICommand ShowLessonCommand => new Command<PupilDayView>(OnShowLesson);

        public ICommand LessonTestCommand => new Command<DaybookLessonTestModel>(OnLessonTest);

        /// <summary>
        /// Fetches again only when the new date leaves the cached week, showing a busy indicator
        /// while it waits.
        /// </summary>
        private async void selectedDateChanged()
        {
            // A null range (before any rebuild) never triggers a fetch.
            if (LastFilteredWeek != null && (SelectedDate < LastFilteredWeek.Item1 ||
                                             SelectedDate > LastFilteredWeek.Item2))
            {
                using (new BusyHelper(this, Resx.ResourceStrings.View_Loading))
                {
                    await filterList(false);
                }
            }
        }

        /// <summary>
        /// Builds the rows for SelectedDate from _PupilDaybookData, or empties Items when there is
        /// no data, and then records the covered week.
        /// </summary>
        protected void changeSelectedDayList()
        {
            if (_PupilDaybookData != null)
            {
                var index = 0;
                DateTime? previousLessonDateTime = null;
                var settings = ServiceHelper.GetService<ISession>().School;
                var showTeacherEvaluationsInLessons = settings?.SchoolSettings?.TimetableSettings?.ShowTeacherEvaluationsInLessons ?? false;

                // Numbers lessons in start-time order, giving lessons that start at the same
                // moment the same number; starts 08:00, 08:00, 09:00 give 1, 1, 2. It relies on
                // index and previousLessonDateTime, which start at 0 and null on each rebuild.
                int getLessonNumber(DateTime lessonDateTime)
                {
                    var number = previousLessonDateTime != null && previousLessonDateTime == lessonDateTime ? index : ++index;
                    previousLessonDateTime = lessonDateTime;
                    return number;
                }

                // Takes the lessons whose day matches the selected date, sorted by start time so
                // getLessonNumber sees them in order, and maps each to a row. Marks show the value
                // name or the numeric mark, comments only when the school allows them, and black
                // when no colour is given. Only the first class or homework test is used, and only
                // when tests are enabled. Homework has course info when it has files or a course
                // lesson storage URL.
                var list = (from x in _PupilDaybookData.DaybookLessonList
                        where x.Day.Date == SelectedDate.Date
                        orderby x.StartTime
                        select new PupilDayView
                        {
                            ID = x.LessonID,
                            LessonType = x.LessonType,
                            Time = x.StartTime.ToString(@"hh\:mm") + " - " + x.EndTime.ToString(@"hh\:mm"),
                            DisciplineName = $"{getLessonNumber(new DateTime(x.Day.Year, x.Day.Month, x.Day.Day, x.StartTime.Hours, x.StartTime.Minutes, x.StartTime.Seconds))}. {x.DisciplineName}",
                            Notes = x.Notes,
                            Topic = x.Topic,
                            VideoConferenceLink = x.VideoConferenceLink,
                            ClassroomName = x.ClassroomName,
                            LatenessTime = x.LatenessTime,
                            LatenessTimeString = x.LatenessTime + Resx.ResourceStrings.Min,
                            Marks = x.Marks.Select(m => new PupilDisciplineDiaryMark
                            {
                                Topic = x.Topic,
                                Day = x.Day,
                                Mark = m.MarkTypeValueName ?? m.Mark.ToString(),
                                Comment = _ShowMarkComment ? m.Comment : string.Empty,
                                MarkColor = m.Color != null ? Color.FromArgb(m.Color) : Colors.Black,
                                MarkName = m.MarkTypeName,
                                MaximumMark = m.MaximumMark?.ToString() ?? null,
                                ClassCharacteristics =
                                    _ClassCharacteristicsData?.GetClassCharacteristics(m.ClassCharacteristicIDs) ??
                                    new List<string>()
                            }).ToList(),
                            Points = x.Points,
                            TeacherFullName = x.TeacherFullName,
                            Comment = x.Comment,
                            CommentAudioUrl = x.CommentAudioUrl,
                            IsPresent = x.IsPresent,
                            IsOnline = x.IsOnline,
                            ClassTest = IsTestEnabled && (x.ClassTestModels?.Any() ?? false) ? DaybookLessonTestModel.FromModel(x.ClassTestModels.FirstOrDefault()) : null,
                            HomeworkTest = IsTestEnabled && (x.HomeworkTestModels?.Any() ?? false) ? DaybookLessonTestModel.FromModel(x.HomeworkTestModels.FirstOrDefault()) : null,
                            LastHomeworkInfos = x.LastHomeworks?.Select(y => new PupilDayHomeworkView
                            {
                                TimetableID = x.LessonID,
                                LessonType = x.LessonType,
                                ItemHomework = TimetableItemHomework.FromModel(y),
                                HasItemHomework = y == null ? false : !string.IsNullOrEmpty(y.Homework),
                                HasItemCourseInfo = y == null ? false : (y.Files?.Any() ?? false) || y?.CourseLesson?.StorageURL != null
                            }).ToList() ?? new List<PupilDayHomeworkView>(),
                            HomeworkInfo = new PupilDayHomeworkView
                            {
                                TimetableID = x.LessonID,
                                LessonType = x.LessonType,
                                ItemHomework = TimetableItemHomework.FromModel(x.Homework),
                                HasItemHomework = x.Homework == null ? false : !string.IsNullOrEmpty(x.Homework.Homework),
                                HasItemCourseInfo = x.Homework == null ? false : (x.Homework.Files?.Any() ?? false) || x.Homework?.CourseLesson?.StorageURL != null,
                            },
                            Day = x.Day,
                            StartTime = x.StartTime,
                            EndTime = x.EndTime,
                        }).ToList();
                
                // Second pass over the rows: display flags combine "has homework or course info"
                // with the school settings for current and previous homework.
                list.ForEach(x =>
                {
                    x.HomeworkInfo.HasItemHomeworkOrCourseInfo =
                        x.HomeworkInfo.HasItemHomework || x.HomeworkInfo.HasItemCourseInfo;
                    x.HomeworkInfo.ShowHomework = (x.HomeworkInfo.HasItemHomework || x.HomeworkInfo.HasItemCourseInfo) &&
                                                  _ShowHomework;
                    x.LastHomeworkInfos.ForEach(y =>
                    {
                        y.HasItemHomeworkOrCourseInfo = y.HasItemHomework || y.HasItemCourseInfo;
                        y.ShowHomework = (y.HasItemHomework || y.HasItemCourseInfo) && _ShowPreviousHomework;

                        // Clearing HasItemHomework after ShowHomework has been computed leaves the
                        // block visible but hides the homework text part.
                        if (!IsHomeworkEnabled)
                            y.HasItemHomework = false;
                    });
                    
                    // The previous-homework section is shown when at least one previous homework
                    // entry is visible.
                    x.ShowLastHomeworkInfos = x.LastHomeworkInfos.Where(a => a.ShowHomework).Any();

                    if (!IsHomeworkEnabled)
                        x.HomeworkInfo.HasItemHomework = false;
                });
                
                // The existing collection is cleared and refilled so views bound to Items keep the
                // same instance.
                if (Items == null)
                    Items = new ObservableCollection<PupilDayView>(list);
                else
                {
                    Items.Clear();
                    foreach (var pupilDayView in list)
                    {
                        Items.Add(pupilDayView);
                    }
                }

                // Teacher rating is offered only to parents and only when the school setting
                // allows it.
                if (UserGroup == UserGroupType.Parent && showTeacherEvaluationsInLessons)
                {
                    // The current time is converted to school local time; with no school, now is
                    // null and the comparison below is false, so no rating is shown.
                    var now = settings?.ToSchoolLocalTime(DateTime.Now);

                    list.ForEach(x => 
                    {
                        // A lesson counts as finished when its day plus end time is before now.
                        // The rows are the same objects already added to Items, so the flag is set
                        // on the shown rows.
                        if (x.Day.Add(x.EndTime) < now)
                        {
                            x.IsTeacherRatingVisible = true;
                        }
                    });                    
                }
            }
            else if (Items == null)
                Items = new ObservableCollection<PupilDayView>();
            else
                Items.Clear();

            // Recorded in every branch, including empty data, so selectedDateChanged compares
            // against the week of the last rebuilt date.
            LastFilteredWeek = new Tuple<DateTime, DateTime>(
                DatetimeHelper.StartOfWeek(SelectedDate, DayOfWeek.Monday),
                DatetimeHelper.EndOfWeek(SelectedDate, DayOfWeek.Monday));
        }

        /// <summary>
        /// Steps back one day at a time for up to seven days and selects the first day the
        /// timetable includes; if none qualifies the date stays unchanged.
        /// </summary>
        private void OnPreviousDay()
        {
            // MinValue is excluded because AddDays(-1) on it would throw; navigation is blocked
            // while payment is required.
            if (SelectedDate == DateTime.MinValue || RequirePayment)
            {
                return;
            }

            var dateTime = SelectedDate;
            
            for (var i = 0; i < 7; i++)
            {
                dateTime = dateTime.Date.AddDays(-1.0);

                // A day is kept when its weekday number does not exceed the timetable's last day,
                // so days after that last day are skipped.
                if (DatetimeHelper.ToInt(dateTime.DayOfWeek) <= TimetableSettings.GetTimetableLastDay(dateTime))
                {
                    SelectedDate = dateTime;
                    return;
                }
            }
        }

        /// <summary>
        /// Mirrors OnPreviousDay going forward; MaxValue is excluded because AddDays(1) on it would
        /// throw.
        /// </summary>
        private void OnNextDay()
        {
            if (SelectedDate == DateTime.MaxValue || RequirePayment)
            {
                return;
            }

            var dateTime = SelectedDate;

            for (var i = 0; i < 7; i++)
            {
                dateTime = dateTime.Date.AddDays(1.0);

                if (DatetimeHelper.ToInt(dateTime.DayOfWeek) <= TimetableSettings.GetTimetableLastDay(dateTime))
                {
                    SelectedDate = dateTime;
                    return;
                }
            }
        }

        /// <summary>
        /// Shows the lesson comment in a simple alert with an OK button.
        /// </summary>
        private void OnShowComment(PupilDayView model)
        {
            UserDialogs.Instance.Alert(new AlertConfig()
            {
                OkText = Resx.ResourceStrings.OK,
                Message = model.Comment,
                Title = Resx.ResourceStrings.LessonSComment
            });
        }
        /// <summary>
        /// Opens the audio comment URL only when one is present.
        /// </summary>
        private async void OnShowCommentAudio(PupilDayView model)
        {
            if (!String.IsNullOrEmpty(model?.CommentAudioUrl)) 
            {
                await RestServiceClient.OpenUrlAsync(model.CommentAudioUrl);
            }
            
            return;
        }
        /// <summary>
        /// The marks popup opens only for pupil filters and only when the lesson has marks.
        /// </summary>
        private async void OnShowMarks(PupilDayView model)
        {
            if (model?.Marks?.Any() == true && SelectedFilter.SelectedType == FilterType.Pupil)
            {
                await PopupPageNavigation.NavigateAsync<PupilMarkPopupPage>(new PupilMarkPopupPage(new PupilMarkViewModel(model.Marks)));
            }

            return;
        }
        
        /// <summary>
        /// Prefers the date of the page currently shown in the main page when it carries one.
        /// Otherwise it uses now, moving to the Monday of next week when today is past the
        /// timetable's last day. The time of day is kept, but rows are matched by date only.
        /// </summary>
        protected DateTime GetFirstDate()
        {
            if (PageNavigation.RootPage is MainPage mainPage && mainPage.GetCurrentView() is IHasDatePage pageView)
            {
                return pageView.Date;
            }
                
            var dateTime = DateTime.Now;

            if (DatetimeHelper.ToInt(dateTime.DayOfWeek) > TimetableSettings.GetTimetableLastDay(dateTime))
            {
                dateTime = DatetimeHelper.StartOfWeek(dateTime, DayOfWeek.Monday).AddDays(7);
            }

            return dateTime;

        }
        /// <summary>
        /// Opens the homework answer page for a previous homework; ApplyAction writes the returned
        /// homework into this same row object and updates its status.
        /// </summary>
        private async void OnEditLastHomework(PupilDayHomeworkView model)
        {
            await PageNavigation.NavigateAsync<LessonHomeworkAnswerViewModel, LessonHomeworkAnswerPage>(
                new LessonHomeworkInitialModel
                {
                    ApplyAction = homework =>
                    {
                        model.ItemHomework = homework;
                        model.ItemHomework?.UpdateStatus();
                    },
                    ItemHomework = model.ItemHomework,
                    LessonType = model.LessonType,
                    TimetableID = model.TimetableID,
                    IsLastHomework = true
                });
        }

        /// <summary>
        /// ApplyAction looks the row up by lesson ID in the current Items, because Items may have
        /// been rebuilt while the answer page was open. If the lesson is no longer listed, the
        /// result is dropped.
        /// </summary>
        private async void OnEditHomework(PupilDayView model)
        {
            await PageNavigation.NavigateAsync<LessonHomeworkAnswerViewModel, LessonHomeworkAnswerPage>(
                new LessonHomeworkInitialModel
                {
                    ApplyAction = homework =>
                    {
                        var item = Items.FirstOrDefault(x => x.ID == model.ID);
                        if (item?.HomeworkInfo != null)
                        {
                            item.HomeworkInfo.ItemHomework = homework;
                            item.HomeworkInfo.ItemHomework?.UpdateStatus();
                        }
                    },
                    ItemHomework = model.HomeworkInfo.ItemHomework,
                    LessonType = model.LessonType,
                    TimetableID = model.ID,
                    IsLastHomework = false
                });
        }

        /// <summary>
        /// Only tests that are new, in progress or waiting open the test page; other statuses do
        /// nothing.
        /// </summary>
        private async void OnLessonTest(DaybookLessonTestModel model)
        {
            if (model.Status == LessonTestStatus.New || model.Status == LessonTestStatus.InProgress || model.Status == LessonTestStatus.Waiting)
            {
                // A waiting test opens in review mode (reviewMode=1); the others open with
                // reviewMode=0.
                await PopupPageNavigation.NavigateAsync<WebPopupPage>(new WebPopupPage(new WebViewModel($"/PupilLesson/TestQuestion?testID={model.TestPupilID}&reviewMode={(model.Status == LessonTestStatus.Waiting ? "1" : "0")}&isMobile=true", Resx.ResourceStrings.Test, null)));
            }

            return;
        }
        /// <summary>
        /// Opens the course lesson of a previous homework when it has a URL or files;
        /// VerifyConnection shows a message when offline and then nothing opens.
        /// </summary>
        private async void OnShowLastLesson(PupilDayHomeworkView model)
        {
            if ((model.ItemHomework?.CourseLessonURL != null
                 || model.ItemHomework?.CourseLessonFiles?.Any() == true) 
                && RestServiceClient.VerifyConnection(ConnectionMissingAction.ConnectionMessage, true, "OnShowLessonView"))
            {
                await PopupPageNavigation.NavigateAsync<WebViewPopupPage>(new WebViewPopupPage(new()
                    {HeaderText = Resx.ResourceStrings.Lesson, ShowFiles = true, WebPageURL = model.ItemHomework.CourseLessonURL,Files =  model.ItemHomework.CourseLessonFiles}));
            }
        }
        /// <summary>
        /// Same as OnShowLastLesson but for the lesson's current homework.
        /// </summary>
        private async void OnShowLesson(PupilDayView model)
        {
            if ((model.HomeworkInfo.ItemHomework?.CourseLessonURL != null
                 || model.HomeworkInfo.ItemHomework?.CourseLessonFiles?.Any() == true) 
                && RestServiceClient.VerifyConnection(ConnectionMissingAction.ConnectionMessage, true, "OnShowLessonView"))
            {
                await PopupPageNavigation.NavigateAsync<WebViewPopupPage>(new WebViewPopupPage(new()
                    {HeaderText = Resx.ResourceStrings.Lesson, ShowFiles = true, WebPageURL = model.HomeworkInfo.ItemHomework.CourseLessonURL,Files =  model.HomeworkInfo.ItemHomework.CourseLessonFiles}));
            }
        }

        public PupilDaybookViewModel() { }
    }
}
