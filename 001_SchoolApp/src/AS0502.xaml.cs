/*
 * Lists the signed-in user's children in a popup. Tapping one points the calling AS0501 page's web
 * view and title at that child, stores the child's ukey on that page and on the app user, marks
 * the page busy, then closes the popup.
 */
using SchoolApp.models;
using Mopups.Pages;
using Mopups.Services;
using System;

namespace SchoolApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AS0502 : PopupPage
    {
        AS0501 _lastPage;

        /// <summary>
        /// lastPage is the page that a tap updates, with its controls looked up by the names
        /// "webview1" and "LB_Title".
        /// </summary>
        public AS0502(AS0501 lastPage)
        {
            InitializeComponent();

            _lastPage = lastPage;

            lstView1.ItemsSource = App._APPUser.APPUser_Children;
        }

        private void LstView1_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            APPUser_Child model = (APPUser_Child)e.Item;

            ((WebView)_lastPage.FindByName("webview1")).Source = model.GetMainUrl();
            ((Label)_lastPage.FindByName("LB_Title")).Text = model.GetTitleName();

            _lastPage.NowShowingUkey = model.ukey;

            // Kept on the shared app user as the main child, not only on the page.
            App._APPUser.MainChildukey = model.ukey;

            _lastPage.BVM.IsBusy = true;


            MopupService.Instance.PopAsync(true);
        }

        /// <summary>
        /// Tapping outside the list closes the popup and leaves the selection unchanged.
        /// </summary>
        void PopupPage_BackgroundClicked(System.Object sender, System.EventArgs e)
        {
            MopupService.Instance.PopAsync(true);
        }
    }
}
