/*
 * Builds the filter header as a DataTemplate: a horizontal row with the selected filter text and
 * an icon glyph, both bound to FilterModel on the header's binding context and colored from the
 * same resource key, so they stay in step.
 */
using SchoolApp.Base.Controls;
using SchoolApp.Base.Popups;
using SchoolApp.Resx;

namespace SchoolApp.Base.Page
{
    public partial class BasePage: ContentPage, INavigatePage
    {
        public string Name { get; set; }

        private DataTemplate CreateFilterHeaderTemplate()
        {
            // The factory runs each time the template is inflated, so every header gets its own
            // labels.
            return new DataTemplate(() =>
            {
                var layout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0,
                    Padding = new Thickness(5, 0)
                };

                var titleLabel = new Label
                {
                    FontSize = 18,
                    VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    FontFamily = "BoldFontFamily"
                };
                // The path resolves against the inflated view's BindingContext; if that has no
                // FilterModel, the label stays empty.
                titleLabel.SetBinding(Label.TextProperty, "FilterModel.SelectedText");
                // A dynamic resource follows later changes to the key, unlike a one-time lookup.
                titleLabel.SetDynamicResource(Label.TextColorProperty, "ElementColorOnTopBar");
                layout.Children.Add(titleLabel);

                var arrowLabel = new Label
                {
                    Text = "\uF107",
                    FontFamily = "FASolidFontFamily",
                    FontSize = 22,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(5, 2, 0, 0)
                };
                arrowLabel.SetDynamicResource(Label.TextColorProperty, "ElementColorOnTopBar");
                // The glyph shows only while HasManyItems is true.
                arrowLabel.SetBinding(VisualElement.IsVisibleProperty, "FilterModel.HasManyItems");
                layout.Children.Add(arrowLabel);

                return layout;
            });
        }
    }
}
