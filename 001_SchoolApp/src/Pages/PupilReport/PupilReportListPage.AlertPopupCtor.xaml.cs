/*
 * Builds the pupil report list page from an injected popup factory and view model, binding the
 * view model and wiring the shared mediator's resume and hide-loader events to it.
 */
using SchoolApp.Infrastructure.Constants;
using SchoolApp.Model.School;
using SchoolApp.Model.Subject;
using SchoolApp.ViewModel.AlertPopup;
using SchoolApp.ViewModel.PupilReport;
using SchoolApp.ViewModel.Subject;
using Syncfusion.Maui.ListView;
using Syncfusion.Maui.ListView.Helpers;

namespace SchoolApp.Pages.PupilReport;

public partial class PupilReportListPage
{
	public PupilReportListPage(AlertPopupFactory popup, PupilReportViewModel pupilReportViewModel) : base(pupilReportViewModel)
	{
		Popup = popup;
		Mediator = pupilReportViewModel.Mediator;
		Loader = Popup.CreateInstance(Enums.PopupType.Loader);
		InitializeComponent();
		BindingContext = pupilReportViewModel;
		// Must follow InitializeComponent, which creates the ResultView control the view model
		// receives.
		pupilReportViewModel.ResultView = ResultView;
		Mediator.AppOnResume += (_, _) => pupilReportViewModel.Reload();
		// Hides the view model's own loader, not the page Loader created above.
		Mediator.AppHideLoader += (_, _) => pupilReportViewModel.Loader.ShowHide(false);
	}
}
