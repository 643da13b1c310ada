/*
 * Groups user-side requests: partial profile updates, photo changes, user groups, linking accounts
 * by a code, and the app's menu entries with a default order. UserUpdateModel pairs each value
 * with a bool Changed flag beside it. Because of that, a false or null value on its own does not
 * say whether the field was meant to change. AppMenuItem.GetDefault is the only member here with
 * behaviour beyond storage.
 */
using SchoolApp.Shared.Helpers;
using System.Collections.Generic;

namespace SchoolApp.Shared.Models
{
    public class UserUpdateModel
    {
        public string ID { get; set; }
        public bool EmailChanged { get; set; }
        public string Email { get; set; }
        public bool PasswordChanged { get; set; }
        public string Password { get; set; }
        public bool NotificationChanged { get; set; }
        public List<PushNotificationType> Notifications { get; set; }
        public bool SendEmailChanged { get; set; }
        public bool SendEmail { get; set; }
    }

    public class UserPhotoUpdateModel
    {
        public UserGroupType UserType { get; set; }
        public string UserID { get; set; }
        public int ItemID { get; set; }
        public FileStorageModel Photo { get; set; }
    }

    public class UserGroupModel
    {
        public int ID { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// Code is one value for the whole request, while each entry in ConnectUsers names a user
    /// together with a school.
    /// </summary>
    public class ConnectUsersModel
    {
        public string Code { get; set; }
        public List<ConnectUserModel> ConnectUsers { get; set; }
    }
    public class ConnectUserModel
    {
        public string UserID { get; set; }
        public string Name { get; set; }
        public int SchoolID { get; set; }
        public string SchoolName { get; set; }
    }

    public class AppMenuItem
    {
        /// <summary>
        /// Leaves Order at 0 and Page at the enum's default value.
        /// </summary>
        public AppMenuItem() { }
        public AppMenuItem(AppMenuType page, int order)
        {
            Page = page;
            Order = order;
        }
        public int Order { get; set; }
        public AppMenuType Page { get; set; }
        /// <summary>
        /// Builds a new list on every call, so a caller may reorder or trim it without affecting
        /// other callers. It holds 24 items with Order values from 1 to 26, skipping 22 and 25.
        /// Order therefore gives relative position, not a dense index.
        /// </summary>
        public static List<AppMenuItem> GetDefault()
        {
            return new List<AppMenuItem>() {
            new AppMenuItem(AppMenuType.News, 1),
            new AppMenuItem(AppMenuType.Timetable, 2),
            new AppMenuItem(AppMenuType.Daybook, 3),
            new AppMenuItem(AppMenuType.Diaries, 4),
            new AppMenuItem(AppMenuType.PupilDiary, 5),
            new AppMenuItem(AppMenuType.Presence, 6),
            new AppMenuItem(AppMenuType.Promotion, 7),
            new AppMenuItem(AppMenuType.Reports, 8),
            new AppMenuItem(AppMenuType.Evaluation, 9),
            new AppMenuItem(AppMenuType.Workshops, 10),
            new AppMenuItem(AppMenuType.Menu, 11),
            new AppMenuItem(AppMenuType.Class, 12),
            new AppMenuItem(AppMenuType.Teachers, 13),
            new AppMenuItem(AppMenuType.Calendar, 14),
            new AppMenuItem(AppMenuType.Poll, 15),
            new AppMenuItem(AppMenuType.Payment, 16),
            new AppMenuItem(AppMenuType.Message, 17),
            new AppMenuItem(AppMenuType.Chat, 18),
            new AppMenuItem(AppMenuType.Test, 19),
            new AppMenuItem(AppMenuType.Course, 20),
            new AppMenuItem(AppMenuType.LessonTasks, 21),
            new AppMenuItem(AppMenuType.TeacherHomeworks, 23),
            new AppMenuItem(AppMenuType.ElectronicLibrary, 24),
            new AppMenuItem(AppMenuType.ParentNotifications, 26),
            };
        }
    }
}
