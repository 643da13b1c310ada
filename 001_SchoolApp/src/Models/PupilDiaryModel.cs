/*
 * Holds the bindable models behind a pupil's diary: one lesson entry per day, homework and
 * in-lesson test summaries, editable marks, selections, evaluations, lesson tasks and mark
 * summaries. Most properties store through the base class's SetField, while identifiers, dates and
 * types are plain auto-properties. DaybookLessonTestModel.FromModel turns a shared test record
 * into a display model by deriving a color string and a bracketed note from its status. The
 * command handlers on PupilDayView and PupilLessonTask open pages or popups: a video link gated by
 * a window in school time, teacher rating, homework editing whose callback writes back status,
 * name and color, course lesson web views and test pages.
 */
using System;
using System.Collections.Generic;
using SchoolApp.Shared.Models;
using SchoolApp.Shared.Helpers;
using SchoolApp.Base.ViewModels;
using System.Linq;
using System.Windows.Input;
using SchoolApp.Base.Popups;
using Acr.UserDialogs;
using SchoolApp.Resx;
using SchoolApp.Base.Session;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.RestService;

namespace SchoolApp.Models
{
    /// <summary>
    /// Mark per 1 day in diary
    /// </summary>
    public class PupilDayView : BaseEntityModel, IPresent
    {
        /// <summary>
        /// Unique identifier used in app
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// Day
        /// </summary>
        public DateTime Day { get; set; }

        /// <summary>
        /// Lesson start time
        /// </summary>
        public TimeSpan StartTime { get; set; }

        /// <summary>
        /// Lesson end time
        /// </summary>
        public TimeSpan EndTime { get; set; }

        /// <summary>
        /// Lesson or Extra Lesson
        /// </summary>
        public LessonType LessonType { get; set; }

        /// <summary>
        /// Display text for the lesson time, kept apart from StartTime and EndTime; nothing in this
        /// class builds one from the others, so each must be assigned on its own.
        /// </summary>
        private string _Time;
        /// <summary>
        /// Lesson time
        /// </summary>
        public string Time
        {
            get => _Time;
            set => SetField(ref _Time, value);
        }

        private string _DisciplineName;
        /// <summary>
		/// Name of Discipline
		/// </summary>
		public string DisciplineName 
        { 
            get => _DisciplineName;
            set => SetField(ref _DisciplineName, value);
        }

        private string _Topic;
        /// <summary>
        /// Lesson topic
        /// </summary>
        public string Topic 
        { 
            get => _Topic;
            set => SetField(ref _Topic, value);
        }

        private string _Notes;
        /// <summary>
        /// Lesson notes
        /// </summary>
        public string Notes 
        { 
            get => _Notes;
            set => SetField(ref _Notes, value);
        }

        private string _TeacherFullName;
        /// <summary>
		/// Name of Teacher
		/// </summary>
		public string TeacherFullName 
        { 
            get => _TeacherFullName;
            set => SetField(ref _TeacherFullName, value);
        }

        private string _ClassroomName;
        /// <summary>
		/// Name of Classroom
		/// </summary>
		public string ClassroomName 
        { 
            get => _ClassroomName;
            set => SetField(ref _ClassroomName, value);
        }

        /// <summary>
        /// Replacing the list goes through SetField, but adding or removing items in the current
        /// list does not touch the setter.
        /// </summary>
        private List<PupilDisciplineDiaryMark> _Marks;
        /// <summary>
        /// List of marks
        /// </summary>
        public List<PupilDisciplineDiaryMark> Marks 
        { 
            get => _Marks;
            set => SetField(ref _Marks, value);
        }

        /// <summary>
        /// Nullable, so besides present and absent an entry can carry no attendance value at all;
        /// IsOnline below uses the same three-state form.
        /// </summary>
        private bool? _IsPresent;
        /// <summary>
        /// Indicate whether the pupil was present
        /// </summary>
        public bool? IsPresent 
        { 
            get => _IsPresent;
            set => SetField(ref _IsPresent, value);
        }

        private bool? _IsOnline;
        /// <summary>
        /// Indicate whether the lesson was online
        /// </summary>
        public bool? IsOnline
        { 
            get => _IsOnline;
            set => SetField(ref _IsOnline, value);
        }

