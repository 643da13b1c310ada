using System.Collections.Generic;
using SchoolApp.Base.ViewModels;
using SchoolApp.Shared.Models;

namespace SchoolApp.Models
{
    /// <summary>
    /// One discipline in the pupil's week diary with the marks of that week; MarkTypes holds only
    /// the mark types used by those marks.
    /// </summary>
    public class PupilDisciplineDiary : BaseEntityModel
    {
        public int DisciplineId { get; set; }

        public string DisciplineName { get; set; }

        public List<PupilDisciplineDiaryMark> Marks { get; set; }

        public List<MarkTypeModel> MarkTypes { get; set; }
    }

    /// <summary>
    /// One class card of a teacher's discipline diary; DayString is the last day with marks and
    /// DiaryModel the class diary it opens.
    /// </summary>
    public class TeacherDisciplineDiary : BaseEntityModel
    {
        public string ClassName { get; set; }

        public string DayString { get; set; }

        public DiaryDisciplineClass DiaryModel { get; set; }
    }
}
