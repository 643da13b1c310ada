/*
 * A discipline as shown in the diary: its number, name and lesson type, plus the classes taught
 * under it. Each property except ID raises change notification through SetField.
 */
using System.Collections.Generic;
using SchoolApp.Shared.Models;

namespace SchoolApp.Models
{
    public class DiaryDiscipline : Base.ViewModels.BaseEntityModel
    {
        /// <summary>
        /// ID is a public field rather than a property, so assigning it raises no change
        /// notification.
        /// </summary>
        public int ID;

        private int _DisciplineID;
        public int DisciplineID
        {
            get { return _DisciplineID; }
            set { SetField(ref _DisciplineID, value); }
        }

        private string _DisciplineName;
        public string DisciplineName
        {
            get { return _DisciplineName; }
            set { SetField(ref _DisciplineName, value); }
        }

        private LessonType _LessonType;
        public LessonType LessonType
        {
            get { return _LessonType; }
            set { SetField(ref _LessonType, value); }
        }

        private List<DiaryDisciplineClass> _DiaryDisciplineClassList;
        public List<DiaryDisciplineClass> DiaryDisciplineClassList
        {
            get { return _DiaryDisciplineClassList; }
            set { SetField(ref _DiaryDisciplineClassList, value); }
        }
    }
}
