/*
 * Builds the page's XAML-declared controls, then binds them to the book view model passed in.
 */
using SchoolApp.Base.Popups;
using SchoolApp.Resx;
using Microsoft.Maui.Controls.Xaml;
using Syncfusion.Maui.Inputs;

namespace SchoolApp.Pages.ElectronicLibrary;

public partial class BookPopupPage
{
    public BookPopupPage(BookViewModel bookViewModel)
	{
        InitializeComponent();

        // Bindings declared in the page markup read their values from this view model.
        BindingContext = bookViewModel;
    }
}
