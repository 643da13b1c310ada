/*
 * Lists the filter targets: none, class, pupil, teacher, current user and all teachers.
 */
namespace SchoolApp.Synchronization
{
    public enum FilterType
    {
        None,

        Class,

        Pupil,

        Teacher,

        CurrentUser,

        AllTeachers
    }
}
