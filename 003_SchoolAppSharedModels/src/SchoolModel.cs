/*
 * A school's ID, name and region.
 */
namespace SchoolApp.Shared.Models
{
    public class SchoolModel
    {
        public int SchoolID { get; set; }
        public string Name { get; set; }
        public string Region { get; set; }
    }
}
