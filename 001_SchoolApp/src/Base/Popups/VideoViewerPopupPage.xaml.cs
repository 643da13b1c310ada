/*
 * Popup page that loads its XAML layout and binds it to the video viewer view model passed to its
 * constructor.
 */
namespace SchoolApp.Base.Popups;

public partial class VideoViewerPopupPage : BasePopupPage
{
	public VideoViewerPopupPage(VideoViewerViewModel viewModel)
	{
		InitializeComponent();

		BindingContext = viewModel;
	}

    protected override void OnAppearing()
    {
        base.OnAppearing();
    }
}
