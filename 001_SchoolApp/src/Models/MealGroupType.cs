/*
 * Bindable type within a meal group, holding its own id and a name. MealGroupId stores the id of a
 * MealGroup rather than a reference to one.
 */
using SchoolApp.Base.ViewModels;

namespace SchoolApp.Models
{
    public class MealGroupType : BaseEntityModel
    {
        private int _Id;

        public int Id
        {
            get { return _Id; }
            set { SetField(ref _Id, value); }
        }

        /// <summary>
        /// Only an int; nothing here checks that a MealGroup with this id exists.
        /// </summary>
        private int _MealGroupId;

        public int MealGroupId
        {
            get { return _MealGroupId; }
            set { SetField(ref _MealGroupId, value); }
        }

        private string _Name;

        public string Name
        {
            get { return _Name; }
            set { SetField(ref _Name, value); }
        }
    }
}
