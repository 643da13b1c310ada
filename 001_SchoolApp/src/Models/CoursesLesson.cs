/*
 * Extends SimpleInfo with one extra string, OriginalName, for a course lesson.
 */
using SchoolApp.Shared.Helpers;

namespace SchoolApp.Models;

public class CoursesLesson : SimpleInfo
{
    public string OriginalName { get; set; }
}
