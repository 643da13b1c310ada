/*
 * Gives the user profile page a parameterless constructor that loads its layout from XAML.
 */
using SchoolApp.Base.Page;
using SchoolApp.Data.Models.StateConfiguration.Settings;
using SchoolApp.Repositories;
using SchoolApp.Repositories.Interfaces;
using SchoolApp.Services.Interfaces;
using SchoolApp.ViewModels.Users;
using Syncfusion.Maui.Popup;

namespace SchoolApp.Pages.Users;

[XamlFilePath("Pages\\Users\\UserProfilePage.xaml")]
public partial class UserProfilePage : BasePage
{
	public UserProfilePage()
	{
		// Builds the controls declared in the linked XAML file; named elements stay unset until
		// this call runs.
		InitializeComponent();
	}
}
