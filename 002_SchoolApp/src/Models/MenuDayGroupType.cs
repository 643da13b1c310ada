/*
 * Names a group type and holds the full names of the pupils under it as plain strings, not as
 * pupil ids or objects.
 */
using System.Collections.Generic;

namespace SchoolApp.Models
{
    public class MenuDayGroupType : Base.ViewModels.BaseEntityModel
    {
        private string _GroupTypeName;
        public string GroupTypeName { get { return _GroupTypeName; } set { SetField(ref _GroupTypeName, value); } }

        private List<string> _PupilFullNames;
        public List<string> PupilFullNames { get { return _PupilFullNames; } set { SetField(ref _PupilFullNames, value); } }
    }
}
