/*
 * Plain settable property bags that carry an app's visual style and behaviour settings.
 * AppStyleModel gathers the style type, text and icon choices, a top bar image and the nested
 * AppColorModel and AppConfigurationModel. ToolbarPageModel describes one toolbar entry that
 * points at a page. The classes hold no logic, and colours are kept as strings for other code to
 * read.
 */
using System;
using System.Collections.Generic;

namespace SchoolApp.Shared.Models.App
{
    public class AppStyleModel
    {
        public AppStyleType AppStyleType { get; set; }
        public AppColorModel AppColorModel { get; set; }
        public TextTransformType HeaderFontTextTransformType { get; set; }
        public TextTransformType SubheaderFontTextTransformType { get; set; }
        public ButtonTextFontType ButtonTextFontType { get; set; }
        public IconBackgroundType IconBackgroundType { get; set; }
        public IconFontType IconFontType { get; set; }
        public string TopBarImageUrl { get; set; }
        public AppConfigurationModel AppConfigurationModel { get; set; }
        public bool HasRoundButtons { get; set; }
        public bool ShowLogoOnMainPage { get; set; }
    }

    public class AppColorModel
    {
        public string PrimaryColor { get; set; }
        /// <summary>
        /// Shades of the primary colour keyed by an integer level; stays null unless set.
        /// </summary>
        public Dictionary<int, string> PrimaryColorShades { get; set; }
        public string ElementColorOnPrimary { get; set; }
        public string ElementColorOnTopBar { get; set; }
        public string PageBackgroundColor { get; set; }
        public string MainPageBackgroundColor { get; set; }
        public string WidgetButtonTextColor { get; set; }
        /// <summary>
        /// Flag stored next to WidgetButtonIconColor; the two are set independently, as is the
        /// border pair below.
        /// </summary>
        public bool HasWidgetButtonIconColor { get; set; }
        public string WidgetButtonIconColor { get; set; }
        public bool HasWidgetButtonBorderColor { get; set; }
        public string WidgetButtonBorderColor { get; set; }
    }

    public class AppConfigurationModel
    {
        public VideoPlayerType VideoPlayerType { get; set; }
        /// <summary>
        /// Starts at 50 on construction, and Json.NET leaves it at 50 when the JSON has no such
        /// property.
        /// </summary>
        public int MaxVideoSizeMb { get; set; } = 50;
        public bool TimetableShowBackgroundImages { get; set; }
        public bool ShowPupilQRCode { get; set; }
        public bool HidePaymentBalance { get; set; }
        public string NewsBackgroundImageURL { get; set; }
        /// <summary>
        /// Starts as true, so an object built without this value reads as true.
        /// </summary>
        public bool OpenClassWallInApp { get; set; } = true;
        public bool HasExternalBrowserButton { get; set; }
    }

    public class ToolbarPageModel
    {
        public Page.AppPageType AppPageType { get; set; }
        /// <summary>
        /// Identifies the target page together with AppPageType; a toolbar entry carries both.
        /// </summary>
        public Guid AppPageGuid { get; set; }
        public AppLocalizableString Name { get; set; }
        public string IconUrl { get; set; }
        public string IconGlyph { get; set; }
    }
}
