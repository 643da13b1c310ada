/*
 * Carries a single integer, LogUserID, as its only property.
 */
namespace SchoolApp.Shared.Models
{
    public class ParentNotificationCallApprovalModel
    {
        public int LogUserID { get; set; }
    }
}
