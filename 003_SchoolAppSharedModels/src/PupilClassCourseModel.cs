/*
 * Carries a pupil's class courses and their lessons. PupilClassCourseListData pairs school periods
 * with course summaries; each summary has a PeriodID and three charts of dated values.
 * PupilClassCourseData lists the lessons of one course, each with files, homework, marks, a
 * comment and class and homework tests.
 */
using System;
using System.Linq;

namespace SchoolApp.Shared.Models
{
    public class PupilClassCourseListData
    {
        /// <summary>
        /// The file imports only System and System.Linq, so every List here is written with its
        /// full namespace.
        /// </summary>
        public System.Collections.Generic.List<SchoolPeriodModel> SchoolPeriodList { get; set; }
        public System.Collections.Generic.List<PupilClassCourseInfo> ClassCourseList { get; set; }
    }

    public class PupilClassCourseInfo
    {
        public int ID { get; set; }
        public int PeriodID { get; set; }
        public bool IsWholeYear { get; set; }
        public string Name { get; set; }
        public string DisciplineName { get; set; }
        public string TeacherFullName { get; set; }
        /// <summary>
        /// Any of the three charts may be null. IsEmpty covers a null point list but not a null
        /// chart, so a chart reference needs its own null check before IsEmpty is called.
        /// </summary>
        public PupilChartModel IdealPupilChart { get; set; }
        public PupilChartModel CurrentPupilChart { get; set; }
        public PupilChartModel FuturePupilChart { get; set; }
    }

    public class PupilChartModel
    {
        public System.Collections.Generic.List<PupilChartPointModel> Points { get; set; }

        /// <summary>
        /// Returns true when Points is null or holds no items. One point at any value, even 0,
        /// makes the chart non-empty.
        /// </summary>
        public bool IsEmpty()
        {
            return Points == null || !Points.Any();
        }
    }

    public class PupilChartPointModel
    {
        public DateTime Date { get; set; }
        public double Value { get; set; }
    }

    public class PupilClassCourseData
    {
        public int ClassCourseID { get; set; }
        /// <summary>
        /// The attribute keeps the server's JSON key (its C is Cyrillic), which is also the cached key, byte for byte.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("IsСonsecutive")]
        public bool IsConsecutive { get; set; }
        public System.Collections.Generic.List<PupilCourseLessonModel> CourseLessonList { get; set; }
    }

    public class PupilCourseLessonModel
    {
        public int ID { get; set; }
        public int LessonID { get; set; }
        /// <summary>
        /// Index is a plain int; nothing in this model keeps it unique or in order.
        /// </summary>
        public int Index { get; set; }
        public string Topic { get; set; }
        public bool IsCompleted { get; set; }
        public Helpers.FileStorageModel CourseLesson { get; set; }
        public System.Collections.Generic.List<Helpers.FileStorageModel> Files { get; set; }
        public TimetableHomeworkModel Homework { get; set; }
        public System.Collections.Generic.List<DaybookLessonMarkModel> Marks { get; set; }
        public string Comment { get; set; }
        public System.Collections.Generic.List<DaybookLessonTestModel> ClassTestModels { get; set; }
        public System.Collections.Generic.List<DaybookLessonTestModel> HomeworkTestModels { get; set; }
    }
}
