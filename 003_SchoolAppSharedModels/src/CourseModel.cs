/*
 * Course content as a tree: a CourseModel holds chapters, and each chapter holds lessons and
 * homework records. Every child names its parent by a plain integer (CourseID, CourseChapterID),
 * and nothing here checks that number against the list that contains it. The Parent-prefixed types
 * repeat the shape in lighter form: course summaries with a description, chapters with a
 * ShowLessonContent flag, and lessons with one content file plus attachments.
 */
using SchoolApp.Shared.Helpers;
using System.Collections.Generic;

namespace SchoolApp.Shared.Models
{
    public class CourseModel
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public List<CourseChapterModel> CourseChapters { get; set; }
    }

    public class CourseChapterModel
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public int CourseID { get; set; }

        public List<CourseLessonModel> CourseLessons { get; set; }

        public List<CourseHomeworkModel> CourseHomeworks { get; set; }
    }

    /// <summary>
    /// A lesson keeps its main file in CourseLesson and attachments in Files; its Homework is plain
    /// text, separate from the CourseHomeworkModel records that chapters list.
    /// </summary>
    public class CourseLessonModel
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public int CourseIndex { get; set; }

        public int CourseChapterID { get; set; }

        public FileStorageModel CourseLesson { get; set; }

        public List<FileStorageModel> Files { get; set; }

        public string Homework { get; set; }
    }

    public class CourseHomeworkModel
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public int CourseChapterID { get; set; }
    }

    public class ParentCourseData
    {
        public List<ParentCourseModel> ParentCourses { get; set; }
    }

    public class ParentCourseModel
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }
    }

    /// <summary>
    /// Carries only an ID beside the chapter list.
    /// </summary>
    public class ParentCourseChapterData
    {
        public int ID { get; set; }

        public List<ParentCourseChapterModel> Chapters { get; set; }
    }

    public class ParentCourseChapterModel
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public bool ShowLessonContent { get; set; }

        public List<ParentCourseLessonModel> Lessons { get; set; }
    }

    public class ParentCourseLessonModel
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public FileStorageModel Content { get; set; }

        public List<FileStorageModel> Files { get; set; }
    }
}
