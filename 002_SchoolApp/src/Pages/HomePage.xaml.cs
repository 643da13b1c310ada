/*
 * Code-behind for a list page that loads its compiled XAML and sets a label's margins from a unit
 * that scales with screen width.
 */
namespace SchoolApp.Pages
{
    using SchoolApp.Base;
    using SchoolApp.Base.Controls.CardView;
    using SchoolApp.Base.Extentions;
    using SchoolApp.Base.Page;
    using SchoolApp.ViewModels;
    using SchoolApp.Shared.Enums;
    using SchoolApp.Utils;
    using Plugin.CurrentActivity;
    using System;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using SchoolApp.Shared;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : BaseListPage
    {
        /// <summary>
        /// This uses integer division, so a screen 360 wide gives 12 and any remainder is dropped.
        /// </summary>
        int sizePoint = App.ScreenWidth / 30;

        public HomePage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// With sizePoint 12, the margin is 13.2 left, 9 top (36/4 in integer math), 12 right and 0
        /// bottom.
        /// </summary>
        private void CustomLabel_MeasureInvalidated(object sender, EventArgs e)
        {
            (sender as Base.Controls.CustomLabel).Margin = new Thickness(sizePoint * 1.1, sizePoint * 3 / 4, sizePoint, 0);
        }
    }
}
