namespace SchoolApp.Base.Popups;

/// <summary>
/// Popup shown before day presence is saved when the school writes day presence into lessons:
/// one button per rewrite option, and the hidden-rooms choice.
/// </summary>
public partial class PresenceRewritePopupPage : BasePopupPage
{
    public PresenceRewritePopupPage(PresenceRewriteViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }
}
