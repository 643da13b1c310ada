/*
 * Plain data holder with no logic, grouping two IDs, a lesson type, and lists of diary entries and
 * mark types.
 */
using System.Collections.Generic;
using SchoolApp.Models;
using SchoolApp.Shared.Models;

namespace SchoolApp.ViewModels.Diaries;

public class DisciplineClassDiaryEditInitData
{
    public int DisciplineID { get; set; }
    public int SelectedClassID { get; set; }
    public LessonType LessonType { get; set; }
    /// <summary>
    /// Neither list is initialized here, so both stay null until a caller assigns them.
    /// </summary>
    public List<DiaryDisciplineClass> DiaryDisciplineClassList { get; set; }
    public List<MarkType> MarkTypes { get; set; }
}
