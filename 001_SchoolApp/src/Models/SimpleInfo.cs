/*
 * A generic pair of an ID and a name, both raising change notification through SetField.
 */
namespace SchoolApp.Models
{
    public class SimpleInfo : Base.ViewModels.BaseEntityModel
    {
        private int _Id;
        public int Id
        {
            get { return _Id; }
            set { SetField(ref _Id, value); }
        }

        private string _Name;
        public string Name
        {
            get { return _Name; }
            set { SetField(ref _Name, value); }
        }
    }
}
