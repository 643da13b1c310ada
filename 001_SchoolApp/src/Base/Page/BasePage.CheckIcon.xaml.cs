/*
 * Builds a data template whose factory makes a centred label showing one glyph from the solid icon
 * font, tinted from a colour resource when one is found.
 */
#nullable enable
using System.Reactive;
using System.Runtime.CompilerServices;
using SchoolApp.Base.Controls.Network;
using Syncfusion.Maui.Core;
using Color = Microsoft.Maui.Graphics.Color;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using SchoolApp.Pages;
using TextAlignment = Microsoft.Maui.TextAlignment;
using View = Microsoft.Maui.Controls.View;
using System.Resources;

namespace SchoolApp.Base.Page;

public partial class BasePage : ContentPage, INavigatePage
{
    private DataTemplate CreateCheckIconTemplate()
    {
        // The factory runs on each instantiation, so every item gets its own label and its own
        // resource lookup.
        return new DataTemplate(() =>
        {
            var checkIcon = new Label
            {
                Text = "\uF00C",
                FontFamily = "FASolidFontFamily",
                FontSize = 22d,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            object? color = null;
            // Page resources win; a null Application.Current makes the fallback compare false, and
            // a missing key leaves the default text colour.
            if (Resources.TryGetValue("Neutral000Color", out color)
                || Application.Current?.Resources.TryGetValue("Neutral000Color", out color) == true)
            {
                checkIcon.SetValue(Label.TextColorProperty, color);
            }

            return checkIcon;
        });
    }
}
