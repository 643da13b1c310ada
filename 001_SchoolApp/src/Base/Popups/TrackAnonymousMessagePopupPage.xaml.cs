namespace SchoolApp.Base.Popups;

/// <summary>
/// Popup where the sender of an anonymous message enters its code and reads the message with the
/// school's answer.
/// </summary>
public partial class TrackAnonymousMessagePopupPage : BasePopupPage
{
    public TrackAnonymousMessagePopupPage(TrackAnonymousMessageViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }
}
