/*
 * Holds paging state for the message list page and builds a data template for a centred icon
 * label. LastPage reports whether the loaded AllPartialData records have reached the Total count.
 * CreateVideoIconTemplate returns a template whose factory builds a styled Label, colouring it
 * from a page resource or, failing that, an application resource.
 */
#nullable disable
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Design;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;

using SchoolApp.Base;
using SchoolApp.Base.Page;
using SchoolApp.Base.Actions.ButtonActions;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Http;
using SchoolApp.Resx;
using SchoolApp.Base.Messenger;
using SchoolApp.Pages.Parent.Templates;
using SchoolApp.Requests.Student.ExamResults;
using SchoolApp.Responses.ExamResults;
using SchoolApp.Base.ItemProperties;
using SchoolApp.Base.Special;

using SchoolApp.Requests.Shared.News;
using SchoolApp.Responses.Common;
using SchoolApp.Pages.Messages.DataProvider;
using Syncfusion.Maui.Popup;
using Syncfusion.Maui.ListView;
using SchoolApp.Base.Extensions;
using SchoolApp.Delegates;
using SchoolApp.Requests.Shared.Messages;
using SchoolApp.Responses.Shared.Messages;
using SchoolApp.Base.View;

namespace SchoolApp.Pages.Messages;

public partial class MessageListPage : BasePage
{
    /// <summary>
    /// 'No record' default message
    /// </summary>
    string NoRecordMessage = string.Empty;

    /// <summary>
    /// Is loading
    /// </summary>
    private bool Loading;

    /// <summary>
    /// All partial data.
    /// </summary>
    ObservableCollection<SchoolApp.Responses.Shared.Messages.MessageResponse> AllPartialData { get; set; }


    /// <summary>
    /// Last page
    /// </summary>
    /// <value>The last page.</value>
    bool LastPage
    {
        // Stays false while AllPartialData is null. Otherwise it is true once the loaded count
        // reaches or passes Total, so with 20 of 45 records loaded it is false, and with 45 of 45
        // it is true.
        get
        {
            // AllPartialData contains a record equal the total count.
            return AllPartialData != null && AllPartialData.Count >= Total;
        }
    }

    /// <summary>
    /// Categories
    /// </summary>
    public List<string> Categories { get; set; }

    /// <summary>
    /// Template showing the centred video icon.
    /// </summary>
    DataTemplate CreateVideoIconTemplate()
    {
        // The factory lambda runs each time the template is inflated, so every item gets its own
        // new Label rather than a shared instance.
        return new DataTemplate(() =>
        {
            var label = new Label
            {
                LineHeight = 1.5,
                FontSize = 21d,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                FontFamily = "FASolidFontFamily",
                Text = "\uF03D"
            };

            // The page's own resource wins over the application's. If neither holds a Color under
            // this key, the label keeps its default text colour.
            if (Resources.TryGetValue("Neutral400Color", out var color) && color is Color pageColor)
            {
                label.TextColor = pageColor;
            }
            else if (Application.Current != null
                && Application.Current.Resources.TryGetValue("Neutral400Color", out var appValue)
                && appValue is Color appColor)
            {
                label.TextColor = appColor;
            }

            return label;
        });
    }
}
