/*
 * Builds, in code, the item template for the class wall. Each item is a centered vertical stack
 * with a large label bound to the item's Name above a smaller label bound to its Count.
 */
using Microsoft.Maui.Controls.Shapes;
using SchoolApp.Base.Controls;
using SchoolApp.Base.Effects;
using SchoolApp.Base.Icons;
using SchoolApp.Base.Localization;
using SchoolApp.Base.Page;

using SchoolApp.ViewModels.Pupils;
using Syncfusion.Maui.ListView;

namespace SchoolApp.Pages.Pupils;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ClassWallView: BaseHeaderView
{
    public ClassWallView()
    {
        InitializeComponent();
    }

    DataTemplate LoadDataTemplate()
    {
        // The factory runs each time an item view is created, so every item gets its own layout
        // and labels, and the bindings resolve against that item's BindingContext.
        return new DataTemplate(() =>
        {
            var layout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 5,
                Padding = new Thickness(4, 2, 4, 8),
                HorizontalOptions = LayoutOptions.Center
            };

            var subjectLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 20
            };
            subjectLabel.SetBinding(Label.TextProperty, "Name");

            // The color is looked up each time the factory runs, and the lookup throws if the key
            // is missing from the application resources.
            var avgLabel = new Label
            {
                TextColor = (Color)Application.Current.Resources["Neutral900Color"],
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 16,
                Margin = new Thickness(0, 2, 0, 0),
                FontFamily = "RegularFontFamily"
            };
            avgLabel.SetBinding(Label.TextProperty, "Count");

            layout.Children.Add(subjectLabel);
            layout.Children.Add(avgLabel);
            return layout;
        });
    }
}
