using SchoolApp.Base.Popups;

namespace SchoolApp.Pages.Diaries;

/// <summary>
/// Popup listing the lessons of one subject the pupil missed, by day with the lesson topic.
/// </summary>
public partial class PupilMissedLessonsPopupPage : BasePopupPage
{
    public PupilMissedLessonsPopupPage(PupilMissedLessonsViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }
}
