/*
 * Diary data shapes. DiaryData bundles a date range, mark types and marks nested by discipline,
 * class and lesson, down to one DiaryLessonPupilMarkModel per mark. Saving sends only changed
 * marks, wrapped with a LessonType in DiaryDisciplineClassSaveModel. Pupil-side types either
 * extend the lesson shape with topic, attendance and homework, or flatten marks into rows with
 * time and discipline name.
 */
using System;
using System.Collections.Generic;
using SchoolApp.Shared.Helpers;

namespace SchoolApp.Shared.Models
{
    public class DiaryData
    {
        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        /// <summary>
        /// Nullable: the data may name no school period.
        /// </summary>
        public int? SchooldPeriodID { get; set; }

        public List<MarkTypeModel> MarkTypes { get; set; }

        /// <summary>
        /// Timetabled lessons and course lessons come as two parallel lists, each nested by
        /// discipline, class and lesson, then pupil marks.
        /// </summary>
        public List<DiaryDisciplineModel> DiaryDisciplineList { get; set; }

        public List<DiaryDisciplineCourseModel> DiaryDisciplineCourseList { get; set; }
    }

    public class DiaryDisciplineModel
    {
        public int DisciplineID { get; set; }

        public string DisciplineName { get; set; }

        public List<DiaryDisciplineClassModel> DiaryDisciplineClassList { get; set; }
    }

    public class DiaryDisciplineCourseModel
    {
        public int DisciplineID { get; set; }
        
        public string DisciplineName { get; set; }
        
        public List<DiaryDisciplineClassCourseModel> DiaryDisciplineClassCourseList { get; set; }
    }

    /// <summary>
    /// Per class: its lessons, its pupil list, and a DiaryDataClassLessonID with its lesson type.
    /// </summary>
    public class DiaryDisciplineClassModel
    {
        public int ClassID { get; set; }

        public string ClassName { get; set; }

        public int DiaryDataClassLessonID { get; set; }

        public DiaryDataClassLessonType DiaryDataClassLessonType { get; set; }

        public List<DiaryDisciplineClassLessonModel> DiaryDisciplineClassLessonList { get; set; }

        public List<PupilSimpleModel> ClassPupilList { get; set; }
    }

    public class DiaryDisciplineClassCourseModel
    {
        public int ClassID { get; set; }

        public string ClassName { get; set; }

        public int DiaryDataClassLessonID { get; set; }

        public DiaryDataClassLessonType DiaryDataClassLessonType { get; set; }

        public List<DiaryDisciplineClassCourseLessonModel> DiaryDisciplineClassCourseLessonList { get; set; }

        public List<PupilSimpleModel> ClassPupilList { get; set; }
    }

    /// <summary>
    /// One timetabled lesson: StartTime and EndTime are TimeSpan values kept apart from Day.
    /// PupilMarkAny and the mark list are separate fields, and nothing here keeps them in step.
    /// </summary>
    public class DiaryDisciplineClassLessonModel
    {
        public int ClassLessonTimetableID { get; set; }

        public int? EducationalPlanID { get; set; }

        public DateTime Day { get; set; }

        public TimeSpan StartTime { get; set; }

        public TimeSpan EndTime { get; set; }

        public bool PupilMarkAny { get; set; }

        public List<DiaryLessonPupilMarkModel> DiaryLessonPupilMarkList { get; set; }

    }

    /// <summary>
    /// A course lesson has an Index instead of start and end times, and its Day is nullable, so it
    /// may carry no date.
    /// </summary>
    public class DiaryDisciplineClassCourseLessonModel
    {
        public int ClassCourseTimetableID { get; set; }

        public DateTime? Day { get; set; }

        public int Index { get; set; }

        public bool PupilMarkAny { get; set; }

        public List<DiaryLessonPupilMarkModel> DiaryLessonPupilMarkList { get; set; }
    }

    public class DiaryLessonMarkData
    {
        public List<DiaryDisciplineLessonMarkModel> DiaryDisciplineLessonMarkList { get; set; }
    }

    /// <summary>
    /// Groups pupil marks by the lesson's timetable ID.
    /// </summary>
    public class DiaryDisciplineLessonMarkModel
    {
        public int LessonTimetableID { get; set; }

