/*
 * Carries one recurring timetable entry: a daily time window, the date range it runs over, a
 * weekday number and the class it belongs to, with an optional classroom.
 */
namespace SchoolApp.Shared.Models
{
    public class ActivityTimetableModel
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public TimetableType TimetableType { get; set; }
        public System.TimeSpan StartTime { get; set; }
        public System.TimeSpan EndTime { get; set; }
        public System.DateTime StartPeriod { get; set; }
        public System.DateTime EndPeriod { get; set; }
        public int DayOfWeek { get; set; }
        public int ClassID { get; set; }
        public int? ClassRoomID { get; set; }
    }
}
