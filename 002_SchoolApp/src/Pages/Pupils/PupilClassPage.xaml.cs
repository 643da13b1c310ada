/*
 * Code-behind for a pupil class list page that, when a frame or label's measure is invalidated,
 * sets its margin uniformly from the app's screen width.
 */
using SchoolApp.Base.Page;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SchoolApp.Pages.Pupils
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PupilClassPage : BaseListPage
    {
        public PupilClassPage()
        {
            InitializeComponent();
        }

        void Frame_MeasureInvalidated(object sender, EventArgs e)
        {
            // With a screen width of 300, width is 20, so every frame side gets 10 and every label
            // side gets 5.
            var width = App.ScreenWidth / 15;
            (sender as Frame).Margin = new Thickness(width / 2, width / 2, width / 2, width / 2);
        }

        void Label_MeasureInvalidated(object sender, EventArgs e)
        {
            var width = App.ScreenWidth / 15;
            (sender as Base.Controls.CustomLabel).Margin = new Thickness(width / 4, width / 4, width / 4, width / 4);
        }
    }
}
