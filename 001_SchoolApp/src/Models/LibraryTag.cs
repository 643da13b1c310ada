/*
 * A library tag whose Name raises change notification, while the ID field does not.
 */
namespace SchoolApp.Models
{
    public class LibraryTag : Base.ViewModels.BaseEntityModel
    {
        public int ID;

        private string _Name;
        public string Name
        {
            get { return _Name; }
            set { SetField(ref _Name, value); }
        }
    }
}
