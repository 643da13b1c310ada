/*
 * Pairs an integer ID with a name for one discipline.
 */
namespace SchoolApp.Shared.Models
{
    public class DisciplineSimpleModel
    {
        public int ID { get; set; }
        public string Name { get; set; }
    }
}
