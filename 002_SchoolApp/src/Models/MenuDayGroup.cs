/*
 * Names a group for a menu day and lists its MenuDayGroupType entries, both written through the
 * inherited SetField.
 */
using System.Collections.Generic;

namespace SchoolApp.Models
{
    public class MenuDayGroup: Base.ViewModels.BaseEntityModel
    {
        private string _GroupName;
        public string GroupName { get { return _GroupName; } set { SetField(ref _GroupName, value); } }

        private List<MenuDayGroupType> _Types;
        public List<MenuDayGroupType> Types { get { return _Types; } set { SetField(ref _Types, value); } }
    }
}
