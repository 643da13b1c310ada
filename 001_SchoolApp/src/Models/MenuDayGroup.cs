/*
 * Bindable named group for a menu day that holds a list of MenuDayGroupType entries. The list
 * stays null until assigned.
 */
using SchoolApp.Base.ViewModels;
using System.Collections.Generic;

namespace SchoolApp.Models
{
    public class MenuDayGroup : BaseEntityModel
    {
        private string _GroupName;

        public string GroupName
        {
            get { return _GroupName; }
            set { SetField(ref _GroupName, value); }
        }

        /// <summary>
        /// Replacing the whole list goes through SetField; adding to or removing from the existing
        /// list does not.
        /// </summary>
        private List<MenuDayGroupType> _Types;

        public List<MenuDayGroupType> Types
        {
            get { return _Types; }
            set { SetField(ref _Types, value); }
        }
    }
}
