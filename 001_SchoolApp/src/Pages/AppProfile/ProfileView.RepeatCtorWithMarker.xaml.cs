/*
 * Partial view on BaseHeaderView whose constructor only loads its XAML-declared layout.
 */
using SchoolApp.Base.Page;
using SchoolApp.ViewModel;
using SchoolApp.ViewModel.SpecificUser;

namespace SchoolApp.Pages.AppProfile;

public partial class ProfileView : BaseHeaderView
{
	private sealed class Marker { public Marker(){}
}

public ProfileView()
	{
		// Builds the markup's elements; named controls stay unset until this runs.
		InitializeComponent();
	}
}
