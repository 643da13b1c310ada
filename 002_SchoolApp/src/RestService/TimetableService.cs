/*
 * Client-side proxy for timetables under api/Timetable. The three methods differ only in the
 * action name and in which ID they send, class, pupil or teacher, each with a date formatted as
 * MM/dd/yyyy in the invariant culture and passed through PostAsParams.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;
using System.Globalization;

namespace SchoolApp.RestService
{
    public class TimetableService : ITimetableService
    {
        private readonly IRestServiceClient _ExchangeService;

        private string GetBaseResource()
        {
            return "api/Timetable";
        }

        public TimetableService(IRestServiceClient exchangeService)
        {
            _ExchangeService = exchangeService;
        }

        public async Task<ExchangeResult<List<TimetableModel>>> GetClassTimetable(int classID, DateTime date)
        {
            // The invariant culture keeps the slash separator and month-first order fixed, even on
            // a device whose culture writes dates day-first or with dots.
            return await _ExchangeService.PostAsParams<List<TimetableModel>>( $"{GetBaseResource()}/GetClassTimetable", new { classID = classID, date = date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture) });
        }

        public async Task<ExchangeResult<List<TimetableModel>>> GetPupilTimetable(int pupilID, DateTime date)
        {
            return await _ExchangeService.PostAsParams<List<TimetableModel>>($"{GetBaseResource()}/GetPupilTimetable", new { pupilID = pupilID, date = date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture) });
        }

        public async Task<ExchangeResult<List<TimetableModel>>> GetTeacherTimetable(int teacherID, DateTime date)
        {
            return await _ExchangeService.PostAsParams<List<TimetableModel>>($"{GetBaseResource()}/GetTeacherTimetable", new { teacherID = teacherID, date = date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture) });
        }
    }
}
