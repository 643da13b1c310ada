/*
 * Plain settings object holding two values; neither raises change notifications.
 */
namespace SchoolApp.Models
{
    public class SchoolModel
    {
        public int TimetableLastDay { get; set; }
        public decimal SchoolMarkInterval { get; set; }
    }
}
