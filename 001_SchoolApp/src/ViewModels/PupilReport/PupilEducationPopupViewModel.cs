/*
 * Wraps a pupil educational report for a popup and exposes its general groups and disciplines as
 * lists that start out non-null. On completion it runs the apply callback and then awaits the
 * close callback.
 */
using System.Windows.Input;
using SchoolApp.Base.ViewModels;
using SchoolApp.Shared.Models;

namespace SchoolApp.ViewModels.PupilReport;

public class PupilEducationPopupViewModel: PropertyChangedBase
{
    public Func<Task> CloseAction { get; set; }
    public Action ApplyAction { get; private set; }
    public PupilEducationalReportModel Model { get; set; }


    public PupilEducationPopupViewModel(Action applyAction, PupilEducationalReportModel model) 
    {
        ApplyAction= applyAction;
        Model = model;
        // model must not be null; a missing GeneralData or DisciplineData gives an empty list.
        GeneralGroups = model.GeneralData?.CharacteristicGroups ?? new List<PupilEducationalCharacteristicGeneralGroupModel> { };
        Disciplines = model.DisciplineData?.CharacteristicDisciplines ?? new List<PupilEducationalCharacteristicDisciplineModel> { };
    }

    public List<PupilEducationalCharacteristicGeneralGroupModel> GeneralGroups { get; set; }
    public List<PupilEducationalCharacteristicDisciplineModel> Disciplines { get; set; }
    public ICommand CompleteCommand => new Command(OnComplete);

    /// <summary>
    /// Apply runs before close, and either callback may be unset.
    /// </summary>
    private async void OnComplete()
    {
        ApplyAction?.Invoke();
        if (CloseAction != null) await CloseAction.Invoke();
    }
}
