namespace SchoolApp.Base.Popups;

/// <summary>
/// Popup for booking a meeting: the person and configuration, a free time on one of the listed
/// days and a note; Save hands the booking to the calendar.
/// </summary>
public partial class CreateMeetingPopupPage : BasePopupPage
{
    public CreateMeetingPopupPage(CreateMeetingViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }
}
