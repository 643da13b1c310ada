/*
 * Shows the anonymous-message popup, building its XAML layout and binding it to a view model the
 * caller supplies.
 */
using SchoolApp.Base;
using SchoolApp.Resx;
using Mopups.Pages;
using Mopups.Services;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace SchoolApp.Base.Popups;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SendAnonymousMessagePopupPage : BasePopupPage
{
    public SendAnonymousMessagePopupPage(SendAnonymousMessageViewModel viewModel)
    {
        InitializeComponent();

        // Bindings declared in the XAML read their values from this view model.
        this.BindingContext = viewModel;
    }
}
