/*
 * Builds the XAML, binds a new message-details view model that holds this page's navigation, then
 * seeds the view model's current chat message.
 */
using Microsoft.Maui.Controls;
using SchoolApp.Absences.InfraStructure.Entities;
using SchoolApp.Absences.InfraStructure.FacadeServices;
using SchoolApp.Messages.ViewModel;

namespace SchoolApp.Messages.Views;

public partial class TeacherMessageDetailsView : ContentPage
{
    public TeacherMessageDetailsView()
    {
        InitializeComponent();

        TeacherMessageDetailsVM = new TeacherMessageDetailsViewModel(Navigation);

        BindingContext = TeacherMessageDetailsVM;
        // CurrentChatMessage takes whatever Message the view model's constructor produced.
        TeacherMessageDetailsVM.CurrentChatMessage = TeacherMessageDetailsVM.Message;
    }


}
