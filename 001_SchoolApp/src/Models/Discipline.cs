/*
 * A discipline with its ID, name, the IDs of its teachers and the Teacher objects themselves.
 * Nothing in this class keeps TeacherIds and Teachers in step, so code that fills one must update
 * the other itself.
 */
using System.Collections.Generic;

namespace SchoolApp.Models
{
    public class Discipline : Base.ViewModels.BaseEntityModel
    {
        private int _Id;
        public int Id
        {
            get { return _Id; }
            set { SetField(ref _Id, value); }
        }

        private string _Name;
        public string Name
        {
            get { return _Name; }
            set { SetField(ref _Name, value); }
        }

        private List<int> _TeacherIds;
        public List<int> TeacherIds
        {
            get { return _TeacherIds; }
            set { SetField(ref _TeacherIds, value); }
        }

        private List<Teacher> _Teachers;
        public List<Teacher> Teachers
        {
            get { return _Teachers; }
            set { SetField(ref _Teachers, value); }
        }
    }
}
