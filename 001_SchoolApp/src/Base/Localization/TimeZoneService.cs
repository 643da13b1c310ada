/*
 * Provides a fixed catalogue of selectable time zones and the current time in any one of them. The
 * constructor builds a default entry, named from ResourceStrings.SchoolTime, and a list that
 * starts with it and continues with fixed-offset zones. Every lookup scans that list by Id.
 * GetNowTime resolves an Id to the entry's MobileTimeZoneId, asks the system time zone database
 * for that zone and converts the current UTC time. When no zone applies, or the lookup throws, it
 * falls back to device local time, and a thrown exception is first reported to Sentry. The class
 * itself never changes the list after construction, but it hands the list out directly.
 */
using Sentry;
using SchoolApp.Resx;

namespace SchoolApp.Base.Localization;

/// <summary>
/// Each instance creates its own default entry and list. Model objects from two instances are
/// therefore distinct, and reference comparisons against GetDefaultTimeZone only make sense within
/// one instance.
/// </summary>
public class TimeZoneService : ITimeZoneService
{
    /// <summary>
    /// This entry has no Offset and no zone ids, and it is also the first element of _timeZones, so
    /// GetTimeZone with its Id returns this same object. Because its MobileTimeZoneId is null,
    /// GetNowTime for it skips conversion and returns the device's local time.
    /// </summary>
    private readonly TimeZoneModel _defaultTimeZone;
    /// <summary>
    /// The default entry comes first, then entries in nondecreasing Offset from -12:00 to +13:00.
    /// Many entries share an Offset (five sit at +08:00, for example), so Offset alone does not
    /// identify an entry; Id does.
    /// </summary>
    private readonly List<TimeZoneModel> _timeZones;

