/*
 * Builds a centered label that shows one glyph from a solid icon font, tinted by a color looked up
 * by resource key. The lookup checks the page's own resources first, then the application's, so a
 * page-level entry overrides an app-wide one.
 */
using SchoolApp.Base;
using SchoolApp.SharedProducts.Base;
using SchoolApp.SharedProducts.Helper;
using SchoolApp.SharedProducts.Models;
using System;
using System.Net.Http;
using Microsoft.Maui.Controls;
using Syncfusion.Maui.ListView;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Microsoft.Maui.Storage;
using SchoolApp.Base.Services;
using SchoolApp.SharedProducts.Extensions;
using SchoolApp.Pages.Chat.Templates;
using SchoolApp.SharedProducts.Base.SFList;
using Microsoft.Maui.Layouts;
using SchoolApp.Base.PopModel;
using SchoolApp.Base.IconButton;
using SchoolApp.SharedProducts.Base.Full.Details;
using Newtonsoft.Json;
using CommunityToolkit.Maui.MediaElement;
using Version = Android.OS.Build.VERSION;
using FFImageLoading.Maui;
using ZXing.QrCode.Internal;
using Microsoft.Identity.Client;
using SchoolApp.Base.Page;
using Microsoft.Maui.Graphics;

namespace SchoolApp.Pages.Chat;

public partial class ChatPage : BasePage
{
    private Label CreateCameraIconLabel()
    {
        var label = new Label
        {
            LineHeight = 1.5,
            FontSize = 21d,
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.Center,
            FontFamily = "FASolidFontFamily",
            Text = "\uF030"
        };

        // If the key is missing, or maps to something other than a Color, the label keeps its
        // default text color.
        if (FindStaticResource("Neutral400Color") is Color textColor)
            label.TextColor = textColor;

        return label;
    }

    /// <summary>
    /// Returns null when neither dictionary holds the key; the null-conditional also covers
    /// Application.Current being null.
    /// </summary>
    private object FindStaticResource(string key)
    {
        if (Resources != null && Resources.TryGetValue(key, out var value))
            return value;

        if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;

        return null;
    }
}
