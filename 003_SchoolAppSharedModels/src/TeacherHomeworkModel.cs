/*
 * Carries a teacher's view of pupils' homework and the teacher's reply. TeacherHomeworkModel
 * groups answers by the kind of lesson they came from: class lessons, workshops and courses, each
 * keyed by its own timetable-pupil ID. Class lesson and course entries carry a mark type, a mark
 * and a comment, while workshop entries carry none. ShowMarkComment is one flag for the whole
 * response, and TeacherHomeworkLessonSaveModel sends the review back with one field per ID kind.
 */
using System.Collections.Generic;

namespace SchoolApp.Shared.Models
{
    public class TeacherHomeworkModel
    {
        public List<TeacherHomeworkLessonModel> Homeworks { get; set; }
        public List<TeacherWorkshopHomeworkLessonModel> WorkshopHomeworks { get; set; }
        public List<TeacherCourseHomeworkLessonModel> CourseHomeworks { get; set; }
        public bool ShowMarkComment { get; set; }
    }

    /// <summary>
    /// Day is non-nullable here, unlike on the workshop and course entries, so a class lesson entry
    /// holds DateTime.MinValue when no date was set.
    /// </summary>
    public class TeacherHomeworkLessonModel
    {
        public int PupilID { get; set; }
        public string PupilFullName { get; set; }
        public string ClassName { get; set; }
        public int ClassLessonTimetablePupilID { get; set; }
        public string Homework { get; set; }
        public string HomeworkAnswer { get; set; }
        public List<SchoolApp.Shared.Helpers.FileStorageModel> HomeworkAnswerFiles { get; set; }
        public System.DateTime? HomeworkCompleteDate { get; set; }
        public string Topic { get; set; }
        public string DisciplineName { get; set; }
        public System.DateTime Day { get; set; }
        public string TimeString { get; set; }
        public MarkTypeModel HomeworkMarkType { get; set; }
        public int? Mark { get; set; }
        public string MarkComment { get; set; }
    }

    /// <summary>
    /// Has no mark type, mark or mark comment, so a workshop homework entry carries an answer and
    /// dates but no mark.
    /// </summary>
    public class TeacherWorkshopHomeworkLessonModel
    {
        public int PupilID { get; set; }
        public string PupilFullName { get; set; }
        public string ClassName { get; set; }
        public int WorkshopTimetablePupilID { get; set; }
        public string Homework { get; set; }
        public string HomeworkAnswer { get; set; }
        public List<SchoolApp.Shared.Helpers.FileStorageModel> HomeworkAnswerFiles { get; set; }
        public System.DateTime? HomeworkCompleteDate { get; set; }
        public string Topic { get; set; }
        public string WorkshopName { get; set; }
        public System.DateTime? Day { get; set; }
    }

    public class TeacherCourseHomeworkLessonModel
    {
        public int PupilID { get; set; }
        public string PupilFullName { get; set; }
        public string ClassName { get; set; }
        public int ClassCourseTimetablePupilID { get; set; }
        public string Homework { get; set; }
        public string HomeworkAnswer { get; set; }
        public List<SchoolApp.Shared.Helpers.FileStorageModel> HomeworkAnswerFiles { get; set; }
        public System.DateTime? HomeworkCompleteDate { get; set; }
        public string Topic { get; set; }
        public string DisciplineName { get; set; }
        public System.DateTime? Day { get; set; }
        public MarkTypeModel HomeworkMarkType { get; set; }
        public int? Mark { get; set; }
        public string MarkComment { get; set; }
    }


    /// <summary>
    /// All three timetable-pupil IDs are plain ints, so any left unset arrive as 0. MarkTypeID and
    /// Mark are nullable, so a review can be saved without a mark.
    /// </summary>
    public class TeacherHomeworkLessonSaveModel
    {
        public int PupilID { get; set; }
        public int ClassLessonTimetablePupilID { get; set; }
        public int ClassCourseTimetablePupilID { get; set; }
        public int WorkshopTimetablePupilID { get; set; }
        public bool IsReviewed { get; set; }
        public int? MarkTypeID { get; set; }
        public int? Mark { get; set; }
        public string MarkComment { get; set; }
    }
}