        /// <summary>
        /// Whole minutes of lateness; LatenessTimeString below is a separate field, and setting
        /// either one leaves the other unchanged.
        /// </summary>
        private int _LatenessTime;
        /// <summary>
        /// Number of minutes of lateness
        /// </summary>
        public int LatenessTime
        {
            get => _LatenessTime;
            set => SetField(ref _LatenessTime, value);
        }

        private string _LatenessTimeString;
        /// <summary>
        /// Number of minutes of lateness
        /// </summary>
        public string LatenessTimeString 
        { 
            get => _LatenessTimeString;
            set => SetField(ref _LatenessTimeString, value);
        }

        /// <summary>
        /// Achieved points
        /// </summary>
        private decimal? _Points;
        public decimal? Points
        {
            get => _Points;
            set => SetField(ref _Points, value);
        }

        /// <summary>
        /// Pupil Comment
        /// </summary>
        private string _Comment;
        public string Comment
        {
            get => _Comment;
            set => SetField(ref _Comment, value);
        }

        /// <summary>
        /// Audio of pupil comment
        /// </summary>
        private string _CommentAudioUrl;
        public string CommentAudioUrl
        {
            get => _CommentAudioUrl;
            set => SetField(ref _CommentAudioUrl, value);
        }

        /// <summary>
        /// ClassTest and HomeworkTest hold the local DaybookLessonTestModel, whose FromModel
        /// derives TestColor and Additionalnfo from the test status; each is null until assigned.
        /// </summary>
        private DaybookLessonTestModel _ClassTest;
        /// <summary>
        /// Lesson Test
        /// </summary>
        public DaybookLessonTestModel ClassTest 
        { 
            get => _ClassTest;
            set => SetField(ref _ClassTest, value);
        }

        private DaybookLessonTestModel _HomeworkTest;
        /// <summary>
        /// Lesson Homework
        /// </summary>
        public DaybookLessonTestModel HomeworkTest 
        { 
            get => _HomeworkTest;
            set => SetField(ref _HomeworkTest, value);
        }

        private PupilDayHomeworkView _HomeworkInfo;
        public PupilDayHomeworkView HomeworkInfo 
        { 
            get => _HomeworkInfo;
            set => SetField(ref _HomeworkInfo, value);
        }

        /// <summary>
        /// Stored flag only; it is not computed from LastHomeworkInfos, so the flag and an empty or
        /// null list can disagree unless both are set together.
        /// </summary>
        private bool _ShowLastHomeworkInfos;
        public bool ShowLastHomeworkInfos 
        { 
            get => _ShowLastHomeworkInfos;
            set => SetField(ref _ShowLastHomeworkInfos, value);
        }

        private List<PupilDayHomeworkView> _LastHomeworkInfos;
        public List<PupilDayHomeworkView> LastHomeworkInfos 
        { 
            get => _LastHomeworkInfos;
            set => SetField(ref _LastHomeworkInfos, value);
        }

        private bool _IsDetailVisible;
        /// <summary>
        /// Determines whether the item detail collapsed panel is visible
        /// </summary>
        public bool IsDetailVisible
        { 
            get => _IsDetailVisible;
            set => SetField(ref _IsDetailVisible, value);
        }

        /// <summary>
        /// OnVideoConferenceLink does nothing while this is null, empty or whitespace, and attaches
        /// it to the error report when opening it throws.
        /// </summary>
        private string _VideoConferenceLink;
        /// <summary>
        /// Video conference address
        /// </summary>
        public string VideoConferenceLink
        { 
            get => _VideoConferenceLink;
            set => SetField(ref _VideoConferenceLink, value);
        }

        private bool _IsTeacherRatingVisible;
        /// <summary>
        /// Determines whether teacher rating stars are visible
        /// </summary>
        public bool IsTeacherRatingVisible
        { 
            get => _IsTeacherRatingVisible;
            set => SetField(ref _IsTeacherRatingVisible, value);
        }

        /// <summary>
        /// Command that open Video conference link
        /// </summary>
        public ICommand VideoConferenceLinkCommand => new Microsoft.Maui.Controls.Command(OnVideoConferenceLink);

