/*
 * Shows a popup bound to the given view model, focuses its editor on appearing, and caps the
 * editor's height when the model sets LimitHeight.
 */
using SchoolApp.Base.Popups;

namespace SchoolApp.Base.Popups;

public partial class TextEditorPopupPage : BasePopupPage
{
    readonly TextEditorViewModel _Model;

    public TextEditorPopupPage(TextEditorViewModel model)
    {
        InitializeComponent();
        BindingContext = _Model = model;
    }

    #region OVERRIDE
    protected override void OnAppearing()
    {
        base.OnAppearing();

        editor.Focus();

        if (_Model.LimitHeight)
        {
            // For example, a screen height of 900 gives an editor height of 300.
            editor.HeightRequest = App.ScreenHeight / 3;
        }
    }
    #endregion 

}
