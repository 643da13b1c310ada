/*
 * A popup page that takes its view model through the constructor, binds to it, and passes each
 * appearing event on to that view model.
 */
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using SchoolApp.Base.Controls;
using SchoolApp.Resx;
using System.Diagnostics.CodeAnalysis;

namespace SchoolApp.Base.Popups;

public partial class TeacherRatingPopupPage : BasePopupPage
{
	private readonly TeacherRatingViewModel _ViewModel;
	public TeacherRatingPopupPage(TeacherRatingViewModel viewModel)
	{
		InitializeComponent();

		BindingContext = viewModel;
		_ViewModel = viewModel;
	}

	protected override void OnAppearing()
	{
		base.OnAppearing();
        // This runs after the base popup's own appearing logic.
        _ViewModel.OnAppearing();
    }
}
