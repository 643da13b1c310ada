/*
 * Bindable named group whose MenuGroupValue items are held in SelectedItems. MenuPupilOverview
 * keeps a list of these groups.
 */
using SchoolApp.Base.ViewModels;
using System.Collections.Generic;

namespace SchoolApp.Models
{
    public class MenuGroup : BaseEntityModel
    {
        private string _GroupName;

        public string GroupName
        {
            get { return _GroupName; }
            set { SetField(ref _GroupName, value); }
        }

        /// <summary>
        /// Null until assigned; adding to or removing from the list does not go through SetField.
        /// </summary>
        private List<MenuGroupValue> _SelectedItems;

        public List<MenuGroupValue> SelectedItems
        {
            get { return _SelectedItems; }
            set { SetField(ref _SelectedItems, value); }
        }
    }
}
