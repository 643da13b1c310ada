/*
 * Holds a group's Id and Name, raising change notifications; MultipleSelectionViewModel keeps only
 * options whose GroupId equals the chosen group's Id.
 */
using SchoolApp.Base.ViewModels;

namespace SchoolApp.Base.Popups
{
    public class SelectionGroupingModel : PropertyChangedBase
    {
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
    }
}
