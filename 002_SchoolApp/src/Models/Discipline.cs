/*
 * Describes a subject by Id and a validated Name, and links it to teachers in two forms: a list of
 * teacher ids and a list of Teacher objects.
 */
using SchoolApp.Base.ViewModels;
using SchoolApp.Base.ViewModels.Menu.ViewManager;
using SchoolApp.Base.ViewModels.Menu.ViewManager.Modes;
using SchoolApp.Base.Controls.SearchbarView;
using SchoolApp.Base.Rest.GenericOfJsonResult;
using SchoolApp.Shared.Models;
using System.Collections.Generic;

namespace SchoolApp.Models
{
    public class Discipline : BaseEntityModel
    {
        private int _Id;
        public int Id { get { return _Id; } set { SetField(ref _Id, value); } }


        private string _Name;
        [Validation(Base.ViewModels.ValidationType.NotEmpty, "Ім'я")]
        public string Name { get { return _Name; } set { SetField(ref _Name, value); } }

        /// <summary>
        /// The two lists are separate fields: nothing here keeps their contents matched, and either
        /// stays null until assigned.
        /// </summary>
        private List<int> _TeacherIds;
        public List<int> TeacherIds { get { return _TeacherIds; } set { SetField(ref _TeacherIds, value); } }

        private List<Teacher> _Teachers;
        public List<Teacher> Teachers { get { return _Teachers; } set { SetField(ref _Teachers, value); } }
    }
}
