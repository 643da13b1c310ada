/*
 * Carries a user's profile, rights, school settings, notification choices and app layout.
 * Alongside it are the wrappers used to save a user and to request user data for an app.
 */
using SchoolApp.Shared.Models.App;
using System.Collections.Generic;

namespace SchoolApp.Shared.Models
{
    public class UserModel
    {
        public string ID { get; set; }
        public string PersonCode { get; set; }
        public string FullName { get; set; }
        public string Email { get; set; }
        public string Code { get; set; }
        public int UserGroupId { get; set; }
        public List<Right> UserRights { get; set; }
        public UserGroupType UserType { get; set; }
        public SchoolSettings SchoolSettings { get; set; }
        public List<PushNotificationType> Notifications { get; set; }
        public bool SendEmail { get; set; }
        public SchoolApp.Shared.Helpers.FileStorageModel Photo { get; set; }
        public List<LocationModel> Locations { get; set; }
        /// <summary>
        /// LocationID is nullable, and nothing here ties it to an entry of Locations.
        /// </summary>
        public int? LocationID { get; set; }
        public AppModel AppModel { get; set; }
        /// <summary>
        /// Compares Email with one fixed literal using case-sensitive ordinal equality, so a null
        /// Email or a different letter case gives false.
        /// </summary>
        public bool IsTestUser() => Email == "test.user@sample.example";
    }

    public class UserSaveModel
    {
        public UserModel UserModel { get; set; }
        public UserLoginModel UserLoginModel { get; set; }
    }

    public class UserSaveResult
    {
        public string UserId { get; set; }
        public UserSaveResultStatus Status { get; set; }
    }

    public class UserDataRequest
    {
        public string UserID { get; set; }
        public int AppID { get; set; }
    }
}
