/*
 * A minimal ID and name pair for a location, as listed in UserModel.Locations.
 */
namespace SchoolApp.Shared.Models
{
    public class LocationModel
    {
        public int ID { get; set; }
        public string Name { get; set; }
    }
}
