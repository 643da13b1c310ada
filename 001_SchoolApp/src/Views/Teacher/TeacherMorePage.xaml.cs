/*
 * Displays a teacher page bound to the supplied dashboard view model and opens the password-change
 * route on request.
 */
using SchoolApp.ViewModels.Teacher;

namespace SchoolApp.Views.Teacher;

public partial class TeacherMorePage : ContentPage
{
    private readonly TeacherDashboardViewModel _vm;

    public TeacherMorePage(TeacherDashboardViewModel vm)
    {
        InitializeComponent();

        _vm = vm;
        BindingContext = vm;
    }

    private async void OnChangePasswordClicked(object sender, EventArgs e)
    {
        // The leading double slash makes this an absolute Shell route rather than a relative push.
        await Shell.Current.GoToAsync("//account/password");
    }
}
