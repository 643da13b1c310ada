/*
 * Gives time zone models as a list, a default or one by id, and the current time in a chosen zone.
 */
using System;
using System.Collections.Generic;

namespace SchoolApp.Base.Localization
{
    public interface ITimeZoneService
    {
        List<TimeZoneModel> GetTimeZones();
        TimeZoneModel GetDefaultTimeZone();
        TimeZoneModel GetTimeZone(string id);
        DateTime GetNowTime(string id);
    }
}
