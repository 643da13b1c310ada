using System.Windows.Input;
using Mopups.Services;
using SchoolApp.Base.ViewModels;

namespace SchoolApp.Base.Popups;

/// <summary>
/// View model of the text editor popup: edits one text and hands it to the apply action on Save.
/// </summary>
public class TextEditorViewModel : PropertyChangedBase
{
    private Action<string> _ApplyAction { get; set; }
    private string _HeaderText;
    private string _EditorHint;
    private string _EditorPlaceholder;
    private string _EditorText;

    public TextEditorViewModel(Action<string> applyAction, string headerText, string editorHint, string editorPlaceholder, string editorText, bool limitHeight = false)
    {
        _ApplyAction = applyAction;
        HeaderText = headerText;
        EditorHint = editorHint;
        EditorPlaceholder = editorPlaceholder;
        EditorText = editorText;
        LimitHeight = limitHeight;
    }

    public ICommand CancelCommand => new Command(OnCancel);
    public ICommand SelectCommand => new Command(OnSelect);

    /// <summary>
    /// Gives the editor a fixed height (a third of the screen) instead of growing with the text.
    /// </summary>
    public bool LimitHeight { get; }

    public int MaxLength => int.MaxValue;

    public string HeaderText
    {
        get => _HeaderText;
        set => SetField(ref _HeaderText, value);
    }

    public string EditorHint
    {
        get => _EditorHint;
        set => SetField(ref _EditorHint, value);
    }

    public string EditorPlaceholder
    {
        get => _EditorPlaceholder;
        set => SetField(ref _EditorPlaceholder, value);
    }

    public string EditorText
    {
        get => _EditorText;
        set => SetField(ref _EditorText, value);
    }

    private async void OnCancel()
    {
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

        _ApplyAction?.Invoke(EditorText);
    }
}
