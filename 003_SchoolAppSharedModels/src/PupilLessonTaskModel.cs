/*
 * Groups the shapes for pupil and teacher test lists, teacher ratings and a pupil's lesson tasks.
 * PupilTestModel extends DaybookLessonTestModel with the lesson's day, times, discipline and an
 * IsClass flag, so it carries every test field as well. A teacher test row groups several tests
 * under one lesson, each with completed and total counts. Ratings arrive as teachers with named
 * criteria and go back as TeacherRatingSaveData, which keeps only IDs and values.
 */
using SchoolApp.Shared.Helpers;
using System;
using System.Collections.Generic;

namespace SchoolApp.Shared.Models
{
    public class PupilTestData
    {
        public List<PupilTestModel> TestList { get; set; }
        public List<SchoolPeriodModel> SchoolPeriodList { get; set; }
    }

    /// <summary>
    /// Inherits the test ID, status, due date and points from DaybookLessonTestModel, so one object
    /// holds both the test and its lesson slot.
    /// </summary>
    public class PupilTestModel: DaybookLessonTestModel
    {       
        public DateTime Day { get; set; }
        public TimeSpan StartTime { get; set; }
        public TimeSpan EndTime { get; set; }
        public string DisciplineName { get; set; }
        public bool IsClass { get; set; }
    }

    public class TeacherTestData
    {
        public List<TeacherTestModel> TestList { get; set; }
        public List<SchoolPeriodModel> SchoolPeriodList { get; set; }
    }

    public class TeacherTestModel
    {
        public int LessonID { get; set; }
        public LessonType LessonType { get; set; }
        public DateTime Day { get; set; }
        public TimeSpan StartTime { get; set; }
        public TimeSpan EndTime { get; set; }
        public string DisciplineName { get; set; }
        public List<TeacherTestInfoModel> Tests { get; set; }
    }

    public class TeacherTestInfoModel
    {
        public int TestID { get; set; }
        public string TestName { get; set; }
        public List<int> TestPupilIDs { get; set; }
        public LessonTestStatus Status { get; set; }
        /// <summary>
        /// CompletedNumber and TotalNumber are separate ints. For example, 3 of 25 gives 12 %, and
        /// any such share divides by TotalNumber, which can be 0.
        /// </summary>
        public int CompletedNumber { get; set; }
        public int TotalNumber { get; set; }
        public DateTime? DueDate { get; set; }
        public bool IsClass { get; set; }
    }

    public class TeacherRatingData
    {
        public List<TeacherRatingModel> TeacherRatings { get; set; }
    }
    public class TeacherRatingModel
    {
        public int TeacherID { get; set; }
        public string TeacherFullName { get; set; }
        public List<TeacherRatingCriteriaModel> Criterias { get; set; }
    }
    public class TeacherRatingCriteriaModel
    {
        public int CriteriaID { get; set; }
        public string CriteriaName { get; set; }
        public int Value { get; set; }
    }

    /// <summary>
    /// Mirrors TeacherRatingData without the names. Each teacher and each criterion is returned by
    /// ID with its int Value, under one lesson ID and one RatingType.
    /// </summary>
    public class TeacherRatingSaveData
    {
        public int LessonID { get; set; }
        public RatingType RatingType { get; set; }    
        public List<TeacherRatingSaveModel> TeacherRatings { get; set; }
    }

    public class TeacherRatingSaveModel
    {
        public int TeacherID { get; set; }
        public List<TeacherRatingCriteriaSaveModel> Criterias { get; set; }
    }

    public class TeacherRatingCriteriaSaveModel
    {
        public int CriteriaID { get; set; }
        public int Value { get; set; }
    }

    public class PupilLessonRequest
    {
        public int PupilID { get; set; }
    }

    public class PupilLessonTaskData
    {
        public List<LessonTaskModel> LessonTaskList { get; set; }
        public List<DisciplineSimpleModel> DisciplineList { get; set; }
        public List<SimpleModel> WorkshopList { get; set; }
        public List<SchoolPeriodModel> SchoolPeriodList { get; set; }
    }

    public class LessonTaskModel
    {
        public int LessonID { get; set; }
        public DateTime Day { get; set; }
        /// <summary>
        /// DeadlineDay is a non-nullable DateTime, so a default-constructed task holds
        /// DateTime.MinValue here.
        /// </summary>
        public DateTime DeadlineDay { get; set; }
        public TimeSpan StartTime { get; set; }
        public TimeSpan EndTime { get; set; }
        public int DisciplineID { get; set; }
        public string DisciplineName { get; set; }
        public string Topic { get; set; }
        public TimetableHomeworkModel Homework { get; set; }
        public int? CourseLessonID { get; set; }
        public List<DaybookLessonTestModel> TestModels { get; set; }
        public bool IsTest { get; set; }
        public LessonTaskDetailStatus Status { get; set; }
        /// <summary>
        /// Marks here are plain strings, unlike the DaybookLessonMarkModel lists used for daybook
        /// lessons.
        /// </summary>
        public List<string> Marks { get; set; }
        public LessonType LessonType { get; set; }
    }
}
