/*
 * Builds the footer view in code as a two-row grid, with a one-pixel divider line above a
 * checkbox. The checkbox's checked state, enabled state and visibility are bound by path, so the
 * footer's binding context needs to expose AreAllAbsent, IsEditable and IsVisibleAreAllAbsent.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using SchoolApp.Base.Page;
using SchoolApp.Resx;
using Syncfusion.Maui.Buttons;


namespace SchoolApp.Pages.PupilPresence
{
    public partial class PupilPresenceEditPage : BasePage
    {
        private sealed partial class AllAbsentFooterTemplate
        {
            internal object LoadDataTemplate()
            {
                RowDefinition rowDefinition = new RowDefinition();
                RowDefinition rowDefinition2 = new RowDefinition();
                BoxView boxView = new BoxView();
                SfCheckBox sfCheckBox = new SfCheckBox();
                Grid result = new Grid();
                // The footer has a 12-unit top margin and a 100-unit bottom margin.
                result.SetValue(View.MarginProperty, new Thickness(0.0, 12.0, 0.0, 100.0));
                // Row 0 is fixed at 1 unit to match the divider's HeightRequest, and row 1 sizes
                // itself to the checkbox.
                rowDefinition.SetValue(RowDefinition.HeightProperty, new GridLength(1.0));
                result.RowDefinitions.Add(rowDefinition);
                rowDefinition2.SetValue(RowDefinition.HeightProperty, GridLength.Auto);
                result.RowDefinitions.Add(rowDefinition2);
                boxView.SetValue(Grid.RowProperty, 0);
                boxView.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Fill);
                boxView.SetValue(VisualElement.HeightRequestProperty, 1.0);
                // A dynamic resource picks up changes to the resource color at runtime instead of
                // reading it only once.
                boxView.SetDynamicResource(VisualElement.BackgroundColorProperty, "Neutral50Color");
                boxView.SetValue(View.MarginProperty, new Thickness(6.0, 0.0, 6.0, 0.0));
                result.Children.Add(boxView);
                sfCheckBox.SetValue(Grid.RowProperty, 1);
                // These bindings have no Source, so they resolve against the inherited
                // BindingContext.
                sfCheckBox.SetBinding(SfCheckBox.IsCheckedProperty, new Binding("AreAllAbsent"));
                sfCheckBox.SetBinding(ToggleButton.IsEnabledProperty, new Binding("IsEditable"));
                sfCheckBox.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVisibleAreAllAbsent"));
                // The label is set once from the resource string when the view is created.
                sfCheckBox.SetValue(ToggleButton.TextProperty, ResourceStrings.AreAllAbsent);
                sfCheckBox.SetDynamicResource(ToggleButton.UncheckedColorProperty, "Neutral500Color");
                sfCheckBox.SetDynamicResource(ToggleButton.CheckedColorProperty, "Primary400Color");
                sfCheckBox.SetValue(ToggleButton.FontFamilyProperty, "RegularFontFamily");
                sfCheckBox.SetValue(View.MarginProperty, new Thickness(0.0, 4.0, 0.0, 0.0));
                result.Children.Add(sfCheckBox);
                // Each call builds a new grid, so every use of the template gets its own views.
                return result;
            }
        }
    }
}
