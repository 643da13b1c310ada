/*
 * Defines the widget hierarchy used on widget pages and the converter that reads it
 * polymorphically from JSON. WidgetJsonConverter loads each widget object, reads WidgetType and
 * creates the matching subclass, whose constructor presets type and placement. It then populates
 * that subclass from the same JSON. The buttons widget nests rows of cells, and each cell points
 * to a page by Guid and type. Widget types with no class of their own come back as a bare
 * BaseWidget holding only type and placement.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SchoolApp.Shared.Extensions;
using SchoolApp.Shared.Models;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SchoolApp.Shared.Models.App.Page
{
   
    /// <summary>
    /// The attribute sends every BaseWidget-typed value, such as the elements of
    /// WidgetPageConfiguration.Widgets, through WidgetJsonConverter.
    /// </summary>
    [JsonConverter(typeof(WidgetJsonConverter))]
    public class BaseWidget
    {
        public WidgetType WidgetType { get; set; }

        public WidgetPlacement WidgetPlacement { get; set; }
    }

    public class WidgetJsonConverter : JsonConverter
    {
        /// <summary>
        /// Reading only; with CanWrite false, Json.NET writes widgets with its default logic and
        /// never calls WriteJson.
        /// </summary>
        public override bool CanWrite => false;

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(BaseWidget);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            JObject jObject = JObject.Load(reader);
            string propertyCaseSensetiveName = nameof(BaseWidget.WidgetType);
            // The type is read as WidgetType or widgetType and parsed from a name or from number
            // text. Alias names resolve to the shared value, so "RedeemablePoints" parses to 11
            // and yields a LoyaltyPointsWidget. A failed parse leaves 0, which names no WidgetType
            // member and so reaches the default branch.
            Enum.TryParse(((jObject.ContainsKey(propertyCaseSensetiveName) ? jObject[propertyCaseSensetiveName] : jObject[propertyCaseSensetiveName.ToCamelCaseString()]).Value<string>()), out WidgetType widgetPageWidgetType);
            // Each known type is populated over its constructor defaults, so a WidgetPlacement
            // value in the JSON replaces the preset placement.
            switch (widgetPageWidgetType)
            {
                case WidgetType.Buttons:
                    {
                        ButtonsWidget result = new ButtonsWidget();

                        serializer.Populate(jObject.CreateReader(), result);
                        return result;
                    }
                case WidgetType.Text:
                    {
                        TextWidget result = new TextWidget();

                        serializer.Populate(jObject.CreateReader(), result);
                        return result;
                    }
                case WidgetType.News:
                    {
                        NewsWidget result = new NewsWidget();

                        serializer.Populate(jObject.CreateReader(), result);
                        return result;
                    }
                case WidgetType.ParentNotification:
                    {
                        ParentNotificationWidget result = new ParentNotificationWidget();

                        serializer.Populate(jObject.CreateReader(), result);
                        return result;
                    }
                case WidgetType.LoyaltyPoints:
                    {
                        LoyaltyPointsWidget result = new LoyaltyPointsWidget();

                        serializer.Populate(jObject.CreateReader(), result);
                        return result;
                    }
                case WidgetType.Payment:
                    {
                        PaymentWidget result = new PaymentWidget();

                        serializer.Populate(jObject.CreateReader(), result);
                        return result;
                    }
                case WidgetType.Timetable:
                    {
                        TimetableWidget result = new TimetableWidget();

                        serializer.Populate(jObject.CreateReader(), result);
                        return result;
                    }
                case WidgetType.Workshops:
                    {
                        WorkshopsWidget result = new WorkshopsWidget();

                        serializer.Populate(jObject.CreateReader(), result);
                        return result;
                    }
                case WidgetType.Homeworks:
                    {
                        HomeworksWidget result = new HomeworksWidget();

                        serializer.Populate(jObject.CreateReader(), result);
                        return result;
                    }
                case WidgetType.Events:
                    {
                        EventsWidget result = new EventsWidget();

                        serializer.Populate(jObject.CreateReader(), result);
                        return result;
                    }
                // Types without a subclass, such as Forum (19), end here. Only type and placement
                // survive, and all other JSON properties are dropped.
                default:
                    {
                        // Like the type lookup, placement is read as WidgetPlacement or
                        // widgetPlacement, and its value must be a number.
                        string propertyCaseSensetiveWidgetPlacementName = nameof(BaseWidget.WidgetPlacement);

                        WidgetPlacement widgetPlacement = (WidgetPlacement)((jObject.ContainsKey(propertyCaseSensetiveWidgetPlacementName) ? jObject[propertyCaseSensetiveWidgetPlacementName] : jObject[propertyCaseSensetiveWidgetPlacementName.ToCamelCaseString()]).Value<int>());

                        BaseWidget result = new BaseWidget
                        {
                            WidgetType = widgetPageWidgetType,
                            WidgetPlacement = widgetPlacement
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
    /// Button grid widget; Rows, and each row's Cells, stay null unless the JSON or a caller fills
    /// them.
    /// </summary>
    [KnownType(typeof(ButtonsWidget))]
    public class ButtonsWidget : BaseWidget
    {
        public ButtonsWidget()
        {
            WidgetType = WidgetType.Buttons;
            WidgetPlacement = WidgetPlacement.Body;
        }

        public List<ButtonWidgetRow> Rows { get; set; }
    }

    public class ButtonWidgetRow
    {
        public ButtonWidgetRowType RowType { get; set; }
        public List<ButtonWidgetCell> Cells { get; set; }
    }

    public class ButtonWidgetCell
    {
        public Guid AppPageGuid { get; set; }
        public AppPageType AppPageType { get; set; }
        public string IconUrl { get; set; }
        public string BackgroundUrl { get; set; }
        /// <summary>
        /// A cell spans one unit unless CellSpan says otherwise; the value is not checked against
        /// the row.
        /// </summary>
        public int CellSpan { get; set; } = 1;
        public AppLocalizableString Text { get; set; }
        public string Parameter { get; set; }

        /// <summary>
        /// Each new cell gets a random Guid. During deserialisation Json.NET builds the cell
        /// through this constructor and then overwrites the Guid if the JSON has one, so a cell
        /// saved without AppPageGuid gets a different value on every load.
        /// </summary>
        public ButtonWidgetCell()
        {
            AppPageGuid = Guid.NewGuid();
        }
    }

    /// <summary>
    /// Text widgets default to the Header placement, unlike the Body default of most widgets here.
    /// </summary>
    [KnownType(typeof(TextWidget))]
    public class TextWidget : BaseWidget
    {
        public TextWidget()
        {
            WidgetType = WidgetType.Text;
            WidgetPlacement = WidgetPlacement.Header;
        }

        public AppLocalizableString Text { get; set; }
    }

    /// <summary>
    /// News widget defaults to SubHeader placement and carries no settings of its own.
    /// </summary>
    [KnownType(typeof(NewsWidget))]
    public class NewsWidget : BaseWidget
    {
        public NewsWidget()
        {
            WidgetType = WidgetType.News;
            WidgetPlacement = WidgetPlacement.SubHeader;
        }
    }

    /// <summary>
    /// ParentNotification, LoyaltyPoints and Payment widgets have no settings; they differ only in
    /// the preset type, and all default to Body.
    /// </summary>
    [KnownType(typeof(ParentNotificationWidget))]
    public class ParentNotificationWidget : BaseWidget
    {
        public ParentNotificationWidget()
        {
            WidgetType = WidgetType.ParentNotification;
            WidgetPlacement = WidgetPlacement.Body;
        }
    }

    [KnownType(typeof(LoyaltyPointsWidget))]
    public class LoyaltyPointsWidget : BaseWidget
    {
        public LoyaltyPointsWidget()
        {
            WidgetType = WidgetType.LoyaltyPoints;
            WidgetPlacement = WidgetPlacement.Body;
        }
    }

    [KnownType(typeof(PaymentWidget))]
    public class PaymentWidget : BaseWidget
    {
        public PaymentWidget()
        {
            WidgetType = WidgetType.Payment;
            WidgetPlacement = WidgetPlacement.Body;
        }
    }
}
