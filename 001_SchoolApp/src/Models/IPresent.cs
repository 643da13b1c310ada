/*
 * Attendance data: nullable presence and online flags plus a lateness time.
 */
namespace SchoolApp.Models
{
    public interface IPresent
    {
        bool? IsPresent { get; set; }
        bool? IsOnline { get; set; }
        int LatenessTime { get; set; }
    }
}