    /// <summary>
    /// All data is built inline, so constructing the service does no I/O and cannot fail on missing
    /// zone data. Any problem with a zone id only shows up later, when GetNowTime looks that zone
    /// up.
    /// </summary>
    public TimeZoneService()
    {
        // A null Offset makes ShortName empty, so DisplayName is just Name, with no "(GMT...)"
        // prefix.
        _defaultTimeZone = new TimeZoneModel
        {
            Id = "31218460-6936-4232-b44f-1239e7372c27",
            Name = ResourceStrings.SchoolTime,
            Offset = null,
            MobileTimeZoneId = null,
            ServerTimeZoneId = null,
        };

        // Each Offset is a fixed standard offset that only feeds the ShortName label. GetNowTime
        // ignores it and lets the system zone named by MobileTimeZoneId decide, so while daylight
        // saving is in effect the time returned can differ from what the label suggests. Westward
        // half-hour offsets need both parts negative: new TimeSpan(-3, -30, 0) is -3.5 hours and
        // shows as GMT-03:30, whereas (-3, 30, 0) would be -2.5 hours. MobileTimeZoneId values are
        // IANA-style names; ServerTimeZoneId values are Windows-style names.
        _timeZones =
        [
            _defaultTimeZone,
            new TimeZoneModel { Id = "4a08467d-cda0-4245-94e9-c2e6859e8c94", Name = "International Date Line West", Offset = new TimeSpan(-12, 0, 0), MobileTimeZoneId = "Etc/GMT+12", ServerTimeZoneId = "Dateline Standard Time" },
            new TimeZoneModel { Id = "d4725703-e3ca-4f37-b598-c44b060b1fe0", Name = "Midway Island, Samoa", Offset = new TimeSpan(-11, 0, 0), MobileTimeZoneId = "Etc/GMT+11", ServerTimeZoneId = "UTC-11" },
            new TimeZoneModel { Id = "d95cb237-364a-4a39-b53a-41fb266fc243", Name = "Hawaii", Offset = new TimeSpan(-10, 0, 0), MobileTimeZoneId = "Pacific/Honolulu", ServerTimeZoneId = "Hawaiian Standard Time" },
            new TimeZoneModel { Id = "bca98886-8d95-47ae-b0df-0ca13f8e520f", Name = "Alaska", Offset = new TimeSpan(-9, 0, 0), MobileTimeZoneId = "America/Anchorage", ServerTimeZoneId = "Alaskan Standard Time" },
            new TimeZoneModel { Id = "4a42ec10-ebba-4fc4-99ba-6f288a7dc88f", Name = "Pacific Time (US & Canada)", Offset = new TimeSpan(-8, 0, 0), MobileTimeZoneId = "America/Los_Angeles", ServerTimeZoneId = "Pacific Standard Time" },
            new TimeZoneModel { Id = "c9af5c1a-2001-4010-9180-d336d6996fa9", Name = "Tijuana, Baja California", Offset = new TimeSpan(-8, 0, 0), MobileTimeZoneId = "America/Tijuana", ServerTimeZoneId = "Pacific Standard Time (Mexico)" },
            new TimeZoneModel { Id = "2336b3b4-e5bc-49c3-8bfc-b9eeee3b3ffc", Name = "Arizona", Offset = new TimeSpan(-7, 0, 0), MobileTimeZoneId = "America/Phoenix", ServerTimeZoneId = "US Mountain Standard Time" },
            new TimeZoneModel { Id = "37b54b60-4638-4551-82a8-282d3e96c95d", Name = "Chihuahua, La Paz, Mazatlan", Offset = new TimeSpan(-7, 0, 0), MobileTimeZoneId = "America/Mazatlan", ServerTimeZoneId = "Mountain Standard Time (Mexico)" },
            new TimeZoneModel { Id = "067b8857-7728-40cc-87a7-bdb9611c37fe", Name = "Mountain Time (US & Canada)", Offset = new TimeSpan(-7, 0, 0), MobileTimeZoneId = "America/Denver", ServerTimeZoneId = "Mountain Standard Time" },
            new TimeZoneModel { Id = "30bcccbd-4fb9-490d-8098-aa261a8bcca8", Name = "Central America", Offset = new TimeSpan(-6, 0, 0), MobileTimeZoneId = "America/Guatemala", ServerTimeZoneId = "Central America Standard Time" },
            new TimeZoneModel { Id = "12e21981-39f7-48ee-9fa0-685683b052e0", Name = "Central Time (US & Canada)", Offset = new TimeSpan(-6, 0, 0), MobileTimeZoneId = "America/Chicago", ServerTimeZoneId = "Central Standard Time" },
            new TimeZoneModel { Id = "a99d30f3-8995-4c81-98d6-49b4362ac217", Name = "Guadalajara, Mexico City, Monterrey", Offset = new TimeSpan(-6, 0, 0), MobileTimeZoneId = "America/Mexico_City", ServerTimeZoneId = "Central Standard Time (Mexico)" },
            new TimeZoneModel { Id = "0752bc55-3a71-4e3f-b42e-08c928a9e8c9", Name = "Saskatchewan", Offset = new TimeSpan(-6, 0, 0), MobileTimeZoneId = "America/Regina", ServerTimeZoneId = "Canada Central Standard Time" },
            new TimeZoneModel { Id = "f43e6d21-2f1f-4cd6-b01d-989cd6c57bdc", Name = "Bogota, Lima, Quito, Rio Branco", Offset = new TimeSpan(-5, 0, 0), MobileTimeZoneId = "America/Bogota", ServerTimeZoneId = "SA Pacific Standard Time" },
            new TimeZoneModel { Id = "d1de2788-14c1-44c8-a9ea-fdd55b1ba64f", Name = "Eastern Time (US & Canada)", Offset = new TimeSpan(-5, 0, 0), MobileTimeZoneId = "America/New_York", ServerTimeZoneId = "Eastern Standard Time" },
            new TimeZoneModel { Id = "6ef2e732-9c02-4523-bf5e-4ea34446832f", Name = "Indiana (East)", Offset = new TimeSpan(-5, 0, 0), MobileTimeZoneId = "America/Indianapolis", ServerTimeZoneId = "US Eastern Standard Time" },
            new TimeZoneModel { Id = "e8bbf0ab-8765-4084-9ae2-a86e20e2fe10", Name = "Atlantic Time (Canada)", Offset = new TimeSpan(-4, 0, 0), MobileTimeZoneId = "America/Halifax", ServerTimeZoneId = "Atlantic Standard Time" },
            new TimeZoneModel { Id = "589c802c-c2af-4813-b3a0-7ec58b6b2f00", Name = "Caracas, La Paz", Offset = new TimeSpan(-4, 0, 0), MobileTimeZoneId = "America/Caracas", ServerTimeZoneId = "Venezuela Standard Time" },
            new TimeZoneModel { Id = "09b48f5f-63c4-4a0c-a066-01904020ccd2", Name = "Manaus", Offset = new TimeSpan(-4, 0, 0), MobileTimeZoneId = "America/La_Paz", ServerTimeZoneId = "SA Western Standard Time" },
            new TimeZoneModel { Id = "8cc0d977-b596-498e-ad20-f27c5f64734a", Name = "Santiago", Offset = new TimeSpan(-4, 0, 0), MobileTimeZoneId = "America/Santiago", ServerTimeZoneId = "Pacific SA Standard Time" },
            new TimeZoneModel { Id = "ff037aa2-99dd-4f72-bb8f-d62180cf3b5e", Name = "Newfoundland", Offset = new TimeSpan(-3, -30, 0), MobileTimeZoneId = "America/St_Johns", ServerTimeZoneId = "Newfoundland Standard Time" },
            new TimeZoneModel { Id = "5a984d33-1fb0-4ca0-b2e8-01cd3b064f88", Name = "Brasilia", Offset = new TimeSpan(-3, 0, 0), MobileTimeZoneId = "America/Sao_Paulo", ServerTimeZoneId = "E. South America Standard Time" },
            new TimeZoneModel { Id = "bf9105ef-1963-4c96-b8d1-b824c394275a", Name = "Buenos Aires, Georgetown", Offset = new TimeSpan(-3, 0, 0), MobileTimeZoneId = "America/Buenos_Aires", ServerTimeZoneId = "Argentina Standard Time" },
            new TimeZoneModel { Id = "8b2a7bb1-6de6-4df4-b1de-859442c2c04b", Name = "Greenland", Offset = new TimeSpan(-3, 0, 0), MobileTimeZoneId = "America/Godthab", ServerTimeZoneId = "Greenland Standard Time" },
            new TimeZoneModel { Id = "6fb9f115-3bcc-4b76-8487-e767563c30cb", Name = "Montevideo", Offset = new TimeSpan(-3, 0, 0), MobileTimeZoneId = "America/Montevideo", ServerTimeZoneId = "Montevideo Standard Time" },
            new TimeZoneModel { Id = "52ec2a93-7324-4350-8b85-5bee9ca26f54", Name = "Mid-Atlantic", Offset = new TimeSpan(-2, 0, 0), MobileTimeZoneId = "America/Noronha", ServerTimeZoneId = "UTC-02" },
            new TimeZoneModel { Id = "0de6da5f-dd0b-41ba-955d-008e9df3e238", Name = "Cape Verde Is.", Offset = new TimeSpan(-1, 0, 0), MobileTimeZoneId = "Atlantic/Cape_Verde", ServerTimeZoneId = "Cape Verde Standard Time" },
            new TimeZoneModel { Id = "86b6a95f-5f8d-4381-9259-8aa609f247f6", Name = "Azores", Offset = new TimeSpan(-1, 0, 0), MobileTimeZoneId = "Atlantic/Azores", ServerTimeZoneId = "Azores Standard Time" },
            new TimeZoneModel { Id = "c2354199-923a-49f6-bcb8-54d4395016d1", Name = "Casablanca, Monrovia, Reykjavik", Offset = new TimeSpan(0, 0, 0), MobileTimeZoneId = "Atlantic/Reykjavik", ServerTimeZoneId = "Greenwich Standard Time" },
            new TimeZoneModel { Id = "d2d23ab4-8aa2-4097-bbfa-9ce8c1e68b49", Name = "Greenwich Mean Time : Dublin, Edinburgh, Lisbon, London", Offset = new TimeSpan(0, 0, 0), MobileTimeZoneId = "Europe/London", ServerTimeZoneId = "GMT Standard Time" },
            new TimeZoneModel { Id = "179db0e0-0954-4d50-a19c-eac56e8cb17e", Name = "Amsterdam, Berlin, Bern, Rome, Stockholm, Vienna", Offset = new TimeSpan(1, 0, 0), MobileTimeZoneId = "Europe/Berlin", ServerTimeZoneId = "W. Europe Standard Time" },
            new TimeZoneModel { Id = "2f717137-c2dd-4600-8a25-da87de1db1d4", Name = "Belgrade, Bratislava, Budapest, Ljubljana, Prague", Offset = new TimeSpan(1, 0, 0), MobileTimeZoneId = "Europe/Budapest", ServerTimeZoneId = "Central Europe Standard Time" },
            new TimeZoneModel { Id = "bc95278e-18e1-4d5a-9b5c-7630623fdd88", Name = "Brussels, Copenhagen, Madrid, Paris", Offset = new TimeSpan(1, 0, 0), MobileTimeZoneId = "Europe/Paris", ServerTimeZoneId = "Romance Standard Time" },
            new TimeZoneModel { Id = "32b0714e-bc75-4098-9560-ddeb20bfc2b1", Name = "Sarajevo, Skopje, Warsaw, Zagreb", Offset = new TimeSpan(1, 0, 0), MobileTimeZoneId = "Europe/Warsaw", ServerTimeZoneId = "Central European Standard Time" },
            new TimeZoneModel { Id = "5713ccdc-19ca-4fe8-b3fa-79a4f3ad5f08", Name = "West Central Africa", Offset = new TimeSpan(1, 0, 0), MobileTimeZoneId = "Africa/Lagos", ServerTimeZoneId = "W. Central Africa Standard Time" },
            new TimeZoneModel { Id = "17eaa18a-a385-4be6-821e-54b3b07e0cae", Name = "Amman", Offset = new TimeSpan(2, 0, 0), MobileTimeZoneId = "Asia/Amman", ServerTimeZoneId = "Jordan Standard Time" },
            new TimeZoneModel { Id = "1b58a3e0-672f-424d-a2db-72efa7ded812", Name = "Athens, Bucharest, Istanbul", Offset = new TimeSpan(2, 0, 0), MobileTimeZoneId = "Europe/Bucharest", ServerTimeZoneId = "GTB Standard Time" },
            new TimeZoneModel { Id = "6e34c84b-7aa9-4df8-b661-1c74af834e64", Name = "Beirut", Offset = new TimeSpan(2, 0, 0), MobileTimeZoneId = "Asia/Beirut", ServerTimeZoneId = "Middle East Standard Time" },
            new TimeZoneModel { Id = "0671ee0d-6719-4556-a73c-0512d3bcb747", Name = "Cairo", Offset = new TimeSpan(2, 0, 0), MobileTimeZoneId = "Africa/Cairo", ServerTimeZoneId = "Egypt Standard Time" },
            new TimeZoneModel { Id = "8756954c-0b39-446a-bd4f-110b151863ac", Name = "Harare, Pretoria", Offset = new TimeSpan(2, 0, 0), MobileTimeZoneId = "Africa/Johannesburg", ServerTimeZoneId = "South Africa Standard Time" },
            new TimeZoneModel { Id = "4cf5af21-b2b3-4304-9ad1-d34a350f1705", Name = "Helsinki, Kyiv, Riga, Sofia, Tallinn, Vilnius", Offset = new TimeSpan(2, 0, 0), MobileTimeZoneId = "Europe/Helsinki", ServerTimeZoneId = "FLE Standard Time" },
            new TimeZoneModel { Id = "bcfc9814-0e32-49ca-93d1-21b0a153fb0c", Name = "Jerusalem", Offset = new TimeSpan(2, 0, 0), MobileTimeZoneId = "Asia/Jerusalem", ServerTimeZoneId = "Israel Standard Time" },
            new TimeZoneModel { Id = "e3028770-c493-4036-8730-07b2051f4c6b", Name = "Minsk", Offset = new TimeSpan(2, 0, 0), MobileTimeZoneId = "Europe/Minsk", ServerTimeZoneId = "Belarus Standard Time" },
            new TimeZoneModel { Id = "9d1d716a-3969-4b4d-8dfb-79a1b41d1875", Name = "Windhoek", Offset = new TimeSpan(2, 0, 0), MobileTimeZoneId = "Africa/Windhoek", ServerTimeZoneId = "Namibia Standard Time" },
            new TimeZoneModel { Id = "33ca3d0a-6e9d-4dd6-aa27-346bc17bdb82", Name = "Kuwait, Riyadh, Baghdad", Offset = new TimeSpan(3, 0, 0), MobileTimeZoneId = "Asia/Riyadh", ServerTimeZoneId = "Arab Standard Time" },
            new TimeZoneModel { Id = "349f351c-f0be-4f6a-a3c3-2619ef7044a5", Name = "Moscow, St. Petersburg, Volgograd", Offset = new TimeSpan(3, 0, 0), MobileTimeZoneId = "Europe/Moscow", ServerTimeZoneId = "Russian Standard Time" },
            new TimeZoneModel { Id = "4bb11dc1-8d50-4ab6-b0a4-949afffc75c7", Name = "Nairobi", Offset = new TimeSpan(3, 0, 0), MobileTimeZoneId = "Africa/Nairobi", ServerTimeZoneId = "E. Africa Standard Time" },
            new TimeZoneModel { Id = "0965c22e-c0e1-4b27-82c9-6c1e52c0f017", Name = "Tbilisi", Offset = new TimeSpan(3, 0, 0), MobileTimeZoneId = "Asia/Tbilisi", ServerTimeZoneId = "Georgian Standard Time" },
            new TimeZoneModel { Id = "eaa54895-2a6b-4bf8-ba52-71c6a43d02c0", Name = "Tehran", Offset = new TimeSpan(3, 30, 0), MobileTimeZoneId = "Asia/Tehran", ServerTimeZoneId = "Iran Standard Time" },
            new TimeZoneModel { Id = "3ddffd30-2bcd-4e19-9f86-5c8fbe286b44", Name = "Abu Dhabi, Muscat", Offset = new TimeSpan(4, 0, 0), MobileTimeZoneId = "Asia/Dubai", ServerTimeZoneId = "Arabian Standard Time" },
            new TimeZoneModel { Id = "d49df9e4-0dd0-4047-ba2f-2abb764da01a", Name = "Baku", Offset = new TimeSpan(4, 0, 0), MobileTimeZoneId = "Asia/Baku", ServerTimeZoneId = "Azerbaijan Standard Time" },
            new TimeZoneModel { Id = "d5044206-39bd-4bfa-b5d3-f2c7988f93f7", Name = "Yerevan", Offset = new TimeSpan(4, 0, 0), MobileTimeZoneId = "Asia/Yerevan", ServerTimeZoneId = "Caucasus Standard Time" },
            new TimeZoneModel { Id = "02d0862f-5c20-4974-aef1-2099452ceaa1", Name = "Kabul", Offset = new TimeSpan(4, 30, 0), MobileTimeZoneId = "Asia/Kabul", ServerTimeZoneId = "Afghanistan Standard Time" },
            new TimeZoneModel { Id = "2bcef9d8-e8cb-4c09-a80c-51c741c6b56d", Name = "Yekaterinburg", Offset = new TimeSpan(5, 0, 0), MobileTimeZoneId = "Asia/Yekaterinburg", ServerTimeZoneId = "Ekaterinburg Standard Time" },
            new TimeZoneModel { Id = "cccd6dc4-e73d-469b-84fd-dcdf1aeb294d", Name = "Islamabad, Karachi, Tashkent", Offset = new TimeSpan(5, 0, 0), MobileTimeZoneId = "Asia/Karachi", ServerTimeZoneId = "Pakistan Standard Time" },
            new TimeZoneModel { Id = "cf3eebfa-6e31-4ebd-bea6-24529ca1a0b1", Name = "Sri Jayawardenapura", Offset = new TimeSpan(5, 30, 0), MobileTimeZoneId = "Asia/Colombo", ServerTimeZoneId = "Sri Lanka Standard Time" },
            new TimeZoneModel { Id = "1295ee98-6e67-49c2-bcce-e713c5adbbf2", Name = "Chennai, Kolkata, Mumbai, New Delhi", Offset = new TimeSpan(5, 30, 0), MobileTimeZoneId = "Asia/Calcutta", ServerTimeZoneId = "India Standard Time" },
            new TimeZoneModel { Id = "ba1005f2-0ab5-4be3-ba0b-225ca53c2248", Name = "Kathmandu", Offset = new TimeSpan(5, 45, 0), MobileTimeZoneId = "Asia/Katmandu", ServerTimeZoneId = "Nepal Standard Time" },
            new TimeZoneModel { Id = "79b764e5-9f86-4308-867d-b365362f49fe", Name = "Almaty, Novosibirsk", Offset = new TimeSpan(6, 0, 0), MobileTimeZoneId = "Asia/Novosibirsk", ServerTimeZoneId = "N. Central Asia Standard Time" },
            new TimeZoneModel { Id = "9b18511f-c79b-408d-b69d-5c7ff9577279", Name = "Astana, Dhaka", Offset = new TimeSpan(6, 0, 0), MobileTimeZoneId = "Asia/Almaty", ServerTimeZoneId = "Central Asia Standard Time" },
            new TimeZoneModel { Id = "b65d5ebc-b39f-4689-ab52-5236d4f25a44", Name = "Yangon (Rangoon)", Offset = new TimeSpan(6, 30, 0), MobileTimeZoneId = "Asia/Rangoon", ServerTimeZoneId = "Myanmar Standard Time" },
            new TimeZoneModel { Id = "55bf5bb4-0672-42d0-8b3e-1cf0dda5bef2", Name = "Bangkok, Hanoi, Jakarta", Offset = new TimeSpan(7, 0, 0), MobileTimeZoneId = "Asia/Bangkok", ServerTimeZoneId = "SE Asia Standard Time" },
            new TimeZoneModel { Id = "75b2a64e-4b1f-4654-8ea9-127d7be45873", Name = "Krasnoyarsk", Offset = new TimeSpan(7, 0, 0), MobileTimeZoneId = "Asia/Krasnoyarsk", ServerTimeZoneId = "North Asia Standard Time" },
            new TimeZoneModel { Id = "28414f9d-9f7d-4f93-ad73-e146e2c80a6e", Name = "Beijing, Chongqing, Hong Kong, Urumqi", Offset = new TimeSpan(8, 0, 0), MobileTimeZoneId = "Asia/Shanghai", ServerTimeZoneId = "China Standard Time" },
            new TimeZoneModel { Id = "b2fae408-e813-439d-97df-e67854b104ea", Name = "Kuala Lumpur, Singapore", Offset = new TimeSpan(8, 0, 0), MobileTimeZoneId = "Asia/Singapore", ServerTimeZoneId = "Singapore Standard Time" },
            new TimeZoneModel { Id = "c6e989c0-5c66-4fad-81a4-21a22dc40910", Name = "Irkutsk, Ulaan Bataar", Offset = new TimeSpan(8, 0, 0), MobileTimeZoneId = "Asia/Irkutsk", ServerTimeZoneId = "North Asia East Standard Time" },
            new TimeZoneModel { Id = "8c7ce70e-b19d-411d-80d8-383f8263e8fd", Name = "Perth", Offset = new TimeSpan(8, 0, 0), MobileTimeZoneId = "Australia/Perth", ServerTimeZoneId = "W. Australia Standard Time" },
            new TimeZoneModel { Id = "bc630812-7ff3-4c88-8449-dd3c96c46419", Name = "Taipei", Offset = new TimeSpan(8, 0, 0), MobileTimeZoneId = "Asia/Taipei", ServerTimeZoneId = "Taipei Standard Time" },
            new TimeZoneModel { Id = "91d1d9de-b605-4975-9de8-66ffd93cc0e0", Name = "Osaka, Sapporo, Tokyo", Offset = new TimeSpan(9, 0, 0), MobileTimeZoneId = "Asia/Tokyo", ServerTimeZoneId = "Tokyo Standard Time" },
            new TimeZoneModel { Id = "23c9071c-9f6e-456a-b8ad-28f8575be531", Name = "Seoul", Offset = new TimeSpan(9, 0, 0), MobileTimeZoneId = "Asia/Seoul", ServerTimeZoneId = "Korea Standard Time" },
            new TimeZoneModel { Id = "a6ea0d88-1a71-4642-a31e-fceac01f0ae5", Name = "Yakutsk", Offset = new TimeSpan(9, 0, 0), MobileTimeZoneId = "Asia/Yakutsk", ServerTimeZoneId = "Yakutsk Standard Time" },
            new TimeZoneModel { Id = "7b74a27c-88b6-476b-8278-39eff8605f9b", Name = "Adelaide", Offset = new TimeSpan(9, 30, 0), MobileTimeZoneId = "Australia/Adelaide", ServerTimeZoneId = "Cen. Australia Standard Time" },
            new TimeZoneModel { Id = "f10255eb-0c09-4d87-bec9-83ab54c38f7c", Name = "Darwin", Offset = new TimeSpan(9, 30, 0), MobileTimeZoneId = "Australia/Darwin", ServerTimeZoneId = "AUS Central Standard Time" },
            new TimeZoneModel { Id = "51bb599d-788a-464f-aff9-0893fd1c1b77", Name = "Brisbane", Offset = new TimeSpan(10, 0, 0), MobileTimeZoneId = "Australia/Brisbane", ServerTimeZoneId = "E. Australia Standard Time" },
            new TimeZoneModel { Id = "13222888-d529-46f3-9009-c02a381a436f", Name = "Canberra, Melbourne, Sydney", Offset = new TimeSpan(10, 0, 0), MobileTimeZoneId = "Australia/Sydney", ServerTimeZoneId = "AUS Eastern Standard Time" },
            new TimeZoneModel { Id = "ff292867-79f6-45b9-b512-64eb798e8568", Name = "Hobart", Offset = new TimeSpan(10, 0, 0), MobileTimeZoneId = "Australia/Hobart", ServerTimeZoneId = "Tasmania Standard Time" },
            new TimeZoneModel { Id = "80c61752-5dab-42a8-90d2-fc976c254923", Name = "Guam, Port Moresby", Offset = new TimeSpan(10, 0, 0), MobileTimeZoneId = "Pacific/Port_Moresby", ServerTimeZoneId = "West Pacific Standard Time" },
            new TimeZoneModel { Id = "40b21ae6-132d-42a0-a4a9-f1be76825aca", Name = "Vladivostok", Offset = new TimeSpan(10, 0, 0), MobileTimeZoneId = "Asia/Vladivostok", ServerTimeZoneId = "Vladivostok Standard Time" },
            new TimeZoneModel { Id = "07626e82-0717-4d13-aae2-aa6961e08756", Name = "Magadan, Solomon Is., New Caledonia", Offset = new TimeSpan(11, 0, 0), MobileTimeZoneId = "Asia/Magadan", ServerTimeZoneId = "Magadan Standard Time" },
            new TimeZoneModel { Id = "b1da5d7f-0c98-4d2e-a82b-6ce570966d8e", Name = "Auckland, Wellington", Offset = new TimeSpan(12, 0, 0), MobileTimeZoneId = "Pacific/Auckland", ServerTimeZoneId = "New Zealand Standard Time" },
            new TimeZoneModel { Id = "e21e03a2-0500-4fb0-b5c9-70ec24252015", Name = "Fiji, Kamchatka, Marshall Is.", Offset = new TimeSpan(12, 0, 0), MobileTimeZoneId = "Pacific/Fiji", ServerTimeZoneId = "Fiji Standard Time" },
            new TimeZoneModel { Id = "9b493aab-8151-4e24-adb2-e95803b92776", Name = "Nuku'alofa", Offset = new TimeSpan(13, 0, 0), MobileTimeZoneId = "Pacific/Tongatapu", ServerTimeZoneId = "Tonga Standard Time" },
        ];
    }

