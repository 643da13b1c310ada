/*
 * Calendar and meeting calls: pupil and person calendar lists arrive through callbacks, while
 * meeting reads and writes return tasks, most of them wrapped in ExchangeResult.
 */
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;
using System;
using System.Threading.Tasks;

namespace SchoolApp.RestService
{
    public interface ICalendarService
    {
        Task GetPupilCalendarList(int pupilID, Action<CalendarData> resultMethod);
        Task GetPersonCalendarList(Action<CalendarData> resultMethod);
        Task<MeetingConfigurationPersonData> GetMeetingConfigurationPersons();
        /// <summary>
        /// Only this call lets the caller choose what happens when the connection is missing; it
        /// defaults to the internet connection page.
        /// </summary>
        Task<ExchangeResult<MeetingPersonAvailabilityData>> GetPersonAvailableTimes(int configurationID, ConnectionMissingAction action = ConnectionMissingAction.InternetConnectionPage);
        Task<ExchangeResult<bool>> UpdateMeeting(MeetingUpdateModel model);
        Task<ExchangeResult<bool>> DeleteMeeting(MeetingDeleteModel model);
        Task<ExchangeResult<CalendarModel>> CreateMeeting(MeetingCreateModel model);
    }
}
