/*
 * One class under a diary discipline: class ID and name, the lessons held for it, and its pupils.
 * Two auto-properties carry a lesson identifier and type without notification.
 */
using System.Collections.Generic;
using SchoolApp.Shared.Models;

namespace SchoolApp.Models
{
    public class DiaryDisciplineClass : Base.ViewModels.BaseEntityModel
    {
        /// <summary>
        /// These auto-properties bypass SetField, so changing them does not update bound views.
        /// </summary>
        public int DiaryDataClassLessonID { get; set; }
        public DiaryDataClassLessonType DiaryDataClassLessonType { get; set; }

        private int _ClassID;
        public int ClassID
        {
            get { return _ClassID; }
            set { SetField(ref _ClassID, value); }
        }

        private string _ClassName;
        public string ClassName
        {
            get { return _ClassName; }
            set { SetField(ref _ClassName, value); }
        }

        /// <summary>
        /// Despite its name, this list holds DiaryDisciplineClassLesson items, one per lesson of
        /// the class.
        /// </summary>
        private List<DiaryDisciplineClassLesson> _DiaryDisciplineClassList;
        public List<DiaryDisciplineClassLesson> DiaryDisciplineClassList
        {
            get { return _DiaryDisciplineClassList; }
            set { SetField(ref _DiaryDisciplineClassList, value); }
        }

        private List<PupilSimple> _ClassPupilList;
        public List<PupilSimple> ClassPupilList
        {
            get { return _ClassPupilList; }
            set { SetField(ref _ClassPupilList, value); }
        }
    }
}
