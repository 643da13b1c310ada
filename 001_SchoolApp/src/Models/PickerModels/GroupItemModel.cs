/*
 * A picker item tagged with the ID of its group, used to fill that group's item list.
 */
namespace SchoolApp.Models.PickerModels
{
    using SchoolApp.Base.ViewModels;

    public class GroupItemModel : ItemModel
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
    }
}
