/*
 * Names a menu group and lists the MenuGroupValue items chosen under it; MenuPupilOverview holds a
 * list of these.
 */
using System.Collections.Generic;

namespace SchoolApp.Models
{
    public class MenuGroup: Base.ViewModels.BaseEntityModel
    {
        private string _GroupName;
        public string GroupName { get { return _GroupName; } set { SetField(ref _GroupName, value); } }

        private List<MenuGroupValue> _SelectedItems;
        public List<MenuGroupValue> SelectedItems { get { return _SelectedItems; } set { SetField(ref _SelectedItems, value); } }


    }
}
