using SchoolApp.Base.ViewModels;
namespace SchoolApp.Models
{
    /// <summary>
    /// A named option within a meal group, which is required through the "Назва" label.
    /// </summary>
    public class MealGroupType : BaseEntityModel
    {
        private int _Id;
        public int Id { get { return _Id; } set { SetField(ref _Id, value); } }

        private int _MealGroupId;
        public int MealGroupId { get { return _MealGroupId; } set { SetField(ref _MealGroupId, value); } }

        /// <summary>
        /// The setter passes an explicit name to SetField, so the notification carries that string,
        /// which is "Name".
        /// </summary>
        private string _Name;
        [Validation(ValidationType.NotEmpty, "Назва")]
        public string Name { get { return _Name; } set { SetField(ref _Name, value, "Name"); } }

    }
}
