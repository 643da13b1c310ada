/*
 * Builds a horizontal top-bar title as a plain layout: a bold label showing
 * FilterModel.SelectedText, followed by an icon-font arrow that appears only when
 * FilterModel.HasManyItems is true. Both labels take their text color from the shared app resource
 * "ElementColorOnTopBar".
 */
using SchoolApp.Base.Controls.Network;
using SchoolApp.Resx;

namespace SchoolApp.Base.Page;

public partial class BaseWebPage : ContentPage, INavigatePage
{
    private sealed class FilterTitleTemplate
    {
        internal object LoadDataTemplate()
        {
            var layout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };

            var titleLabel = new Label
            {
                FontSize = 18
            };
            // The binding paths are relative, so they resolve against whatever BindingContext the
            // returned layout receives or inherits from the page.
            titleLabel.SetBinding(Label.TextProperty, "FilterModel.SelectedText");
            titleLabel.SetValue(Label.TextColorProperty, GetTopBarColor());
            titleLabel.VerticalOptions = LayoutOptions.Center;
            titleLabel.VerticalTextAlignment = TextAlignment.Center;
            titleLabel.FontFamily = "BoldFontFamily";
            layout.Children.Add(titleLabel);

            var arrowLabel = new Label
            {
                Text = "\uF107",
                FontFamily = "FASolidFontFamily",
                FontSize = 22,
                VerticalOptions = LayoutOptions.Center
            };
            arrowLabel.SetValue(Label.TextColorProperty, GetTopBarColor());
            arrowLabel.SetBinding(VisualElement.IsVisibleProperty, "FilterModel.HasManyItems");
            // The 2-unit top margin offsets the larger 22-size glyph against the 18-size title.
            arrowLabel.Margin = new Thickness(5, 2, 0, 0);
            layout.Children.Add(arrowLabel);

            return layout;
        }

        private static object GetTopBarColor()
        {
            object color = null;
            // Returns null when there is no current Application or the resource key is missing.
            Application.Current?.Resources.TryGetValue("ElementColorOnTopBar", out color);
            return color;
        }
    }
}
