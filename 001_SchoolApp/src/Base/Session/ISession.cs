using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;
using System.Threading.Tasks;

namespace SchoolApp.Base.Session
{
    /// <summary>
    /// Holds the school, OneSignal and school data of the current session.
    /// </summary>
    public interface ISession
    {
        /// <summary>
        /// Set while the camera or photo picker is open, so the page does not reload on return.
        /// </summary>
        bool IsExternalToolOpened { get; set; }
        SchoolSession School { get; set; }
        OneSignalSession OneSignal { get; set; }
        SchoolDataModel SchoolDataModel { get; set; }

        /// <summary>
        /// fetchDayLimits, the missing-connection behaviour and showUrgentMessage are passed on to
        /// the refresh of notification counts.
        /// </summary>
        Task UpdateNotificationNumbers(bool fetchDayLimits = false, ConnectionMissingAction action = ConnectionMissingAction.InternetConnectionPage, bool showUrgentMessage = false);
        Task Initialize();
        /// <summary>
        /// With initialize true (the start), cached school data may be used instead of a fresh
        /// fetch.
        /// </summary>
        Task InitializeSchool(bool initialize = true);
    }
}
