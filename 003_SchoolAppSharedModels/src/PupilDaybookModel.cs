/*
 * Holds a pupil's daybook as a list of lessons. Each lesson has its time slot, discipline, topic,
 * homework, marks, attendance, points, comments, and class and homework tests. Marks carry a type,
 * colour, value and optional maximum. Tests carry a status, a due date, and the pupil's points and
 * the maximum points.
 */
using System;
using System.Collections.Generic;

namespace SchoolApp.Shared.Models
{

    public class PupilDaybookData
    {
        public List<DaybookLessonModel> DaybookLessonList { get; set; }
    }

    public class DaybookLessonModel
    {
        public int LessonID { get; set; }
        public DateTime Day { get; set; }
        public TimeSpan StartTime { get; set; }
        public TimeSpan EndTime { get; set; }
        public string DisciplineName { get; set; }
        public string Topic { get; set; }
        public string Notes { get; set; }
        public string VideoConferenceLink { get; set; }
        public TimetableHomeworkModel Homework { get; set; }
        /// <summary>
        /// LastHomework is marked Obsolete in favour of the list LastHomeworks. Both properties
        /// still exist and can be set.
        /// </summary>
        [Obsolete("Use LastHomeworks 2023-12-12")]
        public TimetableHomeworkModel LastHomework { get; set; }
        public List<TimetableHomeworkModel> LastHomeworks { get; set; }
        public string TeacherFullName { get; set; }
        public string ClassroomName { get; set; }
        public List<DaybookLessonMarkModel> Marks { get; set; }

        /// <summary>
        /// IsPresent and IsOnline are nullable, so a lesson can have no attendance value at all,
        /// which is distinct from false.
        /// </summary>
        public bool? IsPresent { get; set; }
        public bool? IsOnline { get; set; }
        public int LatenessTime { get; set; }
        /// <summary>
        /// Points can be null, unlike the int LatenessTime, which defaults to 0.
        /// </summary>
        public decimal? Points { get; set; }
        public string Comment { get; set; }
        public string CommentAudioUrl { get; set; }
        public int? CourseLessonID { get; set; }
        public List<DaybookLessonTestModel> ClassTestModels { get; set; }
        public List<DaybookLessonTestModel> HomeworkTestModels { get; set; }
        public LessonType LessonType { get; set; }
    }

    public class DaybookLessonMarkModel
    {
        public string MarkTypeName { get; set; }
        public string Color { get; set; }
        public bool IsDefault { get; set; }
        public int Mark { get; set; }
        public string Comment { get; set; }
        public string MarkTypeValueName { get; set; }
        public DateTime? Day { get; set; }
        /// <summary>
        /// When MaximumMark is null, this model gives Mark no upper bound.
        /// </summary>
        public int? MaximumMark { get; set; }
        public List<int> ClassCharacteristicIDs { get; set; }
    }

    public class DaybookLessonTestModel
    {
        public int TestID { get; set; }
        public string TestName { get; set; }
        public string TestDescription { get; set; }
        public int TestPupilID { get; set; }

        public LessonTestStatus Status { get; set; }
        public bool IsCompleted { get; set; }
        public DateTime? DueDate { get; set; }
        public decimal PupilPoint { get; set; }
        public decimal MaximunPoint { get; set; }
    }

}
