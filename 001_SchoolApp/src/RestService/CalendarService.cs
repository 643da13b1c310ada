/*
 * Reads calendar lists and meeting-configuration persons from the api/Calendar endpoints and sends
 * meeting create, update and delete requests, all through an injected REST client. The two
 * calendar lists and the configuration persons go through the CacheManager singleton, and the
 * lists are delivered by callback. Availability lookups and the three meeting changes call the
 * client directly and return its ExchangeResult unchanged. None of the write methods touch the
 * cache keys used by the readers.
 */
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;
using System;
using System.Threading.Tasks;

namespace SchoolApp.RestService
{
    public class CalendarService : ICalendarService
    {
        private readonly IRestServiceClient _ExchangeService;

        private string GetBaseResource()
        {
            return "api/Calendar";
        }

        public CalendarService(IRestServiceClient exchangeService)
        {
            _ExchangeService = exchangeService;
        }

        public async Task GetPupilCalendarList(int pupilID, Action<CalendarData> resultMethod)
        {
            // Key ends with the pupil ID, e.g. pupil 12 gives
            // "CalendarService|GetPupilCalendarList|12", so each pupil's calendar has a separate
            // entry.
            await CacheManager.Instance.GetCacheThenServiceValue("CalendarService|GetPupilCalendarList|"+pupilID.ToString(), async () =>
            {
                return await GetPupilCalendarListAsync(pupilID);
            }, resultMethod, true);
        }

        public async Task GetPersonCalendarList(Action<CalendarData> resultMethod)
        {
            // Key has a trailing '|' and no ID, so every call shares one entry; no person
            // identifier is passed.
            await CacheManager.Instance.GetCacheThenServiceValue("CalendarService|GetPersonCalendarList|", async () =>
            {
                return await GetPersonCalendarListAsync();
            }, resultMethod, true);
        }

        public async Task<MeetingConfigurationPersonData> GetMeetingConfigurationPersons()
        {
            // Uses GetServiceOrCacheValue with no callback, so the result is awaited and returned
            // directly.
            return await CacheManager.Instance.GetServiceOrCacheValue("CalendarService|GetMeetingConfigurationPersons", async () =>
            {
                return await GetMeetingConfigurationPersonsAsync();
            });
        }

        private async Task<ExchangeResult<CalendarData>> GetPupilCalendarListAsync(int pupilID)
        {
            // Sends pupilID through PostAsParams, whereas the other reads in this class use Get.
            return await _ExchangeService.PostAsParams<CalendarData>(GetBaseResource() + "/GetPupilCalendarList", new { pupilID = pupilID },ConnectionMissingAction.ConnectionMessage);
        }

        private async Task<ExchangeResult<CalendarData>> GetPersonCalendarListAsync()
        {
            return await _ExchangeService.Get<CalendarData>(GetBaseResource() + "/GetPersonCalendarList",new { },ConnectionMissingAction.ConnectionMessage);
        }

        private async Task<ExchangeResult<MeetingConfigurationPersonData>> GetMeetingConfigurationPersonsAsync()
        {
            return await _ExchangeService.Get<MeetingConfigurationPersonData>(GetBaseResource() + "/GetMeetingConfigurationPersons",new { },ConnectionMissingAction.ConnectionMessage);
        }

        /// <summary>
        /// Bypasses CacheManager; action defaults to InternetConnectionPage, but callers may pass
        /// another ConnectionMissingAction, which is forwarded to Get.
        /// </summary>
        public async Task<ExchangeResult<MeetingPersonAvailabilityData>> GetPersonAvailableTimes(int configurationID,ConnectionMissingAction action=ConnectionMissingAction.InternetConnectionPage)
        {
            return await _ExchangeService.Get<MeetingPersonAvailabilityData>(GetBaseResource() + "/GetPersonAvailableTimes", new
            {
                configurationID = configurationID
            },action);
        }

        /// <summary>
        /// Posts the whole model as the body and returns the raw ExchangeResult&lt;bool&gt;; no
        /// ConnectionMissingAction argument is given, and no cached calendar entry is changed.
        /// </summary>
        public async Task<ExchangeResult<bool>> UpdateMeeting(MeetingUpdateModel model)
        {
            return await _ExchangeService.Post<bool>(GetBaseResource() + "/UpdateMeeting", model);
        }

        public async Task<ExchangeResult<bool>> DeleteMeeting(MeetingDeleteModel model)
        {
            return await _ExchangeService.Post<bool>(GetBaseResource() + "/DeleteMeeting", model);
        }

        public async Task<ExchangeResult<CalendarModel>> CreateMeeting(MeetingCreateModel model)
        {
            // Returns the created meeting as a CalendarModel inside the ExchangeResult.
            return await _ExchangeService.Post<CalendarModel>(GetBaseResource() + "/CreateMeeting", model);
        }
    }
}
