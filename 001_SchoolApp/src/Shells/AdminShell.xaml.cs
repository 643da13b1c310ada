/*
 * Defines a MAUI Shell whose constructor only loads the content declared in its XAML markup.
 */
using Microsoft.Maui.Controls;

namespace SchoolApp.Shells;

public partial class AdminShell : Shell
{
	public AdminShell()
	{
		InitializeComponent();
	}
}
