/*
 * Models an app page and rebuilds its polymorphic configuration from JSON. AppPageModel holds a
 * page's Guid, name and a BasePageConfiguration. For that base type,
 * PageConfigurationJsonConverter reads PageType, creates the matching subclass so its constructor
 * presets the type, and then copies the JSON onto it with Populate. Widget pages carry a list of
 * BaseWidget, which the widget converter resolves the same way, and some widget subclasses it
 * targets are declared here. Writing is left to Json.NET's normal serialisation because the
 * converter reports CanWrite as false.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SchoolApp.Shared.Extensions;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SchoolApp.Shared.Models.App.Page
{
    public class AppPageModel
    {
        public Guid PageGuid { get; set; }
        public string Name { get; set; }
        public BasePageConfiguration PageConfiguration { get; set; }
    }

    [JsonConverter(typeof(PageConfigurationJsonConverter))]
    public class BasePageConfiguration
    {
        public AppPageType PageType { get; set; }
    }

    public class PageConfigurationJsonConverter : JsonConverter
    {
        /// <summary>
        /// With CanWrite false, Json.NET never calls WriteJson and writes configurations with its
        /// default logic.
        /// </summary>
        public override bool CanWrite => false;

        /// <summary>
        /// Claims only the exact base type when registered in serializer settings, as
        /// JSONSerializerHelper does.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(BasePageConfiguration);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Loads the whole object first so the type can be read before choosing what to create,
            // then replays it through CreateReader.
            JObject jObject = JObject.Load(reader);
            string propertyCaseSensetiveName = nameof(BasePageConfiguration.PageType);
            // PageType is looked up under its own name and then in camelCase, so both "PageType"
            // and "pageType" keys work. Enum.TryParse accepts a member name or its number as text.
            // If parsing fails, pageType keeps the zero value of AppPageType and goes through the
            // same switch.
            Enum.TryParse(((jObject.ContainsKey(propertyCaseSensetiveName) ? jObject[propertyCaseSensetiveName] : jObject[propertyCaseSensetiveName.ToCamelCaseString()]).Value<string>()), out AppPageType pageType);
            // Each listed type gets a new subclass instance, and Populate copies every matching
            // JSON property over the constructor's presets, PageType included.
            switch (pageType)
            {
                // All three widget page types share WidgetPageConfiguration. Populate overwrites
                // PageType from the JSON, so a calendar widget page keeps its own type rather than
                // the WidgetPage preset.
                case AppPageType.WidgetPage:
                case AppPageType.PupilCalendarWidgetPage:
                case AppPageType.TeacherCalendarWidgetPage:
                    {
                        WidgetPageConfiguration result = new WidgetPageConfiguration();

                        serializer.Populate(jObject.CreateReader(), result);
                        return result;
                    }
                case AppPageType.ProfilePage:
                    {
                        ProfilePageConfiguration result = new ProfilePageConfiguration();

                        serializer.Populate(jObject.CreateReader(), result);
                        return result;
                    }
                case AppPageType.Timetable:
                    {
                        TimetablePageConfiguration result = new TimetablePageConfiguration();

                        serializer.Populate(jObject.CreateReader(), result);
                        return result;
                    }
                case AppPageType.Workshops:
                    {
                        WorkshopSelectPageConfiguration result = new WorkshopSelectPageConfiguration();

                        serializer.Populate(jObject.CreateReader(), result);
                        return result;
                    }
                case AppPageType.Payment:
                    {
                        PupilPaymentPageConfiguration result = new PupilPaymentPageConfiguration();

                        serializer.Populate(jObject.CreateReader(), result);
                        return result;
                    }
                case AppPageType.ClassWall:
                    {
                        ClassWallPageConfiguration result = new ClassWallPageConfiguration();

                        serializer.Populate(jObject.CreateReader(), result);
                        return result;
                    }
                default:
                    {
                        // Any other page type yields a bare base object holding only the parsed
                        // PageType; every other property in the JSON is dropped.
                        BasePageConfiguration result = new BasePageConfiguration
                        {
                            PageType = pageType,
                        };

                        return result;
                    }

            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Configuration for widget pages. The constructor presets WidgetPage and WidgetPageType.None,
    /// and Widgets stays null unless the JSON or a caller supplies a list.
    /// </summary>
    [KnownType(typeof(WidgetPageConfiguration))]
    public class WidgetPageConfiguration : BasePageConfiguration
    {
        public WidgetPageConfiguration()
        {
            PageType = AppPageType.WidgetPage;
            WidgetPageType = WidgetPageType.None;
        }
        /// <summary>
        /// Each element is resolved to a concrete widget class by WidgetJsonConverter through the
        /// attribute on BaseWidget.
        /// </summary>
        public List<BaseWidget> Widgets { get; set; }
        public WidgetPageType WidgetPageType { get; set; }
    }

    /// <summary>
    /// Created by WidgetJsonConverter for WidgetType.Timetable. The constructor presets the type
    /// and Body placement, and Populate then overwrites either one from the JSON.
    /// </summary>
    [KnownType(typeof(TimetableWidget))]
    public class TimetableWidget : BaseWidget
    {
        public TimetableWidget()
        {
            WidgetType = WidgetType.Timetable;
            WidgetPlacement = WidgetPlacement.Body;
        }

        /// <summary>
        /// Number of items the widget shows; no range is enforced here, and it is 0 when unset.
        /// </summary>
        public int VisibleAmount { get; set; }
    }

    /// <summary>
    /// Same pattern as TimetableWidget for WidgetType.Workshops; HomeworksWidget and EventsWidget
    /// below follow it too.
    /// </summary>
    [KnownType(typeof(WorkshopsWidget))]
    public class WorkshopsWidget : BaseWidget
    {
        public WorkshopsWidget()
        {
            WidgetType = WidgetType.Workshops;
            WidgetPlacement = WidgetPlacement.Body;
        }

        public int VisibleAmount { get; set; }
    }

    [KnownType(typeof(HomeworksWidget))]
    public class HomeworksWidget : BaseWidget
    {
        public HomeworksWidget()
        {
            WidgetType = WidgetType.Homeworks;
            WidgetPlacement = WidgetPlacement.Body;
        }

        public int VisibleAmount { get; set; }
    }

    [KnownType(typeof(EventsWidget))]
    public class EventsWidget : BaseWidget
    {
        public EventsWidget()
        {
            WidgetType = WidgetType.Events;
            WidgetPlacement = WidgetPlacement.Body;
        }

        public int VisibleAmount { get; set; }
    }

    /// <summary>
    /// Page configurations with no settings of their own. Each constructor only fixes PageType, and
    /// JSON properties that match nothing are ignored when the converter populates them.
    /// </summary>
    [KnownType(typeof(WorkshopSelectPageConfiguration))]
    public class WorkshopSelectPageConfiguration : BasePageConfiguration
    {
        public WorkshopSelectPageConfiguration()
        {
            PageType = AppPageType.Workshops;
        }
    }

    [KnownType(typeof(PupilPaymentPageConfiguration))]
    public class PupilPaymentPageConfiguration : BasePageConfiguration
    {
        public PupilPaymentPageConfiguration()
        {
            PageType = AppPageType.Payment;
        }
    }

    [KnownType(typeof(ClassWallPageConfiguration))]
    public class ClassWallPageConfiguration : BasePageConfiguration
    {
        public ClassWallPageConfiguration()
        {
            PageType = AppPageType.ClassWall;
        }
    }

    [KnownType(typeof(ProfilePageConfiguration))]
    public class ProfilePageConfiguration : BasePageConfiguration
    {
        public ProfilePageConfiguration()
        {
            PageType = AppPageType.ProfilePage;
        }
    }

    [KnownType(typeof(TimetablePageConfiguration))]
    public class TimetablePageConfiguration : BasePageConfiguration
    {
        public TimetablePageConfiguration()
        {
            PageType = AppPageType.Timetable;
        }
    }
}
