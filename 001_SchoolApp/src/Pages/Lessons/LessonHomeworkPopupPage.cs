/*
 * Shows a homework view model in a popup sized to the screen, less 40 on each axis, and scales its
 * close and file-remove images from a margin based on screen width that the constructor stores for
 * the resize handler.
 */
using Rg.Plugins.Popup.Pages;
using SchoolApp.Resx;
using System;
using Xamarin.Forms.Xaml;

namespace SchoolApp.Pages.Lessons
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LessonHomeworkPopupPage : PopupPage
    {
        /// <summary>
        /// One fifteenth of the screen width, truncated by integer division: a width of 600 gives
        /// 40.
        /// </summary>
        int margin;

        public LessonHomeworkPopupPage(LessonHomeworkViewModel model)
        {
            InitializeComponent();
            BindingContext = model;
            this.MainStack.HeightRequest = App.ScreenHeight - 40;
            this.MainStack.WidthRequest = App.ScreenWidth - 40;
            margin = App.ScreenWidth / 15;
            this.CloseImage.WidthRequest = margin;
            this.CloseImage.HeightRequest = margin;
        }
        /// <summary>
        /// Each resize of the image sets it to half the margin, so 20 on a 600-wide screen.
        /// </summary>
        private void ImageFileRemove_SizeChanged(object sender, EventArgs e)
        {
            (sender as Base.Controls.CustomImage).WidthRequest = margin / 2;
            (sender as Base.Controls.CustomImage).HeightRequest = margin / 2;
        }
    }
}
