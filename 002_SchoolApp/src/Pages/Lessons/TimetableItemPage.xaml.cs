using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SchoolApp.Base.Page;

namespace SchoolApp.Pages.Lessons
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TimetableItemPage : BasePage
    {
        public TimetableItemPage()
        {
			InitializeComponent();

            // Both units are integer fractions of the screen width, so remainders are dropped; a
            // 1080-wide screen gives 72 and 27.
            int pageWidth = App.ScreenWidth / 15;
            int pageHeight = App.ScreenWidth / 40;

			// setting sizes to tab control buttons
			foreach (var tcb in TabControlButtons.Children)
			{
				// Buttons are 4 units tall, 108 at 1080 wide.
				tcb.HeightRequest = pageHeight * 4;
				tcb.Margin = new Thickness(pageHeight, pageHeight, 0, pageHeight);
				(tcb as Base.Controls.TabControl.TabControlButton).Padding = new Thickness(pageHeight, 0);
			}

			// Carousel height is 8 width units, 576 at 1080 wide.
			CorouselImage.HeightRequest = pageWidth * 8;
			CorouselFrame.Margin = new Thickness(pageWidth / 4, 0, pageWidth / 4, 0);
		}
	}
}
