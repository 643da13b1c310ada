/*
 * Builds the page from its XAML and binds it to the injected view model.
 */
using SchoolApp.ViewModels.Token;
namespace SchoolApp.Views.Token;

public partial class TokenPage : ContentPage
{
    public TokenPage(TokenViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
