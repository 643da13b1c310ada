/*
 * A pupil in compact form: ID, first name, last name, full name and class ID, each raising change
 * notification through SetField. FullName is stored on its own rather than built from FirstName
 * and LastName. Changing either name part therefore leaves FullName as it was.
 */
namespace SchoolApp.Models
{
    public class PupilSimple : Base.ViewModels.BaseEntityModel
    {
        private int _ID;
        public int ID
        {
            get { return _ID; }
            set { SetField(ref _ID, value); }
        }

        private string _FirstName;
        public string FirstName
        {
            get { return _FirstName; }
            set { SetField(ref _FirstName, value); }
        }


        private string _LastName;
        public string LastName
        {
            get { return _LastName; }
            set { SetField(ref _LastName, value); }
        }

        private string _FullName;
        public string FullName
        {
            get { return _FullName; }
            set { SetField(ref _FullName, value); }
        }

        private int _ClassID;
        public int ClassID
        {
            get { return _ClassID; }
            set { SetField(ref _ClassID, value); }
        }
    }
}
