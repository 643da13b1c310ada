/*
 * Shows an image viewer popup bound to the given view model, sizes its back-image margins and menu
 * from the screen width, and turns horizontal swipes into the view model's previous or next image
 * commands.
 */
using SchoolApp.Base.ViewModels;
using SchoolApp.Resx;
using Syncfusion.Maui.ImageEditor;
using Microsoft.Maui.Layouts;

namespace SchoolApp.Base.Popups;

public partial class ImageViewerPopupPage : BasePopupPage
{
	public ImageViewerPopupPage(ImageViewerViewModel viewModel)
	{
		InitializeComponent();
		BindingContext = viewModel;
		// One unit is a fortieth of the screen width: a 400-wide screen gives 10, so margins of 15
		// and a menu width of 80.
		var width = App.ScreenWidth / 40;
		// iOS gets a taller top margin of 2.5 units instead of 1.5.
		if (DeviceInfo.Platform == DevicePlatform.iOS)
		{
            MenuBackImage.Margin = new Thickness(width * 1.5, width * 2.5, width * 1.5, width * 1.5);
        }else
		{
            MenuBackImage.Margin = new Thickness(width * 1.5, width * 1.5, width * 1.5, width * 1.5);
        }
		StackMenu.WidthRequest = width * 8;
    }

    private void SwipeGestureRecognizer_Swiped(object sender, SwipedEventArgs e)
    {
        // Swipes do nothing unless the binding context is still an ImageViewerViewModel.
        if(BindingContext is ImageViewerViewModel viewmodel)
        {
			// A left swipe shows the previous image and a right swipe the next one.
			if(e.Direction == SwipeDirection.Left)
			{
				viewmodel.PreviousImageCommand.Execute(null);
			}
			if(e.Direction == SwipeDirection.Right)
			{
				viewmodel.NextImageCommand.Execute(null);
			}
        }
    }
}