    /// <summary>
    /// Returns the service's own list, not a copy. Adding, removing or reordering entries through
    /// the returned reference changes what GetTimeZone and GetNowTime find afterwards. The default
    /// entry sits at index 0.
    /// </summary>
    public List<TimeZoneModel> GetTimeZones()
    {
        return _timeZones;
    }

    /// <summary>
    /// Returns the same object stored at index 0 of the list, so it is reference-equal to the
    /// list's first entry unless a caller has replaced that element.
    /// </summary>
    public TimeZoneModel GetDefaultTimeZone()
    {
        return _defaultTimeZone;
    }

    /// <summary>
    /// Linear scan using string ==, which is ordinal and case-sensitive; if two entries shared an
    /// Id, the first in list order would win. Returns null for an unknown Id, for an Id that
    /// differs only in letter case, and for a null id, since every entry has a non-null Id.
    /// </summary>
    public TimeZoneModel? GetTimeZone(string id)
    {
        return _timeZones.Where(x => x.Id == id).FirstOrDefault();
    }
    
    /// <summary>
    /// Callers always get a DateTime back, never an exception from lookup or conversion. An unknown
    /// Id, the default entry, or a zone the platform cannot resolve all yield DateTime.Now.
    /// </summary>
    public DateTime GetNowTime(string id)
    {
        return GetNowTimeInternal(id);
    }

