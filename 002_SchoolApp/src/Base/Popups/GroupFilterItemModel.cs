/*
 * One selectable leaf of the filter tree, normally a pupil. ItemId is the pupil id, and the popup
 * view model uses -1 for its synthetic header row. Every property except GroupFilterType is stored
 * through SetField.
 */
using SchoolApp.Base.ViewModels;

namespace SchoolApp.Base.Popups
{
    public class GroupFilterItemModel: PropertyChangedBase
    {
        private int _ItemId;

        public int ItemId
        {
            get { return _ItemId; }
            set { SetField(ref _ItemId, value); }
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

        public GroupFilterType GroupFilterType { get; set; }
    }
}
