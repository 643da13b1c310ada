/*
 * Bindable entry under a MenuDayGroup that names a meal group type and a group type. It lists the
 * pupils' full names as plain strings.
 */
using SchoolApp.Base.ViewModels;
using System.Collections.Generic;

namespace SchoolApp.Models
{
    public class MenuDayGroupType : BaseEntityModel
    {
        private string _MealGroupTypeName;

        public string MealGroupTypeName
        {
            get { return _MealGroupTypeName; }
            set { SetField(ref _MealGroupTypeName, value); }
        }

        private string _GroupTypeName;

        public string GroupTypeName
        {
            get { return _GroupTypeName; }
            set { SetField(ref _GroupTypeName, value); }
        }

        /// <summary>
        /// Each name is only text and carries no id. The list is null until assigned, and edits
        /// made to it bypass SetField.
        /// </summary>
        private List<string> _PupilFullNames;

        public List<string> PupilFullNames
        {
            get { return _PupilFullNames; }
            set { SetField(ref _PupilFullNames, value); }
        }
    }
}
