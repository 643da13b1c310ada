/*
 * Carries one timetable item together with its time window, date and period, place, type and
 * teachers. It also holds the present/photo/notes/homework/video-conference flags used to filter
 * or show it.
 */
namespace SchoolApp.Shared.Models
{
    public class TimetableFilterModel
    {
        public int ID { get; set; }
        public int ClassID { get; set; }
        public int? ClassGroupID { get; set; }
        /// <summary>
        /// PupilClassIDs and TeacherID are both lists, so one item can relate to several pupils'
        /// classes or teachers. PupilClassIDs may hold null entries.
        /// </summary>
        public System.Collections.Generic.List<int?> PupilClassIDs { get; set; }
        public System.TimeSpan StartTime { get; set; }
        public System.TimeSpan EndTime { get; set; }
        public System.DateTime Date { get; set; }
        public System.DateTime StartPeriod { get; set; }
        public System.DateTime EndPeriod { get; set; }
        public string Name { get; set; }
        public string Place { get; set; }
        public TimetableType TimetableType { get; set; }
        public bool HasPhoto { get; set; }
        public bool HasNotes { get; set; }
        public decimal? Mark { get; set; }
        public bool? IsPresent { get; set; }
        public System.Collections.Generic.List<int> TeacherID { get; set; }
        public bool HasVideoConference { get; set; }
        public bool HasHomework { get; set; }
        public bool IsCamp { get; set; }
    }
}
