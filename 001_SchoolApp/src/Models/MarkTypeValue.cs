/*
 * One allowed value of a mark type: its ID, display name and an integer Order the values can be
 * sorted by, though nothing here sorts them.
 */
namespace SchoolApp.Models
{
    public class MarkTypeValue : Base.ViewModels.BaseEntityModel
    {
        private int _ID;
        public int ID
        {
            get { return _ID; }
            set { SetField(ref _ID, value); }
        }

        private string _Name;
        public string Name
        {
            get { return _Name; }
            set { SetField(ref _Name, value); }
        }

        private int _Order;
        public int Order
        {
            get { return _Order; }
            set { SetField(ref _Order, value); }
        }
    }
}
