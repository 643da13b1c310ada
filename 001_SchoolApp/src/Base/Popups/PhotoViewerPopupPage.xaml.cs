namespace SchoolApp.Base.Popups;
public partial class PhotoViewerPopupPage : BasePopupPage
{
	public PhotoViewerPopupPage(PhotoViewerViewModel viewModel)
	{
		InitializeComponent();

        BindingContext = viewModel;

		// The margin unit is one fortieth of the screen width, so a 400-wide screen gives 10: the
		// back image gets 15 on each side and the menu gets 80 wide.
		var margin = App.ScreenWidth / 40;

        // Only the top margin differs by platform: iOS uses 2.5 units, and other platforms use
        // 1.5.
        if(DeviceInfo.Platform == DevicePlatform.iOS)
        {
			MenuBackImage.Margin = new Thickness(margin * 1.5, margin * 2.5, margin * 1.5, margin * 1.5);
        }
        else
		{
			MenuBackImage.Margin = new Thickness(margin * 1.5, margin * 1.5, margin * 1.5, margin * 1.5);
		}
		StackMenu.WidthRequest = margin * 8;
    }

    private void SwipeGestureRecognizer_Swiped(object sender, SwipedEventArgs e)
    {
        // Swipes are ignored unless the binding context is a PhotoViewerViewModel.
        var viewModel = BindingContext as PhotoViewerViewModel;
		
        if (viewModel != null)
        {
            // A left swipe runs PreviousImageCommand and a right swipe runs NextImageCommand, each
            // with a null parameter; other directions do nothing.
            if(e.Direction == SwipeDirection.Left)
            {
                viewModel.PreviousImageCommand.Execute(null);
            }
            if (e.Direction == SwipeDirection.Right)
            {
                viewModel.NextImageCommand.Execute(null);
            }
        }
    }
}
