/*
 * Passes the selected course and the pupil's ID into the course page.
 */
using SchoolApp.Models;

namespace SchoolApp.ViewModels.Course
{
    public class PupilCourseViewInitData
    {
        public PupilCourseModel CourseInfo { get; set; }
        public int PupilID { get; set; }
    }
}
