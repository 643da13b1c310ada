using SchoolApp.Models;

namespace SchoolApp.Base.Session
{
    /// <summary>
    /// Timetable and grading settings for the school, filled with defaults by Session.Initialize.
    /// </summary>
    public class SchoolSession
    {
        public SchoolModel SchoolSettings { get; set; }
    }
}
