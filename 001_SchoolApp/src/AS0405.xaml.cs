/*
 * Shows the current app user's children in a popup list. Tapping a child makes it the selected
 * child on the page that opened the popup, updates that page's list and title, and closes the
 * popup. Tapping the background only closes it.
 */
using Mopups.Pages;
using Mopups.Services;
using SchoolApp.models;
using System;

namespace SchoolApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AS0405 : PopupPage
    {
        AS0404 _lastPage;
        public AS0405(AS0404 lastPage)
        {
            InitializeComponent();
            _lastPage = lastPage;
            lstView1.ItemsSource = App._APPUser.APPUser_Children;
        }

        private void LstView1_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var aa = (APPUser_Child)e.Item;
            // The choice is stored both on the calling page and on the app user's record.
            _lastPage.sChild = aa;
            App._APPUser.MainChildukey = aa.ukey;

            ((ListView)this._lastPage.FindByName("lstView1")).RefreshCommand.Execute(null);
            ((Label)this._lastPage.FindByName("LB_Title")).Text = aa.name + "  " + aa.show_title;
            this._lastPage.BVM.IsBusy = true;
            // Not awaited, so the handler returns before the popup finishes closing.
            MopupService.Instance.PopAsync(true);

        }

        private void PopupPage_BackgroundClicked(object sender, EventArgs e)
        {
            MopupService.Instance.PopAsync(true);
        }
    }
}
