/*
 * One group node of the filter tree, normally a class. It holds its pupil items, and IsSelected
 * marks the whole group as chosen. The converter fills GroupType from the class grade. The popup
 * view model skips its whole-class row for a group with GroupId 0.
 */
using System.Collections.Generic;
using SchoolApp.Base.ViewModels;

namespace SchoolApp.Base.Popups
{
    public class GroupFilterModel: PropertyChangedBase
    {
        private int _GroupId;

        public int GroupId
        {
            get { return _GroupId; }
            set { SetField(ref _GroupId, value); }
        }

        private int _GroupType;

        public int GroupType
        {
            get { return _GroupType; }
            set { SetField(ref _GroupType, value); }
        }

        private string _Name;
        public string Name
        {
            get { return _Name; }
            set { SetField(ref _Name, value); }
        }

        private bool _IsSelected;
        public bool IsSelected
        {
            get { return _IsSelected; }
            set { SetField(ref _IsSelected, value); }
        }

        /// <summary>
        /// This is a plain auto-property and is not routed through SetField like the others.
        /// </summary>
        public GroupFilterType GroupFilterType { get; set; }

        private List<GroupFilterItemModel> _GroupFilterItemModels;

        public List<GroupFilterItemModel> GroupFilterItemModels
        {
            get { return _GroupFilterItemModels; }
            set { SetField(ref _GroupFilterItemModels, value); }
        }
    }
}
