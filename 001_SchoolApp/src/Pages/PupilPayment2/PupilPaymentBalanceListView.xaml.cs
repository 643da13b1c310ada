/*
 * Shows a pupil payment balance list page that creates its own view model, initializes it with
 * null, binds both the list and the page to that same instance, and passes appearing and
 * disappearing events to it before the base page handling.
 */
using System;
using System.Threading.Tasks;
using SchoolApp.Base.Controls.ListView;
using SchoolApp.Base.Page;
using SchoolApp.Base.Services;
using SchoolApp.Resx;
using SchoolApp.ViewModels.PupilPayment2;
using Syncfusion.Maui.ListView;

namespace SchoolApp.Pages.PupilPayment2;

public partial class PupilPaymentBalanceListView : BaseHeaderView
{
	private PupilPaymentBalanceListViewModel _ViewModel;

	public PupilPaymentBalanceListView()
	{
		InitializeComponent();

		_ViewModel = new PupilPaymentBalanceListViewModel();
		_ViewModel.Init(null);

		listView.BindingContext = _ViewModel;
		BindingContext = _ViewModel;

		// Replaces the list's default selection handling with an animated one.
		listView.SelectionController = new AnimationSelectionController(listView);
	}

	public override Task OnAppearing()
	{
		// The view model is notified before the base appearing logic runs.
		_ViewModel.ViewIsAppearing(this, new EventArgs());
		return base.OnAppearing();
	}

	public override Task OnDisappearing()
	{
		_ViewModel.ViewIsDisappearing(this, new EventArgs());
		return base.OnDisappearing();
	}
}