        public List<DiaryLessonPupilMarkModel> DiaryLessonPupilMarkList { get; set; }
    }

    /// <summary>
    /// One pupil's mark of one mark type. Mark is a plain int here but nullable in the save model;
    /// MarkTypeValueID and MaximumMark are optional.
    /// </summary>
    public class DiaryLessonPupilMarkModel
    {
        public int ClassLessonTimetablePupilMarkID { get; set; }

        public int PupilID { get; set; }

        public int MarkTypeID { get; set; }

        public int? MarkTypeValueID { get; set; }

        public int Mark { get; set; }

        public string Comment { get; set; }

        public DateTime Day { get; set; }

        public int? MaximumMark { get; set; }

        public List<int> ClassCharacteristicIDs { get; set; }
    }

    /// <summary>
    /// Describes a kind of mark: its own value list, each value with an Order, an optional last
    /// editable date, and lists of class and discipline IDs.
    /// </summary>
    public class MarkTypeModel
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public string Color { get; set; }

        public bool IsDefault { get; set; }

        public MarkTypeType Type { get; set; }

        public List<MarkTypeValueModel> Values { get; set; }

        public DateTime? LastEditableDate { get; set; }

        public List<int> ClassIDs { get; set; }

        public List<int> DisciplineIDs { get; set; }

        public int ViewRowsNumber { get; set; }
    }

    public class MarkTypeValueModel
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public int Order { get; set; }
    }

    /// <summary>
    /// Save form of a mark: it names the lesson by ClassLessonTimetableID and the existing mark by
    /// ClassLessonTimetablePupilMarkID, and its Mark may be null.
    /// </summary>
    public class DiaryLessonPupilMarkSaveModel
    {
        public int ClassLessonTimetableID { get; set; }

        public int ClassLessonTimetablePupilMarkID { get; set; }

        public int PupilID { get; set; }

        public int MarkTypeID { get; set; }

        public int? MarkTypeValueID { get; set; }

        public int? Mark { get; set; }

        public string Comment { get; set; }

        public DateTime Day { get; set; }

        public List<int> ClassCharacteristicIDs { get; set; }
    }

    public class DiaryDisciplineClassSaveModel
    {
        public LessonType LessonType { get; set; }

        public List<DiaryLessonPupilMarkSaveModel> ChangedMarkList { get; set; }
    }

    /// <summary>
    /// Marked Obsolete, so each use of PupilDiaryData draws a build warning.
    /// </summary>
    [Obsolete("30/12/2020")]
    public class PupilDiaryData
    {
        public List<MarkTypeModel> MarkTypes { get; set; }

        public List<SchoolPeriodModel> SchoolPeriodList { get; set; }

        public List<DiaryPupilDisciplineModel> DiaryPupilDisciplineList { get; set; }
    }

    public class DiaryPupilDisciplineModel
    {
        public int DisciplineID { get; set; }

        public string DisciplineName { get; set; }

        public List<DiaryPupilDisciplineClassLessonModel> DiaryDisciplineClassLessonList { get; set; }
    }

    /// <summary>
    /// Inherits every lesson field and adds topic, homework and IsPresent, a nullable bool that can
    /// be true, false or null.
    /// </summary>
    public class DiaryPupilDisciplineClassLessonModel : DiaryDisciplineClassLessonModel
    {
        public string Topic { get; set; }

        public bool? IsPresent { get; set; }

        public string Homework { get; set; }
    }

    public class PupilMarkData
    {
        public List<PupilMarkModel> PupilMarkList { get; set; }

        public List<SchoolPeriodModel> SchoolPeriodList { get; set; }
    }

    /// <summary>
    /// A flat mark row; Mark is a nullable decimal, unlike the int marks above, so it can hold
    /// fractions or nothing.
    /// </summary>
    public class PupilMarkModel
    {
        public DateTime Day { get; set; }

        public TimeSpan StartTime { get; set; }

        public TimeSpan EndTime { get; set; }

        public string DisciplineName { get; set; }

        public decimal? Mark { get; set; }
    }
}
