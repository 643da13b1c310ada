/*
 * A group in the two-level picker, with its ID, name and a selection flag.
 */
namespace SchoolApp.Models.PickerModels
{
    using SchoolApp.Base.ViewModels;

    public class GroupModel : PropertyChangedBase
    {
        private int _GroupID;
        public int GroupID
        {
            get { return _GroupID; }
            set
            {
                SetField(ref _GroupID, value);

            }
        }

        private string _GroupName;
        public string GroupName
        {
            get { return _GroupName; }
            set
            {
                SetField(ref _GroupName, value);

            }
        }

        /// <summary>
        /// Set and cleared by the picker's SelectedGroup setter and copied into the nested group
        /// picker's rows.
        /// </summary>
        private bool _IsSelected;
        public bool IsSelected
        {
            get { return _IsSelected; }
            set
            {
                SetField(ref _IsSelected, value);

            }
        }
    }
}
