/*
 * Popup page whose constructors load the compiled XAML layout and can attach a supplied view model
 * as its binding context.
 */
namespace SchoolApp.Pages.Diaries;

using Microsoft.Maui.Graphics;
using SchoolApp.Base.Popups;
using SchoolApp.Resx;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Scheduler;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class MarkSelectionPopupPage : BasePopupPage
{
    public MarkSelectionPopupPage()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Chaining to this() builds the XAML controls first, so bindings resolve against the view
    /// model once it is assigned.
    /// </summary>
    public MarkSelectionPopupPage(MarkSelectionViewModel vm) : this()
    {
        BindingContext = vm;
    }
}
