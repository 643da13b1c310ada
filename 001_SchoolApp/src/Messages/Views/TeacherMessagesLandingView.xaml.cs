/*
 * Binds the messages landing page to a new view model that holds this page's navigation, before
 * the XAML is built.
 */
using Microsoft.Maui.Controls;
using SchoolApp.Messages.ViewModel;

namespace SchoolApp.Messages.Views;

public partial class TeacherMessagesLandingView : ContentPage
{
    public TeacherMessagesLandingView()
    {


        MessagesVM = new TeacherMessagesLandingViewModel(Navigation);
        BindingContext = MessagesVM;

        InitializeComponent();
    }
}
