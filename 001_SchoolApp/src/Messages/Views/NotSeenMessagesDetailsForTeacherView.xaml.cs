/*
 * Binds the unseen-messages detail page to a new view model that receives this page's navigation;
 * the XAML is built only after the binding context is set.
 */
using Microsoft.Maui.Controls;
using SchoolApp.Absences.InfraStructure.FacadeServices;
using SchoolApp.Messages.ViewModel;

namespace SchoolApp.Messages.Views;

public partial class NotSeenMessagesDetailsForTeacherView : ContentPage
{
	public NotSeenMessagesDetailsForTeacherView()
	{
        MessagesVM = new NotSeenMessagesDetailsForTeacherViewModel(Navigation);
        BindingContext = MessagesVM;


        InitializeComponent();
    }
}
