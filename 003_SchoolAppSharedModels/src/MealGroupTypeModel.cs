namespace SchoolApp.Shared.Models
{
    /// <summary>
    /// A meal group type with its ID, its name and its group's ID.
    /// </summary>
    public class MealGroupTypeModel
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public int MealGroupID { get; set; }
    }
}
