/*
 * Carries the report model and signed flag for the timesheet popup. When the complete command
 * runs, it calls the caller's apply callback and then the close delegate that the page assigns.
 */
using SchoolApp.Base.ViewModels;
using SchoolApp.Shared.Models;

namespace SchoolApp.Pages.PupilReport;

public class PupilTimesheetPopupViewModel : PropertyChangedBase
{
    public Func<Task> CloseAction;

    private bool _IsSigned;

    public Action ApplyAction { get; private set; }

    public PupilTimesheetPopupViewModel(Action applyAction, TimesheetReportModel model)
    {
        ApplyAction = applyAction;
        Model = model;
        // Taken once from the model; the two values are not kept in sync afterwards.
        IsSigned = model.IsSigned;
    }

    public bool IsSigned { get => _IsSigned; set => SetField(ref _IsSigned, value); }

    public TimesheetReportModel Model { get; set; }

    public System.Windows.Input.ICommand CompleteCommand
    {
        get { return new Microsoft.Maui.Controls.Command(OnComplete); }
    }

    async void OnComplete()
    {
        ApplyAction?.Invoke();
        await CloseAction?.Invoke();
    }
}
