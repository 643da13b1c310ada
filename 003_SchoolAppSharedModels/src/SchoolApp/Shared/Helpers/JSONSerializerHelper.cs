/*
 * Supplies Json.NET settings that handle DateTime values as UTC and register the payment, page
 * configuration and widget converters; each read builds a new settings object.
 */
using Newtonsoft.Json;
using SchoolApp.Shared.Models;
using SchoolApp.Shared.Models.App.Page;

namespace SchoolApp.Shared.Helpers
{
    public class JSONSerializerHelper
    {
        public static JsonSerializerSettings JsonSerializerSettings => new JsonSerializerSettings
        {
            DateTimeZoneHandling = DateTimeZoneHandling.Utc,
            Converters =
            {
                new PupilPaymentJsonConverter(),
                new PageConfigurationJsonConverter(),
                new WidgetJsonConverter()
            }
        };
    }
}