    /// <summary>
    /// Worked example: the Id "1295ee98-6e67-49c2-bcce-e713c5adbbf2" finds the entry with
    /// MobileTimeZoneId "Asia/Calcutta", so at 10:00 UTC the result is 15:30. The default entry's
    /// Id instead ends at the local-time return below.
    /// </summary>
    private DateTime GetNowTimeInternal(string id)

    {
        // The try covers both the list lookup and the system zone query. FindSystemTimeZoneById
        // throws when the platform's zone database has no zone by that id or its data is invalid,
        // and that exception lands in the catch below instead of reaching the caller.
        try
        {
            // An unknown id yields null here rather than an exception, and the check that follows
            // handles it.
            var timeZoneModel = GetTimeZone(id);
            // Entries without a mobile zone id, such as the default entry, skip the system lookup
            // and fall through to the local-time return.
            if (timeZoneModel is not null &&
                !string.IsNullOrEmpty(timeZoneModel.MobileTimeZoneId))
            {
                // Only MobileTimeZoneId is looked up, so the result depends on the device's zone
                // database recognising that IANA-style name; ServerTimeZoneId plays no part here.
                var timeZone = TimeZoneInfo.FindSystemTimeZoneById(timeZoneModel.MobileTimeZoneId);
                if (timeZone is not null)
                {
                    // Converts the current UTC instant using the zone's full rules, including any
                    // daylight saving in effect right now, not the fixed Offset shown in the
                    // label.
                    return TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, timeZone);
                }
            }
        }
        catch (Exception excep)
        {
            // The id is recorded as an extra on the current scope so the report shows which entry
            // failed. An empty or null id is recorded as a readable placeholder instead of a blank
            // value.
            SentrySdk.ConfigureScope(scope => {
                scope.SetExtra("timeZoneId", string.IsNullOrEmpty(id) ? "TimeZone is empty" : id);
                // The capture runs inside the same scope callback, after the extra is set, so this
                // exception's event carries the id.
                SentrySdk.CaptureException(excep);
            });
        }
        // Reached on every path that did not convert: an unknown or null id, an entry without
        // MobileTimeZoneId, or a caught exception. The device's local time is returned in each
        // case, so callers cannot tell from the value alone whether a conversion took place.
        return DateTime.Now;
    }
}
