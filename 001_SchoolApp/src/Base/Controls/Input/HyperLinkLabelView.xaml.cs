/*
 * Defines a MAUI content view with two bindable string properties, Title and Text, which its XAML
 * content reads by binding to the control itself.
 */
namespace SchoolApp.Base.Controls.Input;

public partial class HyperLinkLabelView : ContentView
{
    public static BindableProperty TitleProperty =
        BindableProperty.Create(nameof(Title), typeof(string), typeof(HyperLinkLabelView), defaultValue: default(string), propertyChanged: (bindable, oldValue, newValue) =>
        {
            var ctrl = (HyperLinkLabelView)bindable;
            // A null value is written back as an empty string, which fires this callback once more
            // with "" and then settles.
            ctrl.Title = (string)newValue ?? "";
        });

    public static BindableProperty TextProperty =
        BindableProperty.Create(nameof(Text), typeof(string), typeof(HyperLinkLabelView), defaultValue: string.Empty, propertyChanged: (bindable, oldValue, newValue) =>
        {
            var ctrl = (HyperLinkLabelView)bindable;
            ctrl.Text = (string)newValue ?? "";
        });

    public string Title
    {
        get => (string)GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    public string Text
    {
        get => (string)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    public HyperLinkLabelView()
    {
        InitializeComponent();

        // Binding only this named child to the control lets its bindings reach Title and Text,
        // while the view's own BindingContext stays free for the page's data.
        StackContent.BindingContext = this;
    }
}
