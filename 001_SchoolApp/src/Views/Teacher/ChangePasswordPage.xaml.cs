/*
 * Builds the page's XAML layout, then binds it to the supplied view model.
 */
using Microsoft.Maui.Controls;
using SchoolApp.ViewModels.Teacher;

namespace SchoolApp.Views.Teacher;

public partial class ChangePasswordPage : ContentPage
{
    public ChangePasswordPage(ChangePasswordViewModel vm)
    {
        InitializeComponent();
        // Set after InitializeComponent so the XAML bindings resolve against this view model.
        BindingContext = vm;
    }
}
