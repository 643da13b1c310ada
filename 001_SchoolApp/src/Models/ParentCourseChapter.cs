/*
 * A course chapter holding an ID, a name and its list of lessons, with Name and Lessons written
 * through SetField and ID as a plain auto-property.
 */
using System.Collections.Generic;
using SchoolApp.Base.ViewModels;

namespace SchoolApp.Models
{
	public class ParentCourseChapter : BaseEntityModel
	{
        public int ID { get; set; }

        private string _Name;
        public string Name
        {
            get => _Name;
            set => SetField(ref _Name, value);
        }

        private List<ParentCourseChapterLesson> _Lessons;
        public List<ParentCourseChapterLesson> Lessons
        {
            get => _Lessons;
            set => SetField(ref _Lessons, value);
        }
    }
}
