/*
 * A single label bound to Title and TextSize, with this control as the binding source. ApplyForm
 * sets the label's weight and margin from IsSimple. It runs from the constructor and again
 * whenever IsSimple changes.
 */
namespace SchoolApp.Base.Controls;

/// <summary>
/// "Nothing here" notice: shows Title centred. IsSimple gives the one-line form that fits inside a
/// card; otherwise the title stands bold with room around it.
/// </summary>
public class NoContentBase : ContentView
{
    public static readonly BindableProperty TitleProperty =
        BindableProperty.Create(nameof(Title), typeof(string), typeof(NoContentBase), null);

    public static readonly BindableProperty TextSizeProperty =
        BindableProperty.Create(nameof(TextSize), typeof(double), typeof(NoContentBase), 16d);

    /// <summary>
    /// The callback fires only when the value differs from the current one. With the default false
    /// it never fires at start-up, so the constructor has to apply the form itself.
    /// </summary>
    public static readonly BindableProperty IsSimpleProperty =
        BindableProperty.Create(nameof(IsSimple), typeof(bool), typeof(NoContentBase), false,
            propertyChanged: (bindable, oldValue, newValue) => ((NoContentBase)bindable).ApplyForm());

    private readonly Label titleLabel;

    public NoContentBase()
    {
        titleLabel = new Label
        {
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            HorizontalTextAlignment = TextAlignment.Center
        };
        // The explicit source keeps the control's BindingContext free to inherit the page's, so
        // Title can be bound from the page.
        titleLabel.SetBinding(Label.TextProperty, new Binding(nameof(Title), source: this));
        titleLabel.SetBinding(Label.FontSizeProperty, new Binding(nameof(TextSize), source: this));
        titleLabel.SetDynamicResource(Label.TextColorProperty, "Neutral400Color");
        Content = titleLabel;
        // Without this call a control left at the default IsSimple would show no margin or bold
        // weight.
        ApplyForm();
    }

    public string Title
    {
        get => (string)GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    public double TextSize
    {
        get => (double)GetValue(TextSizeProperty);
        set => SetValue(TextSizeProperty, value);
    }

    public bool IsSimple
    {
        get => (bool)GetValue(IsSimpleProperty);
        set => SetValue(IsSimpleProperty, value);
    }

    private void ApplyForm()
    {
        titleLabel.FontAttributes = IsSimple ? FontAttributes.None : FontAttributes.Bold;
        // Thickness(16, 32) gives 16 on the left and right and 32 above and below; the simple form
        // has no margin.
        titleLabel.Margin = IsSimple ? new Thickness(0) : new Thickness(16, 32);
    }
}
