/*
 * Gives a new absences landing view model this page's navigation, and binds it before the XAML
 * components are created.
 */
using Microsoft.Maui.Controls;
using SchoolApp.Absences.InfraStructure.FacadeServices;
using SchoolApp.Absences.ViewModel;

namespace SchoolApp.Absences.Views;

public partial class TeacherAbsencesLandingView : ContentPage
{
	public TeacherAbsencesLandingView()
	{
        AbsencesVM = new TeacherAbsencesLandingViewModel(Navigation);
        BindingContext = AbsencesVM;
        InitializeComponent();
    }
}
