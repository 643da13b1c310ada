using System.Collections.Generic;
using SchoolApp.Base.ViewModels;
using SchoolApp.Shared.Helpers;

namespace SchoolApp.Models
{
    /// <summary>
    /// One lesson of a pupil's class course as the course page shows it: marks, tests, homework
    /// and the course material. IsOverallCompleted is worked out by the page from the homework,
    /// the tests and IsCompleted.
    /// </summary>
    public class PupilCourseLessonModel : BaseEntityModel
    {
        public int ID { get; set; }

        public int LessonID { get; set; }

        public int Index { get; set; }

        public string Topic { get; set; }

        public bool IsCompleted { get; set; }

        private bool _IsOverallCompleted;
        public bool IsOverallCompleted
        {
            get { return _IsOverallCompleted; }
            set { SetField(ref _IsOverallCompleted, value); }
        }

        public List<PupilDisciplineDiaryMark> Marks { get; set; }

        public string Comment { get; set; }

        public DaybookLessonTestModel ClassTest { get; set; }

        public DaybookLessonTestModel HomeworkTest { get; set; }

        private TimetableItemHomework _ItemHomework;
        public TimetableItemHomework ItemHomework
        {
            get { return _ItemHomework; }
            set { SetField(ref _ItemHomework, value); }
        }

        public bool HasItemHomework { get; set; }

        public bool HasItemCourseInfo { get; set; }

        public string CourseLessonURL { get; set; }

        public List<FileStorageModel> CourseLessonFiles { get; set; }
    }
}
