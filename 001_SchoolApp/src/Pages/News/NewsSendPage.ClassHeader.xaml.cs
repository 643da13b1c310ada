/*
 * Builds the header row for a class group on the news-send page. It returns a grid holding a
 * class-name label bound to NewsItem.Class.Name and a right-aligned icon-font glyph, each coloured
 * from an application resource looked up once at build time.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using SchoolApp.Base.Page;

namespace SchoolApp.Pages.News;

public partial class NewsSendPage : BasePage
{
    private sealed class ClassHeaderTemplate
    {
        internal object LoadDataTemplate()
        {
            var grid = new Grid();

            var classNameLabel = new Label
            {
                FontSize = 16d,
                FontFamily = "MediumFontFamily",
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(15d)
            };
            // The path resolves against the BindingContext the grid inherits when used as a
            // template.
            classNameLabel.SetBinding(Label.TextProperty, "NewsItem.Class.Name");
            SetResource(classNameLabel, Label.TextColorProperty, "Neutral900Color");
            grid.Children.Add(classNameLabel);

            // Both labels share the grid's single cell, so Start and End alignment keep them
            // apart.
            var arrowLabel = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 20d,
                Text = "\uF078",
                FontFamily = "FASolidFontFamily",
                Padding = new Thickness(15d)
            };
            SetResource(arrowLabel, Label.TextColorProperty, "Neutral400Color");
            grid.Children.Add(arrowLabel);

            return grid;
        }

        private static void SetResource(BindableObject target, BindableProperty property, string key)
        {
            // With no current Application or a missing key, the colour stays at its default
            // instead of throwing.
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var value))
            {
                target.SetValue(property, value);
            }
        }
    }
}
