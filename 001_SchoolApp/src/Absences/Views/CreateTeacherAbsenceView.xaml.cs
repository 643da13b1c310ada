/*
 * Builds the page from its XAML, then binds it to a new view model for creating a teacher absence,
 * handing it this page's navigation.
 */
using SchoolApp.Absences.ViewModel;
using Microsoft.Maui.Controls;
using SchoolApp.Absences.InfraStructure.FacadeServices;

namespace SchoolApp.Absences.Views;

public partial class CreateTeacherAbsenceView : ContentPage
{
	public CreateTeacherAbsenceView()
	{
		InitializeComponent();
		BindingContext = new CreateTeacherAbsenceViewModel(Navigation);
	}
}
