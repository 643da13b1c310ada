/*
 * Holds a list of MainInfoModel groups together with a list of notifications.
 */
using System.Collections.Generic;

namespace SchoolApp.Shared.Models
{
    public class MainListInfoModel
    {
        public List<MainInfoModel> Models { get; set; }
        public List<MainNotificationInfoModel> Notifications { get; set; }
    }
}
