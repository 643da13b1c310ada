/*
 * View model for a yes/no popup shown through Mopups. It holds the question, note and button
 * texts, and runs the caller's action only from the select command, after closing the top popup.
 */
using System.Windows.Input;
using Mopups.Services;
using SchoolApp.Base.ViewModels;
using SchoolApp.Resx;

namespace SchoolApp.Base.Popups;

public class QuestionViewModel : PropertyChangedBase
{
    private Action _ApplyAction { get; set; }
    private string _QuestionText;
    private string _NoteText;
    private string _SelectText;
    
    public QuestionViewModel(Action applyAction, string questionText, string selectText = null, string noteText = null)
    {
        _ApplyAction = applyAction;
        QuestionText = questionText;
        // A null selectText falls back to the localized Save string.
        SelectText = selectText ?? ResourceStrings.Save;
        NoteText = noteText;
    }
    
    public ICommand CancelCommand => new Command(OnCancel);
    public ICommand SelectCommand => new Command(OnSelect);
    
    public string QuestionText
    {
        get => _QuestionText;
        set => SetField(ref _QuestionText, value);
    }
    
    public string NoteText
    {
        get => _NoteText;
        set => SetField(ref _NoteText, value);
    }
    
    public string SelectText
    {
        get => _SelectText;
        set => SetField(ref _SelectText, value);
    }

    private async void OnCancel()
    {
        // PopAsync is only called when a popup is on the stack.
        if (MopupService.Instance.PopupStack.Any())
        {
            await MopupService.Instance.PopAsync();
        }
    }

    private async void OnSelect()
    {
        if (MopupService.Instance.PopupStack.Any())
        {
            await MopupService.Instance.PopAsync();
        }

        // Runs after the awaited pop, and also when no popup was open; cancelling never invokes
        // it.
        _ApplyAction.Invoke();
    }
}
