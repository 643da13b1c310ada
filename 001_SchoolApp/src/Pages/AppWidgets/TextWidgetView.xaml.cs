/*
 * Shows a text widget. Initialize casts the BaseWidget to TextWidget and binds a new
 * TextWidgetViewModel. RequireLoad has no setter, so it stays false.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using SchoolApp.Pages.AppWidget;
using SchoolApp.Shared.Models.App.Page;

namespace SchoolApp.Pages.AppWidgets;

public partial class TextWidgetView : ContentView, IWidgetView
{
    public TextWidgetView()
    {
        InitializeComponent();
    }

    public bool RequireLoad { get; }
    public Action<bool> OnLoadFinished { get; set; }

    public void Initialize(BaseWidget widget)
    {
        // Throws InvalidCastException when the widget is not a TextWidget.
        var viewModel = new TextWidgetViewModel((TextWidget)widget);
        BindingContext = viewModel;
    }
}
