/*
 * Presents one timetable entry from a pupil's side: day and times, topic, notes, teacher name,
 * presence, mark, comment with optional audio, lateness, course lesson URL and homework. IsPresent
 * and Mark are nullable, so null stays distinct from false or zero. Two commands act on it: one
 * opens the video conference link only within a time window set by school settings, and the other
 * opens the comment audio URL.
 */
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Session;
using SchoolApp.Base.ViewModels;
using SchoolApp.Resx;
using SchoolApp.Shared.Models;
using System;
using System.Windows.Input;

namespace SchoolApp.Models
{
    public class TimetableItemView : BaseEntityModel
    {
        /// <summary>
        /// Day, StartTime and EndTime are plain auto-properties with no SetField call;
        /// OnVideoConferenceLink reads them to decide whether the link is open.
        /// </summary>
        public DateTime Day { get; set; }
        public TimeSpan StartTime { get; set; }
        public TimeSpan EndTime { get; set; }

        private int _Id;
        public int Id
        {
            get { return _Id; }
            set { SetField(ref _Id, value, nameof(Id)); }
        }

        private TimetableType _Type;
        public TimetableType Type
        {
            get { return _Type; }
            set { SetField(ref _Type, value, nameof(Type)); }
        }

        private string _Topic;
        /// <summary>
        /// Description of the timetable item
        /// </summary>
        public string Topic
        {
            get { return _Topic; }
            set { SetField(ref _Topic, value, nameof(Topic)); }
        }

        private string _Notes;
        public string Notes
        {
            get { return _Notes; }
            set { SetField(ref _Notes, value, nameof(Notes)); }
        }

        private string _TeacherFullName;
        public string TeacherFullName
        {
            get { return _TeacherFullName; }
            set { SetField(ref _TeacherFullName, value, nameof(TeacherFullName)); }
        }

        private string _ItemName;
        /// <summary>
        /// Item name depend on TimetableType
        /// </summary>
        public string ItemName
        {
            get { return _ItemName; }
            set { SetField(ref _ItemName, value, nameof(ItemName)); }
        }

        private bool? _IsPresent;
        public bool? IsPresent
        {
            get { return _IsPresent; }
            set { SetField(ref _IsPresent, value, nameof(IsPresent)); }
        }

        private decimal? _Mark;
        public decimal? Mark
        {
            get { return _Mark; }
            set { SetField(ref _Mark, value, nameof(Mark)); }
        }

        private string _Comment;
        public string Comment
        {
            get { return _Comment; }
            set { SetField(ref _Comment, value, nameof(Comment)); }
        }

        private string _CommentAudioUrl;
        public string CommentAudioUrl
        {
            get { return _CommentAudioUrl; }
            set { SetField(ref _CommentAudioUrl, value, nameof(CommentAudioUrl)); }
        }

        private int _LatenessTime;
        /// <summary>
        /// Lateness in minuts
        /// </summary>
        public int LatenessTime
        {
            get { return _LatenessTime; }
            set { SetField(ref _LatenessTime, value, nameof(LatenessTime)); }
        }

        private string _CourseLessonURL;
        public string CourseLessonURL
        {
            get { return _CourseLessonURL; }
            set { SetField(ref _CourseLessonURL, value, nameof(CourseLessonURL)); }
        }

        private bool _HasHomework;
        public bool HasHomework
        {
            get { return _HasHomework; }
            set { SetField(ref _HasHomework, value, nameof(HasHomework)); }
        }

        /// <summary>
        /// ItemHomework is replaced as a whole through SetField; HasHomework is a separate flag,
        /// not derived from it.
        /// </summary>
        private TimetableItemHomework _ItemHomework;
        public TimetableItemHomework ItemHomework
        {
            get { return _ItemHomework; }
            set { SetField(ref _ItemHomework, value, nameof(ItemHomework)); }
        }

        private string _VideoConferenceLink;
        public string VideoConferenceLink
        {
            get { return _VideoConferenceLink; }
            set { SetField(ref _VideoConferenceLink, value, nameof(VideoConferenceLink)); }
        }

        /// <summary>
        /// Each read builds a new Command bound to the handler below.
        /// </summary>
        public ICommand VideoConferenceLinkCommand => new Command(OnVideoConferenceLink);

        public ICommand CommentAudioUrlCommand => new Command(OnCommentAudioUrl);

        /// <summary>
        /// Because this method is async void, the try/catch here is where its exceptions are
        /// caught; they are sent to Sentry and the user sees nothing. A blank link does nothing.
        /// </summary>
        private async void OnVideoConferenceLink()
        {
            try
            {
                if (!String.IsNullOrWhiteSpace(VideoConferenceLink))
                {
                    ISession session = ServiceHelper.GetService<ISession>();
                    // Without settings, the window opens 30 minutes before StartTime and closes 15
                    // minutes before EndTime.
                    int minutesBeforeStart = session.School.SchoolSettings?.EducationSettings?.VideoConferenceMinutesBeforeStart ?? 30;
                    int minutesBeforeEnd = session.School.SchoolSettings?.EducationSettings?.VideoConferenceMinutesBeforeEnd ?? 15;
                    DateTime actualTime = session.School.ToSchoolLocalTime(DateTime.Now);
                    // Worked example with StartTime 10:00, EndTime 10:45 and the defaults. At
                    // 09:40, 10:10 is past the start and 09:55 is before the end, so the link
                    // opens. At 09:20, 09:50 is before 10:00, and at 10:35, 10:50 is past 10:45,
                    // so both times show the alert. Adding minutes near midnight moves into the
                    // next day, and TimeOfDay then wraps to a small value.
                    if (actualTime.Date == Day.Date && StartTime <= actualTime.AddMinutes(minutesBeforeStart).TimeOfDay && actualTime.AddMinutes(minutesBeforeEnd).TimeOfDay <= EndTime)
                        await Base.RestService.RestServiceClient.OpenVideoConferenceLink(VideoConferenceLink);
                    else
                        await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(string.Format(ResourceStrings.VideoConferenceLinkIsAvailable, minutesBeforeStart, minutesBeforeEnd), ResourceStrings.VideoConferenceLink, ResourceStrings.OK);
                }
            }
            catch (Exception x)
            {
                Sentry.SentrySdk.CaptureException(x);
            }
        }

        /// <summary>
        /// Opens CommentAudioUrl only when it is not blank; unlike OnVideoConferenceLink, it has no
        /// time window.
        /// </summary>
        private async void OnCommentAudioUrl()
        {
            if (!String.IsNullOrWhiteSpace(CommentAudioUrl))
                await Base.RestService.RestServiceClient.OpenUrlAsync(CommentAudioUrl);
        }
    }
}
