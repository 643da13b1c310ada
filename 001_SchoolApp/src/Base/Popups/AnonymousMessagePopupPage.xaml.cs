/*
 * Builds the popup's XAML-defined layout, then binds it to the view model passed in.
 */
using SchoolApp.Base.ViewModels;

namespace SchoolApp.Base.Popups;

public partial class AnonymousMessagePopupPage : BasePopupPage
{
    public AnonymousMessagePopupPage(AnonymousMessageViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }
}
