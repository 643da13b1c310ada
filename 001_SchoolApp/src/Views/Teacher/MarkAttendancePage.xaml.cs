/*
 * MAUI page code-behind whose constructor only builds the XAML-declared layout.
 */
using Microsoft.Maui.Controls;

namespace SchoolApp.Views.Teacher;

public partial class MarkAttendancePage : ContentPage
{
	public MarkAttendancePage()
	{
		// Must run before any named XAML element is accessed.
		InitializeComponent();
	}
}
