namespace SchoolApp.Shared.Models
{
    /// <summary>
    /// A plain integer ID and name pair; the base of SimpleTimePeriodModel.
    /// </summary>
    public class SimpleModel
    {
        public int ID { get; set; }
        public string Name { get; set; }
    }
}
