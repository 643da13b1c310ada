/*
 * Bindable pair of a weekday number and display name, built by the DatetimeHelper list methods;
 * each setter goes through the inherited SetField and passes its property name.
 */
using SchoolApp.Base.ViewModels;
using System.Runtime.CompilerServices;

namespace SchoolApp.Base.Helpers
{
    public class DayOfWeekModel : BaseEntityModel
    {
        private int _Id;
        public int Id
        {
            get
            {
                return _Id;
            }
            set
            {
                SetField(ref _Id, value, "Id");
            }
        }

        private string _Name;
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                SetField(ref _Name, value, "Name");
            }
        }
    }
}
