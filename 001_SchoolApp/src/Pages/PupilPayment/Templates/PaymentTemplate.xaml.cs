/*
 * Builds a list-row cell from its XAML and sizes its comment image from the screen width each time
 * that image resizes.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SchoolApp.Pages.PupilPayment.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentTemplate : ViewCell
    {
        /// <summary>
        /// One fifteenth of App.ScreenWidth in whole units, so a width of 375 gives 25.
        /// </summary>
        private int margin;
        public PaymentTemplate()
        {
            InitializeComponent();
            margin = App.ScreenWidth / 15;
        }

        /// <summary>
        /// With margin 25, the image becomes 12 by 12, spaced 12 horizontally and 6 vertically.
        /// </summary>
        void ImageComment_SizeChanged(object sender, System.EventArgs e)
        {
            (sender as Base.Controls.CustomImage).WidthRequest = margin/2;
            (sender as Base.Controls.CustomImage).HeightRequest = margin/2;
            (sender as Base.Controls.CustomImage).Margin = new Thickness(margin / 2, margin / 4);
        }
    }
}
