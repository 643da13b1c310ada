/*
 * Bindable model for editing a timetable item's diary: the discipline and class IDs, the HasDiary
 * flag, its DiaryDisciplineClass and the list of mark types. Every property is stored through the
 * base class's SetField.
 */
using System.Collections.Generic;
using SchoolApp.Base.ViewModels;

namespace SchoolApp.Models
{
    public class TimetableItemEditDiary : BaseEntityModel
    {
        private int _DisciplineID;
        public int DisciplineID { get => _DisciplineID; set => SetField(ref _DisciplineID, value); }
        private int _ClassID;
        public int ClassID { get => _ClassID; set => SetField(ref _ClassID, value); }
        private bool _HasDiary;
        public bool HasDiary { get => _HasDiary; set => SetField(ref _HasDiary, value); }
        private DiaryDisciplineClass _DiaryDisciplineClass;
        public DiaryDisciplineClass DiaryDisciplineClass { get => _DiaryDisciplineClass; set => SetField(ref _DiaryDisciplineClass, value); }
        private List<MarkType> _MarkTypes;
        public List<MarkType> MarkTypes { get => _MarkTypes; set => SetField(ref _MarkTypes, value); }
    }
}
