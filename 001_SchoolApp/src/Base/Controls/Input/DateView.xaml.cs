/*
 * Provides a date input control where a button opens a Syncfusion date picker popup. OK commits
 * the picker's selection to the bindable Date, falling back to today when nothing is selected,
 * while Cancel only closes the popup. Setting Date from code or a binding pushes the value back
 * into the picker through the property-changed callback, so the two stay in sync both ways.
 */
using Syncfusion.Maui.Inputs;
using Syncfusion.Maui.NavigationDrawer;
using SchoolApp.Resx;

namespace SchoolApp.Base.Controls.Input;

public partial class DateView : ContentView
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("CodeQuality", "IDE0079:Remove unnecessary suppression", Justification = "Ignore parsing error")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("CodeQuality", "IDE1006:Naming Styles", Justification = "Maui Normal. Call from XAML")]
    public static BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(DateView));

    [System.Diagnostics.CodeAnalysis.SuppressMessage("CodeQuality", "IDE0079:Remove unnecessary suppression", Justification = "Ignore parsing error")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("CodeQuality", "IDE1006:Naming Styles", Justification = "Maui Normal. Call from XAML")]
    public static BindableProperty HeaderTextProperty = BindableProperty.Create(nameof(HeaderText), typeof(string), typeof(DateView), defaultValue: ResourceStrings.PleaseSelect);

    [System.Diagnostics.CodeAnalysis.SuppressMessage("CodeQuality", "IDE0079:Remove unnecessary suppression", Justification = "Ignore parsing error")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("CodeQuality", "IDE1006:Naming Styles", Justification = "Maui Normal. Call from XAML")]
    public static BindableProperty DateProperty = BindableProperty.Create(nameof(Date),
        typeof(DateTime),
        typeof(DateView),
        propertyChanged: (bindable, oldValue, newValue) => ((DateView)bindable).DatePicker.SelectedDate = (DateTime)newValue);

    public DateView()
    {
        InitializeComponent();

        // Only the inner stack binds to this control, so its children resolve Title, HeaderText
        // and Date here, while the view's own BindingContext stays inherited for outside bindings.
        StackContent.BindingContext = this;
    }

    public string Title
    {
        get => (string)GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    public string HeaderText
    {
        get => (string)GetValue(HeaderTextProperty);
        set => SetValue(HeaderTextProperty, value);
    }

    public DateTime Date
    {
        get => (DateTime)GetValue(DateProperty);
        set => SetValue(DateProperty, value);
    }

    private void SfButton_Clicked(object sender, EventArgs e)
    {
        // Opening the popup changes nothing yet; Date is written only by the OK handler.
        DatePicker.IsOpen = true;
    }

    private void DatePicker_OkButtonClicked(object sender, EventArgs e)
    {
        DatePicker.IsOpen = false;
        // Assigning Date fires the callback above, which writes the same value back to
        // SelectedDate.
        Date = DatePicker?.SelectedDate == null ? DateTime.Today : DatePicker.SelectedDate.Value;
    }

    private void DatePicker_CancelButtonClicked(object sender, EventArgs e)
    {
        DatePicker.IsOpen = false;
    }
}
