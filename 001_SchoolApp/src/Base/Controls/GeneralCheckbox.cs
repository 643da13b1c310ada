/*
 * Builds a row holding a CheckBox and a Label, both bound with this control as their source. The
 * control's own BindingContext therefore stays the page's, and IsSelected and Text can be bound
 * from the page. Ticking the box writes IsChecked back into IsSelected, which then pushes the
 * value on to whatever it is bound to. Only the box toggles; the label has no tap handler.
 */
namespace SchoolApp.Base.Controls;

/// <summary>
/// Check box with its text beside it. IsSelected binds two-way.
/// </summary>
public class GeneralCheckbox : ContentView
{
    public static readonly BindableProperty TextProperty =
        BindableProperty.Create(nameof(Text), typeof(string), typeof(GeneralCheckbox), null);

    /// <summary>
    /// Because the default mode is TwoWay, a plain IsSelected binding in XAML already carries ticks
    /// back to its source.
    /// </summary>
    public static readonly BindableProperty IsSelectedProperty =
        BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(GeneralCheckbox), false, BindingMode.TwoWay);

    public static readonly BindableProperty FontSizeProperty =
        BindableProperty.Create(nameof(FontSize), typeof(double), typeof(GeneralCheckbox), 14d);

    public static readonly BindableProperty FontFamilyProperty =
        BindableProperty.Create(nameof(FontFamily), typeof(string), typeof(GeneralCheckbox), null);

    public GeneralCheckbox()
    {
        var checkBox = new CheckBox { VerticalOptions = LayoutOptions.Center };
        // With an explicit source the binding ignores BindingContext and reads this control's
        // properties directly.
        checkBox.SetBinding(CheckBox.IsCheckedProperty, new Binding(nameof(IsSelected), BindingMode.TwoWay, source: this));
        // A dynamic resource updates the tick colour whenever the resource changes.
        checkBox.SetDynamicResource(CheckBox.ColorProperty, "Primary400Color");

        var label = new Label { VerticalOptions = LayoutOptions.Center };
        label.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));
        label.SetBinding(Label.FontSizeProperty, new Binding(nameof(FontSize), source: this));
        label.SetBinding(Label.FontFamilyProperty, new Binding(nameof(FontFamily), source: this));
        // The text colour comes from a resource, so it has no bindable property to override it.
        label.SetDynamicResource(Label.TextColorProperty, "Neutral900Color");

        Content = new HorizontalStackLayout { Spacing = 4, Children = { checkBox, label } };
    }

    public string Text
    {
        get => (string)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    public bool IsSelected
    {
        get => (bool)GetValue(IsSelectedProperty);
        set => SetValue(IsSelectedProperty, value);
    }

    public double FontSize
    {
        get => (double)GetValue(FontSizeProperty);
        set => SetValue(FontSizeProperty, value);
    }

    public string FontFamily
    {
        get => (string)GetValue(FontFamilyProperty);
        set => SetValue(FontFamilyProperty, value);
    }
}
