namespace SchoolApp.Shared.Models
{
    /// <summary>
    /// Flattens a meal group and one of its types into one row of IDs and names, plus an integer
    /// OneTimePayment value.
    /// </summary>
    public class MealGroupTypeSimpleModel
    {
        public int MealGroupID { get; set; }
        public string MealGroupName { get; set; }
        public int MealGroupTypeID { get; set; }
        public string MealGroupTypeName { get; set; }
        public int OneTimePayment { get; set; }
    }
}
