/*
 * One row in the selection popup, whose Id, Name, IsSelected and GroupId each raise change
 * notifications through SetField, so a bound row refreshes when toggled or renamed.
 */
using SchoolApp.Base.ViewModels;

namespace SchoolApp.Base.Popups
{
    public class SelectionModel : PropertyChangedBase
    {
        /// <summary>
        /// MultipleSelectionViewModel reserves Id -1 for its select-all row.
        /// </summary>
        int _Id;
        public int Id
        {
            get => _Id;
            set => SetField(ref _Id, value);
        }

        string _Name;
        public string Name
        {
            get => _Name;
            set => SetField(ref _Name, value);
        }

        bool _IsSelected;
        public bool IsSelected
        {
            get => _IsSelected;
            set => SetField(ref _IsSelected, value);
        }


        int _GroupId;
        public int GroupId
        {
            get => _GroupId;
            set => SetField(ref _GroupId, value);
        }
    }
}
