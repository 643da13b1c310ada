/*
 * Binds a ConnectUsersViewModel to the popup and sizes the list row from a measured text height,
 * showing at most three rows, while the scroll view gets half the screen height less 40.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SchoolApp.Pages.AppProfile.Models;
using SchoolApp.Base.Services;
using Syncfusion.ListView.XForms;

namespace SchoolApp.Pages.AppProfile.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConnectUsersPopupPage : Base.Popups.DrawerPopupPage
    {
        public ConnectUsersPopupPage(ConnectUsersViewModel model)
            : base()
        {
            InitializeComponent(); 
            BindingContext = model;

            var _textMeterService = DependencyService.Get<ITextMeterService>();

            // With no users, ListRow keeps the height set in XAML.
            if (model.ConnectUsers.Count > 0)
            {
                var fontFamily = (OnPlatform<string>)Application.Current.Resources["RegularFontFamily"];

                // The height of a sample string at size 16 in the regular font estimates one row;
                // 32 of padding is added below.
                var measureModel = _textMeterService.MeasureTextSize("Name", App.ScreenWidth, 16, fontFamily);

                var itemHeight = measureModel.Height + 32;

                // For example, with rows of 50, two users give 100, and five users give 150
                // because the list is capped at three rows.
                if(model.ConnectUsers.Count <= 2)
                {
                    ListRow.Height = model.ConnectUsers.Count * itemHeight;
                }
                else
                {
                    ListRow.Height = itemHeight * 3;
                }
            }
            ScrollViewControl.HeightRequest = (App.ScreenHeight / 2) - 40;
        }
    }
}
