/*
 * Per-school settings tree: the root holds timetable, person, education and notification sections,
 * menu items, flags, a version string and a UTC offset. The constructor creates only the timetable
 * and education sections; PersonSettings and NotificationSettings start null and must be assigned
 * or checked before use. Several values get defaults from property initializers. The timetable
 * section passes its last day setting and work days to DatetimeHelper for a given date.
 */
using SchoolApp.Shared.Extensions;
using System;
using System.Collections.Generic;

namespace SchoolApp.Shared.Models
{
    public class SchoolSettings
    {
        /// <summary>
        /// Creates two of the four sections, so timetable and education values can be read right
        /// after construction.
        /// </summary>
        public SchoolSettings()
        {
            TimetableSettings = new SchoolTimetableSettings();
            EducationSettings = new EducationSettings();
        }

        /// <summary>
        /// Obsolete, so any use draws a warning; it still defaults to a fixed zone name string.
        /// </summary>
        [Obsolete("2023-06-14")]
        public string SchoolLocalTimeZone { get; set; } = "Europe/Kiev";

        public SchoolTimetableSettings TimetableSettings { get; set; }
        public PersonSettings PersonSettings { get; set; }
        public EducationSettings EducationSettings { get; set; }
        public NotificationSettings NotificationSettings { get; set; }

        public List<AppMenuItem> AppMenuItems { get; set; }

        public bool HasParentSubscriptions { get; set; }

        public string Version { get; set; }

        public bool HideRuLanguage { get; set; }

        /// <summary>
        /// A TimeSpan that is zero, meaning no offset from UTC, until set.
        /// </summary>
        public TimeSpan SchoolLocalTimeUtcOffset { get; set; }
    }

    public class SchoolTimetableSettings
    {
        /// <summary>
        /// Stored as an int; the default is DayOfWeek.Friday, which is 5.
        /// </summary>
        public int TimetableLastDay { get; set; } = (int)DayOfWeek.Friday;
        public List<DateTime> WorkDays { get; set; } = new List<DateTime>();
        public decimal SchoolMarkMin { get; set; }
        /// <summary>
        /// With the defaults, marks run from 0 (SchoolMarkMin has no initializer) to 10, with an
        /// interval of 0.5.
        /// </summary>
        public decimal SchoolMarkInterval { get; set; } = (decimal)0.5;
        public decimal SchoolMarkMax { get; set; } = 10;
        public bool ShowOnlinePupilPresence { get; set; }
        public bool ShowSchoolMarks { get; set; } = true;
        public bool ShowTeacherEvaluationsInLessons { get; set; }
        public bool ShowTeacherEvaluationsInWorkshops { get; set; }
        /// <summary>
        /// Passes the date, the last day setting and the work days to DatetimeHelper; a null
        /// WorkDays is replaced by an empty list, so the helper never receives null.
        /// </summary>
        public int GetTimetableLastDay(DateTime date) => DatetimeHelper.GetTimetableLastDay(date, TimetableLastDay, WorkDays ?? new List<DateTime>());
    }

    public class NotificationSettings
    {
        public bool HasAdditionalNotifications { get; set; }
        public string NotificationServerUrl { get; set; }
    }

    public class PersonSettings
    {
        public bool ShowSiteOnMobile { get; set; }
        public bool ShowPaymentNameInPaymentPurpose { get; set; }

        public bool IncludePaymentWayForPay { get; set; }

        public bool IsPaymentV2 { get; set; }

        public PhotoEditingType PhotoEditingType { get; set; }

        public bool ShowPupilNumbering { get; set; }
        public bool ShowPupilPhoto { get; set; }
        public int WorkshopNameID { get; set; }
        public int ClassNameID { get; set; }
        public int PupilNameID { get; set; }
        public int TeacherNameID { get; set; }
        public string ClassTeacherName { get; set; } = "Ментор";
        public bool AllowToLimitTheNumberOfOrdersPerMeal { get; set; }
        /// <summary>
        /// Defaults to 1, while AllowToLimitTheNumberOfOrdersPerMeal defaults to false.
        /// </summary>
        public int MaxNumberOfOrdersForOneMeal { get; set; } = 1;
        public bool AllowChatOwnersEditAllMessages { get; set; }
        public bool AllowClassMessageReactionsToTeachers { get; set; }
        public bool HasDeactivate { get; set; }
        public bool CreateNewsForTeachers { get; set; }
    }

    public class EducationSettings
    {
        /// <summary>
        /// The three name strings default to fixed texts, so they are not null after construction
        /// unless set to null.
        /// </summary>
        public string ClassworkName { get; set; } = "Тест у класі";
        public string HomeworkName { get; set; } = "Тест додому";
        public string LessonHomeworkName { get; set; } = "Домашнє завдання";

        public bool ShowPreviousHomework { get; set; } = true;
        public bool ShowHomework { get; set; } = true;
        public bool ShowClassworkTest { get; set; } = true; // Show test for lesson
        public bool ShowHomeworkTest { get; set; } = true;

        public bool ShowTopicNumbersInCourses { get; set; }

        public bool ShowVideoConferenceLinks { get; set; }
        public int VideoConferenceMinutesBeforeStart { get; set; } = 30;
        public int VideoConferenceMinutesBeforeEnd { get; set; } = 15;

        public bool HasSTVideoConference { get; set; }

        public bool AllowPhotoView { get; set; }
        public bool AllowPhotoEdit { get; set; }
        public bool AllowHomeworkPhotoEdit { get; set; }
        public bool AllowHomeworkAnswer { get; set; }
        public bool ShowMarkComment { get; set; }
        public bool ShowCourseGraphs { get; set; } = true;
        public bool SynchronizeDayPresenceToLessons { get; set; }
        public bool ShowWorkshopEducationalPart { get; set; }
    }
}
