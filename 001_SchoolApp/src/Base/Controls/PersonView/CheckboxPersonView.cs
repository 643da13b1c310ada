/*
 * Puts a CheckBox and a PersonView side by side and binds both to this control's own bindable
 * properties, so a parent binds only to CheckboxPersonView. The check box follows IsSelected in
 * both directions and is disabled while IsReadonly is true. Avatar and FontSize flow one way into
 * the PersonView.
 */
using SchoolApp.Models;

namespace SchoolApp.Base.Controls.PersonView;

/// <summary>
/// PersonView (avatar and name) with a check box before it. IsSelected binds two-way; IsReadonly
/// locks the check box.
/// </summary>
public class CheckboxPersonView : ContentView
{
    public static readonly BindableProperty AvatarProperty =
        BindableProperty.Create(nameof(Avatar), typeof(List<Avatar>), typeof(CheckboxPersonView), null);

    /// <summary>
    /// TwoWay by default, so a parent binding gets the user's click back without naming a mode.
    /// </summary>
    public static readonly BindableProperty IsSelectedProperty =
        BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(CheckboxPersonView), false, BindingMode.TwoWay);

    public static readonly BindableProperty IsReadonlyProperty =
        BindableProperty.Create(nameof(IsReadonly), typeof(bool), typeof(CheckboxPersonView), false);

    public static readonly BindableProperty FontSizeProperty =
        BindableProperty.Create(nameof(FontSize), typeof(int), typeof(CheckboxPersonView), 16);

    public CheckboxPersonView()
    {
        var checkBox = new CheckBox { VerticalOptions = LayoutOptions.Center };
        // source: this binds to the control itself rather than to the inherited BindingContext,
        // which is the parent's item. A click therefore travels through IsSelected out to the
        // outer binding.
        checkBox.SetBinding(CheckBox.IsCheckedProperty, new Binding(nameof(IsSelected), BindingMode.TwoWay, source: this));
        // The inverse converter turns IsReadonly true into IsEnabled false, so the default false
        // leaves the box enabled.
        checkBox.SetBinding(IsEnabledProperty, new Binding(nameof(IsReadonly), converter: new Converters.BoolInverseValueConverter(), source: this));
        // This is a dynamic resource, so the colour follows the resource dictionary if the entry
        // is replaced at runtime.
        checkBox.SetDynamicResource(CheckBox.ColorProperty, "Primary400Color");

        var personView = new PersonView { VerticalOptions = LayoutOptions.Center };
        personView.SetBinding(PersonView.AvatarProperty, new Binding(nameof(Avatar), source: this));
        personView.SetBinding(PersonView.FontSizeProperty, new Binding(nameof(FontSize), source: this));

        Content = new HorizontalStackLayout { Children = { checkBox, personView } };
    }

    public List<Avatar> Avatar
    {
        get => (List<Avatar>)GetValue(AvatarProperty);
        set => SetValue(AvatarProperty, value);
    }

    public bool IsSelected
    {
        get => (bool)GetValue(IsSelectedProperty);
        set => SetValue(IsSelectedProperty, value);
    }

    public bool IsReadonly
    {
        get => (bool)GetValue(IsReadonlyProperty);
        set => SetValue(IsReadonlyProperty, value);
    }

    public int FontSize
    {
        get => (int)GetValue(FontSizeProperty);
        set => SetValue(FontSizeProperty, value);
    }
}
