namespace SchoolApp.Pages.AppWidgets;

public partial class ButtonWidgetView : ContentView
{
    /// <summary>
    /// One tile of the buttons widget; its binding context is a ButtonWidgetViewModel set by
    /// ButtonsWidgetView.
    /// </summary>
    public ButtonWidgetView()
    {
        InitializeComponent();
    }
}
