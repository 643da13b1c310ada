/*
 * A school's ID and name, with its external login flag and app style settings.
 */
using SchoolApp.Shared.Models.App;

namespace SchoolApp.Shared.Models
{
    public class SchoolDataModel
    {
        public int SchoolID { get; set; }
        public string Name { get; set; }

        public bool HasExternalLogin { get; set; }
        public AppStyleModel AppStyle { get; set; }
    }
}
