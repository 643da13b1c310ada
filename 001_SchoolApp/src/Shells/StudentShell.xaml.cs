/*
 * Shell page whose content is defined in its paired XAML markup.
 */
using SchoolApp.Views.Student;
using Microsoft.Extensions.DependencyInjection;

namespace SchoolApp.Shells;

public partial class StudentShell : Shell
{
    public StudentShell()
    {
        // Builds the XAML-declared content before the shell is shown.
        InitializeComponent();
    }
}
