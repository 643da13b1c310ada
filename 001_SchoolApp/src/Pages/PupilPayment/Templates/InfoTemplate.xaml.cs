/*
 * A list cell that sizes its comment image from the screen width, using a margin worked out once
 * when the cell is built.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SchoolApp.Pages.PupilPayment.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InfoTemplate : ViewCell
    {
        int margin;

        public InfoTemplate()
        {
            InitializeComponent();

            // For example, a screen width of 360 gives a margin of 24.
            margin = App.ScreenWidth / 15;
        }

        /// <summary>
        /// With a margin of 24, the image becomes 12 by 12, with 12 units of space on the left and
        /// right and 6 above and below.
        /// </summary>
        void ImageComment_SizeChanged(object sender, System.EventArgs e)
        {
            (sender as Base.Controls.CustomImage).WidthRequest = margin / 2;
            (sender as Base.Controls.CustomImage).HeightRequest = margin / 2;
            (sender as Base.Controls.CustomImage).Margin = new Thickness(margin / 2, margin / 4);
        }
    }
}
