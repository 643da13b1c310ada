/*
 * Request and result of checking a code and email for an app. The result gives a status and, when
 * set, the type and name of a duplicate user.
 */
namespace SchoolApp.Shared.Models
{
    public class VerifyUserRequestModel
    {
        public string Code { get; set; }
        public string Email { get; set; }
        public int AppID { get; set; }
    }
    public class VerifyUserResultModel
    {
        public UserStatus UserStatus { get; set; }
        public UserGroupType? DuplicateUserType { get; set; } = null;
        public string DuplicateUserName { get; set; }
    }
}
