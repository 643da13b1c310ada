/*
 * Bindable meal group with an id, a name and a OneTimePayment value.
 */
using SchoolApp.Base.ViewModels;

namespace SchoolApp.Models
{
    public class MealGroup : BaseEntityModel
    {
        /// <summary>
        /// Plain auto-property set without SetField, unlike Id and Name.
        /// </summary>
        public int OneTimePayment { get; set; }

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
