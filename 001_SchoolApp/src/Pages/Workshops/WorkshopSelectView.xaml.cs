using SchoolApp.Base.Page;
using SchoolApp.ViewModels.Workshops;

namespace SchoolApp.Pages.Workshops;

/// <summary>
/// Tab and page content for choosing a pupil's workshops: the day and time slots with their
/// workshops, a tap selects one per slot, and Save sends the changed choices.
/// </summary>
public partial class WorkshopSelectView : BaseHeaderView
{
    WorkshopSelectViewModel _ViewModel;

    public WorkshopSelectView()
    {
        InitializeComponent();

        _ViewModel = new WorkshopSelectViewModel();
        // Init runs before any binding is set, so the bindings first read a prepared view model.
        _ViewModel.Init(null);
        InnerLayout.BindingContext = _ViewModel;
        BindingContext = _ViewModel;
    }

    public override Task OnAppearing()
    {
        _ViewModel.ViewIsAppearing(this, new EventArgs());
        return base.OnAppearing();
    }

    public override Task OnDisappearing()
    {
        _ViewModel.ViewIsDisappearing(this, new EventArgs());
        return base.OnDisappearing();
    }
}
