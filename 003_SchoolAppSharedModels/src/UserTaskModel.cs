/*
 * Shapes the task feature: lists of people a task can involve, and lists of tasks with their
 * comments. It also holds the two requests that change a task, adding a comment or setting a new
 * status. Both requests name the task only by its integer ID.
 */
using System;
using System.Collections.Generic;

namespace SchoolApp.Shared.Models
{
    public class UserTaskPersonListModel
    {
        public string UserID { get; set; }
        public List<UserTaskPersonModel> UserTaskPersons { get; set; }
    }

    public class UserTaskPersonModel
    {
        public string UserID { get; set; }
        public string FullName { get; set; }
    }

    public class UserTaskListModel
    {
        public List<UserTaskModel> UserTasks { get; set; }
    }
    /// <summary>
    /// Date and CreatedDate are separate non-nullable values, and each holds DateTime.MinValue if
    /// not set.
    /// </summary>
    public class UserTaskModel
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string UserID { get; set; }
        public string UserFullName { get; set; }
        public DateTime Date { get; set; }
        public DateTime CreatedDate { get; set; }
        public MobileUserTaskStatus Status { get; set; }
        public MobileUserTaskPriority Priority { get; set; }
        public List<UserTaskCommentModel> UserTaskComments { get; set; }
    }

    public class UserTaskCommentModel
    {
        public int ID { get; set; }
        public string Text { get; set; }
        public string UserID { get; set; }
        public string UserFullName { get; set; }
        public DateTime CreatedDate { get; set; }
    }

    /// <summary>
    /// Holds only the task ID and the text, with no author field.
    /// </summary>
    public class UserTaskAddCommentModel
    {
        public int UserTaskID { get; set; }
        public string Text { get; set; }
    }

    public class UserTaskChangeStatusModel
    {
        public int UserTaskID { get; set; }
        public MobileUserTaskStatus NewStatus { get; set; }
    }
}
