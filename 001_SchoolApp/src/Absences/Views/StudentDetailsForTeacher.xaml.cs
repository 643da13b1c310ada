/*
 * Creates a view model that holds this page's navigation, keeps it in a field, and binds it before
 * the XAML components are built.
 */
using Microsoft.Maui.Controls;
using SchoolApp.Absences.ViewModel;

namespace SchoolApp.Absences.Views;

public partial class StudentDetailsForTeacher : ContentPage
{
    StudentAbsencesFromTeacherViewModel AssignStudentsVM;
    public StudentDetailsForTeacher()
    {
        AssignStudentsVM = new StudentAbsencesFromTeacherViewModel(Navigation);
        BindingContext = AssignStudentsVM;
        InitializeComponent();
    }
}
