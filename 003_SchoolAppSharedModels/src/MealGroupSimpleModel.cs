namespace SchoolApp.Shared.Models
{
    /// <summary>
    /// Same ID and name shape as MealGroupModel, as a separate type.
    /// </summary>
    public class MealGroupSimpleModel
    {
        public int ID { get; set; }
        public string Name { get; set; }
    }
}