        /// <summary>
        /// Opens the conference only inside a time window around the lesson, measured in the
        /// school's local time; outside the window it shows an alert naming both minute settings.
        /// The method is async void, so the surrounding try is the only place where an error from
        /// the session lookup, the settings or the opening call is handled, and any such error ends
        /// in the invalid-link alert and an error report.
        /// </summary>
        private async void OnVideoConferenceLink()
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(VideoConferenceLink))
                {
                    // The session is resolved on every press rather than held, so the current
                    // school and its settings are read each time.
                    var session = ServiceHelper.GetService<ISession>();

                    // When the school settings, the education settings or either value is missing,
                    // the window falls back to 30 minutes before start and 15 minutes before end.
                    int minutesBeforeStart = session.School.SchoolSettings?.EducationSettings?.VideoConferenceMinutesBeforeStart ?? 30;
                    int minutesBeforeEnd = session.School.SchoolSettings?.EducationSettings?.VideoConferenceMinutesBeforeEnd ?? 15;
                    // Device time is converted to the school's local time before being compared
                    // with Day, StartTime and EndTime.
                    var schoolNow = session.School.ToSchoolLocalTime(DateTime.Now);

                    // The window opens minutesBeforeStart before StartTime and closes
                    // minutesBeforeEnd before EndTime, on the lesson's date only. With the
                    // defaults and a 10:00 to 10:45 lesson: at 09:35 now+30 is 10:05, not before
                    // 10:00, and now+15 is 09:50, not after 10:45, so the link opens; at 09:25
                    // now+30 is 09:55, too early; at 10:35 now+15 is 10:50, past the end, so the
                    // alert shows.
                    if (schoolNow.Date == Day.Date && StartTime <= schoolNow.AddMinutes(minutesBeforeStart).TimeOfDay && schoolNow.AddMinutes(minutesBeforeEnd).TimeOfDay <= EndTime)
                        await RestServiceClient.OpenVideoConferenceLink(VideoConferenceLink);
                    else
                        await UserDialogs.Instance.AlertAsync(string.Format(ResourceStrings.VideoConferenceLinkIsAvailable, minutesBeforeStart, minutesBeforeEnd), ResourceStrings.VideoConferenceLink, ResourceStrings.OK);

                }
            }
            catch (Exception ex)
            {
                // Any exception from the try block lands here, not only a malformed link, so the
                // user sees the invalid-link message for every failure caught.
                await UserDialogs.Instance.AlertAsync(ResourceStrings.InvalidLink, ResourceStrings.VideoConferenceLink, ResourceStrings.OK);

                // The link is set as an extra on the configured scope before the exception is
                // captured inside the same callback, so the report carries the link that failed.
                Sentry.SentrySdk.ConfigureScope(scope =>
                {
                    scope.SetExtra("Url", VideoConferenceLink);
                    Sentry.SentrySdk.CaptureException(ex);
                });
            }
        }

        /// <summary>
        /// Command that Teacher Rating is Rated
        /// </summary>
        public ICommand TeacherRatingCommand => new Microsoft.Maui.Controls.Command(OnTeacherRating);

        /// <summary>
        /// Opens the teacher rating popup for this lesson, passing its ID together with
        /// RatingType.LessonDiary.
        /// </summary>
        private async void OnTeacherRating()
        {
            await PopupPageNavigation.NavigateAsync(new TeacherRatingPopupPage(new(ID, RatingType.LessonDiary)));
        }
    }

    /// <summary>
    /// Last Homework in course
    /// </summary>
    public class PupilDayHomeworkView : BaseEntityModel
    {
        /// <summary>
        /// Building homework ID
        /// </summary>
        public int TimetableID { get; set; }

        /// <summary>
        /// Homework
        /// </summary>
        public TimetableItemHomework ItemHomework 
        { 
            // Backed by _ItemHomework, which is declared further down beside _HasItemHomework.
            get => _ItemHomework;
            set => SetField(ref _ItemHomework, value);
        }

        /// <summary>
        /// This flag, HasItemCourseInfo and HasItemHomework are stored values only; nothing in this
        /// class derives them from ItemHomework, so they change only when assigned and must be set
        /// alongside it to stay consistent.
        /// </summary>
        private bool _HasItemHomeworkOrCourseInfo;
        public bool HasItemHomeworkOrCourseInfo 
        { 
            get => _HasItemHomeworkOrCourseInfo;
            set => SetField(ref _HasItemHomeworkOrCourseInfo, value);
        }

        /// <summary>
        /// Lesson or Extra Lesson
        /// </summary>
        public LessonType LessonType { get; set; }

        private bool _ShowHomework;
        /// <summary>
        /// If yes display
        /// </summary>
        public bool ShowHomework 
        { 
            get => _ShowHomework;
            set => SetField(ref _ShowHomework, value);
        }

        private bool _HasItemCourseInfo;
        public bool HasItemCourseInfo 
        { 
            get => _HasItemCourseInfo;
            set => SetField(ref _HasItemCourseInfo, value);
        }

        private TimetableItemHomework _ItemHomework;
        private bool _HasItemHomework;
        public bool HasItemHomework 
        { 
            get => _HasItemHomework;
            set => SetField(ref _HasItemHomework, value);
        }
    }

    /// <summary>
    /// Test in lesson
    /// </summary>
    public class DaybookLessonTestModel : BaseEntityModel
    {
        /// <summary>
        /// ID of test
        /// </summary>
        public int TestID { get; set; }

        /// <summary>
        /// ID of test pupil
        /// </summary>
        public int TestPupilID { get; set; }

        /// <summary>
        /// Status
        /// </summary>
        public LessonTestStatus Status { get; set; }

        private string _TestName;
        /// <summary>
        /// Name of test
        /// </summary>
        public string TestName 
        { 
            get => _TestName;
            set => SetField(ref _TestName, value);
        }

        private string _TestDescription;
        /// <summary>
        /// Description of test
        /// </summary>
        public string TestDescription 
        { 
            get => _TestDescription;
            set => SetField(ref _TestDescription, value);
        }

        private string _Additionalnfo;
        /// <summary>
        /// Additional info
        /// </summary>
        public string Additionalnfo 
        { 
            get => _Additionalnfo;
            set => SetField(ref _Additionalnfo, value);
        }

        private bool _IsCompleted;
        /// <summary>
        /// Determines whether it is acompleted
        /// </summary>
        public bool IsCompleted 
        { 
            get => _IsCompleted;
            set => SetField(ref _IsCompleted, value);
        }

        private string _TestColor;
        /// <summary>
        /// Test Color
        /// </summary>
        public string TestColor 
        { 
            get => _TestColor;
            set => SetField(ref _TestColor, value);
        }

        /// <summary>
        /// Initializes daybook test model
        /// </summary>
        public static DaybookLessonTestModel FromModel(Shared.Models.DaybookLessonTestModel model)
        {
            // Copies the identifying fields and status one to one, then derives TestColor:
            // Available, Future and ReadyForReview get the first string when IsCompleted is true
            // and the second when false, and every other status gets the third regardless of
            // IsCompleted. For example Future and not completed takes the second string, while a
            // status outside the three takes the third even when completed.
            var test = new DaybookLessonTestModel
            {
                IsCompleted = model.IsCompleted,
                TestDescription = model.TestDescription,
                TestName = model.TestName,
                TestID = model.TestID,
                TestPupilID = model.TestPupilID,
                Status = model.Status,
                TestColor = (model.Status == LessonTestStatus.Available || model.Status == LessonTestStatus.Future || model.Status == LessonTestStatus.ReadyForReview) ? (model.IsCompleted ? "#27c24c" : "#ff902b") : "#91919c"
            };

            // Additionalnfo is filled only for the same three statuses and stays null for any
            // other, so a status outside them with a due date still gets no note.
            if (model.Status == LessonTestStatus.Available || model.Status == LessonTestStatus.Future || model.Status == LessonTestStatus.ReadyForReview)
            {
                // Both branches format ReadyForReview as "(PupilPoint/MaximunPoint)", so points 7
                // and 10 give "(7/10)"; the due date matters only for Available and Future, which
                // show it in brackets when present and get no note when DueDate is null.
                // ToShortDateString follows the current culture, so the date's layout depends on
                // device settings.
                if (model.DueDate == null)
                {
                    if (model.Status == LessonTestStatus.ReadyForReview)
                        test.Additionalnfo = $"({model.PupilPoint}/{model.MaximunPoint})";
                }
                else
                    if (model.Status == LessonTestStatus.ReadyForReview)
                        test.Additionalnfo = $"({model.PupilPoint}/{model.MaximunPoint})";
                    else
                        test.Additionalnfo = "(" + model.DueDate.Value.ToShortDateString() + ")";
            }

            // The returned model holds no reference to the shared record; DueDate and the points
            // survive only as text inside Additionalnfo.
            return test;
        }
    }

    /// <summary>
    /// Pupils' diaries
    /// </summary>
    public class PupilDiaryEdit : BaseEntityModel
    {
        private int _PupilId;
        public int PupilId 
        { 
            get => _PupilId;
            set => SetField(ref _PupilId, value);
        }

        private string _FullName;
        public string FullName 
        { 
            get => _FullName;
            set => SetField(ref _FullName, value);
        }

        /// <summary>
        /// Replacing the list goes through SetField; changing entries in place does not call this
        /// setter, though each PupilDiaryMark routes its own stored fields through SetField.
        /// </summary>
        private List<PupilDiaryMark> _PupilDiaryMarkList;
        /// <summary>
        /// Mark List
        /// </summary>
        public List<PupilDiaryMark> PupilDiaryMarkList 
        { 
            get => _PupilDiaryMarkList;
            set => SetField(ref _PupilDiaryMarkList, value);
        }
    }

    /// <summary>
    /// Type, Values and EducationalPlanID are plain auto-properties set without SetField, while the
    /// identifier, value and presentation fields below each go through it.
    /// </summary>
    public class PupilDiaryMark : BaseEntityModel
    {
        /// <summary>
        /// Mark Type
        /// </summary>
        public MarkTypeType Type { get; set; }

        /// <summary>
        /// Type Value List
        /// </summary>
        public List<MarkTypeValue> Values { get; set; }

        /// <summary>
        /// The syllabus
        /// </summary>
        public int? EducationalPlanID { get; set; }

        private int? _PupilMarkId;
        /// <summary>
        /// Mark ID
        /// </summary>
        public int? PupilMarkId 
        { 
            get => _PupilMarkId;
            set => SetField(ref _PupilMarkId, value);
        }

        private int _MarkTypeID;
        /// <summary>
        /// Identifier of Mark Type
        /// </summary>
        public int MarkTypeID 
        { 
            get => _MarkTypeID;
            set => SetField(ref _MarkTypeID, value);
        }

        /// <summary>
        /// Mark, MarkTypeValueID and MarkValue are independent stored values; assigning one does
        /// not update the others, so each must be assigned directly.
        /// </summary>
        private int? _Mark;
        /// <summary>
        /// Mark
        /// </summary>
        public int? Mark
        {
            get => _Mark;
            set => SetField(ref _Mark, value);
        }

        private int? _MarkTypeValueID;
        /// <summary>
        /// Identifier of Mark Type Value
        /// </summary>
        public int? MarkTypeValueID
        {
            get => _MarkTypeValueID;
            set => SetField(ref _MarkTypeValueID, value);
        }

        private string _MarkValue;
        /// <summary>
        /// Mark Type value description
        /// </summary>
        public string MarkValue
        {
            get => _MarkValue;
            set => SetField(ref _MarkValue, value);
        }

        private string _Comment;
        /// <summary>
        /// Comment
        /// </summary>
        public string Comment 
        { 
            get => _Comment;
            set => SetField(ref _Comment, value);
        }

        private string _Color;
        /// <summary>
        /// Color
        /// </summary>
        public string Color 
        { 
            get => _Color;
            set => SetField(ref _Color, value);
        }

        /// <summary>
        /// The ids are held as a plain list; changing its contents bypasses the setter.
        /// </summary>
        private List<int> _ClassCharacteristicIDs;
        /// <summary>
        /// ClassCharacteristic
        /// </summary>
        public List<int> ClassCharacteristicIDs 
        { 
            get => _ClassCharacteristicIDs;
            set => SetField(ref _ClassCharacteristicIDs, value);
        }
    }

    /// <summary>
    /// Model for passing values when choosing in diary report
    /// </summary>
    public class DiarySelectedModel : BaseEntityModel
    {
        /// <summary>
        /// Selected index
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// Selected Day
        /// </summary>
        public DateTime? Day { get; set; }

        /// <summary>
        /// Only Name goes through SetField; Index and Day are auto-properties, and Day is nullable
        /// so a selection can carry no date.
        /// </summary>
        private string _Name;
        /// <summary>
        /// Selected Name
        /// </summary>
        public string Name 
        { 
            get => _Name;
            set => SetField(ref _Name, value);
        }
    }

    /// <summary>
    /// Holds one evaluation entry; Date and Type are auto-properties set without SetField, while
    /// Id, Name and ImageSource go through it.
    /// </summary>
    public class PupilEvaluation : BaseEntityModel
    {
        /// <summary>
        /// Time of sending
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        /// Type of assessment
        /// </summary>
        public EvaluationType Type { get; set; }

        private int _Id;
        /// <summary>
        /// Identifier
        /// </summary>
        public int Id 
        { 
            get => _Id;
            set => SetField(ref _Id, value);
        }

        /// <summary>
        /// Name of evaluation
        /// </summary>
        private string _Name;
        public string Name 
        { 
            get => _Name;
            set => SetField(ref _Name, value);
        }

        /// <summary>
        /// Source of image
        /// </summary>
        private ImageSource _ImageSource;
        /// <summary>
        /// The entry's display image, assigned as a whole object; nothing in this class builds it
        /// from Type.
        /// </summary>
        public ImageSource ImageSource
        {
            get => _ImageSource;
            set => SetField(ref _ImageSource, value);
        }
    }

    /// <summary>
    /// One lesson task row; Status is an auto-property and does not update StatusName or
    /// StatusColor, so OnEditHomework sets all three in turn.
    /// </summary>
    public class PupilLessonTask : BaseEntityModel
    {
        /// <summary>
        /// Building lesson id
        /// </summary>
        public int LessonID { get; set; }

        /// <summary>
        /// Date of lesson
        /// </summary>
        public DateTime Day { get; set; }

        /// <summary>
        /// Deadline day
        /// </summary>
        public DateTime DeadlineDay { get; set; }

        /// <summary>
        /// Start time of lesson
        /// </summary>
        public TimeSpan StartTime { get; set; }

        /// <summary>
        /// End time of lesson
        /// </summary>
        public TimeSpan EndTime { get; set; }

        /// <summary>
        /// Status
        /// </summary>
        public LessonTaskDetailStatus Status { get; set; }

        /// <summary>
        /// Display deadline day
        /// </summary>
        public bool ShowDeadlineDay { get; set; }

        /// <summary>
        /// Lesson or Extra Lesson
        /// </summary>
        public LessonType LessonType { get; set; }

        private string _Time;
        /// <summary>
        /// Lesson time
        /// </summary>
        public string Time 
        { 
            get => _Time;
            set => SetField(ref _Time, value);
        }

        private string _DisciplineName;
        /// <summary>
        /// Name of Discipline
        /// </summary>
        public string DisciplineName 
        { 
            get => _DisciplineName;
            set => SetField(ref _DisciplineName, value);
        }

        private string _Topic;
        /// <summary>
        /// Lesson topic
        /// </summary>
        public string Topic 
        { 
            get => _Topic;
            set => SetField(ref _Topic, value);
        }

        /// <summary>
        /// OnLessonTest reads Test.Status directly, so rows bound to LessonTestCommand need a Test
        /// set.
        /// </summary>
        private DaybookLessonTestModel _Test;
        /// <summary>
        /// Test
        /// </summary>
        public DaybookLessonTestModel Test 
        { 
            get => _Test;
            set => SetField(ref _Test, value);
        }

        /// <summary>
        /// OnShowLesson reads CourseLessonURL and CourseLessonFiles from here, and OnEditHomework
        /// replaces it with the homework the answer page hands back.
        /// </summary>
        private TimetableItemHomework _ItemHomework;
        /// <summary>
        /// Homework
        /// </summary>
        public TimetableItemHomework ItemHomework 
        { 
            get => _ItemHomework;
            set => SetField(ref _ItemHomework, value);
        }

        private bool _IsTest;
        /// <summary>
        /// Determines whether it is a test or a task
        /// </summary>
        public bool IsTest 
        { 
            get => _IsTest;
            set => SetField(ref _IsTest, value);
        }

        private bool _HasItemCourseInfo;
        /// <summary>
        /// Has Online Course Info
        /// </summary>
        public bool HasItemCourseInfo 
        { 
            get => _HasItemCourseInfo;
            set => SetField(ref _HasItemCourseInfo, value);
        }

        private string _StatusName;
        /// <summary>
        /// Status Name
        /// </summary>
        public string StatusName 
        { 
            get => _StatusName;
            set => SetField(ref _StatusName, value);
        }

        private Microsoft.Maui.Graphics.Color _StatusColor;
        /// <summary>
        /// Status Color
        /// </summary>
        public Microsoft.Maui.Graphics.Color StatusColor 
        { 
            get => _StatusColor;
            set => SetField(ref _StatusColor, value);
        }

        /// <summary>
        /// Mark texts as plain strings; changes inside the list do not pass through the setter.
        /// </summary>
        private List<string> _Marks;
        /// <summary>
        /// List of marks
        /// </summary>
        public List<string> Marks 
        { 
            get => _Marks;
            set => SetField(ref _Marks, value);
        }

        /// <summary>
        /// Command for showing the task detail
        /// </summary>
        public ICommand ShowLessonCommand => new Microsoft.Maui.Controls.Command<PupilLessonTask>(OnShowLesson);
        /// <summary>
        /// Command for editing the homework
        /// </summary>
        public ICommand EditHomeworkCommand => new Microsoft.Maui.Controls.Command<PupilLessonTask>(OnEditHomework);
        /// <summary>
        /// Command for testing in lesson
        /// </summary>
        public ICommand LessonTestCommand => new Microsoft.Maui.Controls.Command<PupilLessonTask>(OnLessonTest);

        /// <summary>
        /// All three handlers act on the PupilLessonTask passed as the command parameter, not on
        /// the instance that owns the command, so the view has to bind the item as the
        /// CommandParameter. This one opens the homework answer page for the row's lesson, passing
        /// LessonID as TimetableID and IsLastHomework as false.
        /// </summary>
        private async void OnEditHomework(PupilLessonTask model)
        {
            await Base.Page.PageNavigation.NavigateAsync<Pages.Lessons.LessonHomeworkAnswerViewModel, Pages.Lessons.LessonHomeworkAnswerPage>(new Pages.Lessons.LessonHomeworkInitialModel
            {
                ApplyAction = (TimetableItemHomework homework) =>
                {
                    // ApplyAction runs when the answer page hands back the edited homework; it
                    // overwrites the row's homework, then recomputes status, name and color in
                    // that order, because the name and color are read from the new status.
                    model.ItemHomework = homework;
                    // A non-empty answer text or at least one attached file makes the task
                    // Awaiting; with neither it returns to Available. For example, clearing the
                    // text but keeping one file still gives Awaiting.
                    model.Status = !string.IsNullOrEmpty(homework.HomeworkAnswer) || homework.Files.Any() ? LessonTaskDetailStatus.Awaiting : LessonTaskDetailStatus.Available;
                    model.StatusName = GetStatusName(model.Status);
                    model.StatusColor = GetStatusColor(model.Status);
                },
                ItemHomework = model.ItemHomework,
                LessonType = model.LessonType,
                TimetableID = model.LessonID,
                IsLastHomework = false
            });
        }

        /// <summary>
        /// Opens the course lesson in a web view popup only when the homework has a course lesson
        /// URL or at least one course file; the ?. chain with == true treats a missing homework or
        /// file list as having none.
        /// </summary>
        private async void OnShowLesson(PupilLessonTask model)
        {
            if (model.ItemHomework?.CourseLessonURL != null || model.ItemHomework?.CourseLessonFiles?.Any() == true)
            {
                // The popup opens only when VerifyConnection, called with
                // ConnectionMissingAction.ConnectionMessage, returns true; it receives both the
                // URL and the files, so one of them may be null or empty on its own.
                if (RestServiceClient.VerifyConnection(ConnectionMissingAction.ConnectionMessage, true, "OnShowLessonView"))
                    await PopupPageNavigation.NavigateAsync(new Base.Popups.WebViewPopupPage(new Base.Popups.WebViewViewModel
                    {
                        HeaderText = ResourceStrings.Lesson,
                        ShowFiles = true,
                        WebPageURL = model.ItemHomework.CourseLessonURL,
                        Files = model.ItemHomework.CourseLessonFiles
                    }));
            }
        }

        /// <summary>
        /// Opens the test page only for Available, Future and ReadyForReview, the same three
        /// statuses that FromModel colors and annotates; other statuses do nothing.
        /// </summary>
        private async void OnLessonTest(PupilLessonTask model)
        {
            // The query passes TestPupilID, not TestID, as testID, and reviewMode is 1 only for
            // ReadyForReview. For example TestPupilID 42 with status Future gives
            // testID=42&reviewMode=0&isMobile=true.
            if (model.Test.Status == LessonTestStatus.Available || model.Test.Status == LessonTestStatus.Future || model.Test.Status == LessonTestStatus.ReadyForReview)
                await PopupPageNavigation.NavigateAsync(new WebPopupPage(new WebViewModel($"/PupilLesson/TestQuestion?testID={model.Test.TestPupilID}&reviewMode={(model.Test.Status == LessonTestStatus.ReadyForReview ? "1" : "0")}&isMobile=true", ResourceStrings.Test)));
        }

        /// <summary>
        /// Maps a status to its localized label; NotAvailable and any value without its own case
        /// share the default label.
        /// </summary>
        public static string GetStatusName(LessonTaskDetailStatus status)
        {
            switch (status)
            {
                case LessonTaskDetailStatus.Done:
                    return ResourceStrings.TaskDone;
                case LessonTaskDetailStatus.Available:
                    return ResourceStrings.TaskAvailable;
                case LessonTaskDetailStatus.Awaiting:
                    return ResourceStrings.TaskAwaiting;
                case LessonTaskDetailStatus.NotAvailable:
                default:
                    return ResourceStrings.TaskNotAvailable;
            }
        }

        /// <summary>
        /// Gives the color matching GetStatusName's cases; Done and Awaiting use the same hex
        /// strings as the completed and pending test colors in FromModel.
        /// </summary>
        public static Microsoft.Maui.Graphics.Color GetStatusColor(LessonTaskDetailStatus status)
        {
            switch (status)
            {
                case LessonTaskDetailStatus.Done:
                    return Microsoft.Maui.Graphics.Color.FromArgb("#27c24c");
                case LessonTaskDetailStatus.Available:
                    return Microsoft.Maui.Graphics.Color.FromArgb("#5d9cec");
                case LessonTaskDetailStatus.Awaiting:
                    return Microsoft.Maui.Graphics.Color.FromArgb("#ff902b");
                case LessonTaskDetailStatus.NotAvailable:
                default:
                    // The fallback reads Neutral600Color from the running application's resources,
                    // so it needs Application.Current and that key to exist, and the cast requires
                    // the resource to be a Color.
                    return (Microsoft.Maui.Graphics.Color)Microsoft.Maui.Controls.Application.Current.Resources["Neutral600Color"];
            }
        }
    }

    /// <summary>
    /// Groups a named summary with its detail marks; IsDetailVisible is only a display toggle and
    /// does not change MarkDetails.
    /// </summary>
    public class PupilMark : BaseEntityModel
    {
        private string _Name;
        /// <summary>
        /// Name by which will be shown
        /// </summary>
        public string Name 
        { 
            get => _Name;
            set => SetField(ref _Name, value);
        }

        private string _Summary;
        /// <summary>
        /// Summary
        /// </summary>
        public string Summary 
        { 
            get => _Summary;
            set => SetField(ref _Summary, value);
        }

        private bool _IsDetailVisible;
        /// <summary>
        /// Determines whether the item detail collapsed panel is visible
        /// </summary>
        public bool IsDetailVisible
        { 
            get => _IsDetailVisible;
            set => SetField(ref _IsDetailVisible, value);
        }

        private List<PupilMarkDetail> _MarkDetails;
        /// <summary>
        /// List of marks
        /// </summary>
        public List<PupilMarkDetail> MarkDetails 
        { 
            get => _MarkDetails;
            set => SetField(ref _MarkDetails, value);
        }
    }

    /// <summary>
    /// Pairs a mark's display text with its description; both are independent strings stored
    /// through SetField.
    /// </summary>
    public class PupilMarkDetail : BaseEntityModel
    {
        private string _Mark;
        /// <summary>
        /// Name by which will be shown
        /// </summary>
        public string Mark 
        { 
            get => _Mark;
            set => SetField(ref _Mark, value);
        }

        private string _MarkDescription;
        /// <summary>
        /// Mark description
        /// </summary>
        public string MarkDescription 
        { 
            get => _MarkDescription;
            set => SetField(ref _MarkDescription, value);
        }
    }
}
