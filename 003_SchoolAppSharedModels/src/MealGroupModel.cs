namespace SchoolApp.Shared.Models
{
    /// <summary>
    /// A meal group's integer ID and its name.
    /// </summary>
    public class MealGroupModel
    {
        public int ID { get; set; }
        public string Name { get; set; }
    }
}
