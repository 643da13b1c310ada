/*
 * Registers the current app user: the constructor binds a fresh BaseViewModel to the page, and the
 * button handler validates the form, posts the phone, identifier, password and name, then signals
 * the start page through MessagingCenter. The busy flag and the button's enabled state wrap the
 * whole exchange.
 */
using System;
using SchoolApp.includes;
using SchoolApp.models;
using System.Net.Http;
using Newtonsoft.Json;

namespace SchoolApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AS0204 : controls.AsContentPage
    {
        BaseViewModel BVM { get; set; }
        public AS0204()
        {
            InitializeComponent();
            this.Title = "使用者註冊";
            BVM = new BaseViewModel();
            this.BindingContext = BVM;
        }

        async void BTN_Sand(object sender, EventArgs e)
        {
            BVM.IsBusy = true;
            ((Button)sender).IsEnabled = false;
            // Only a user whose type is still "待設定" may register; an "舊戶" user is sent straight to
            // the start page.
            if (App._APPUser.user_type != "待設定")
            {
                if (App._APPUser.user_type == "舊戶") MessagingCenter.Send<object>(this, App.EVENT_StartPage);
                else await DisplayAlert("警告", "執行錯誤", "確定");
                return;
            }
            // The checks run in order and stop at the first failure, so each press shows at most
            // one warning.
            if (!ASApp.CheckEntry(et_iden_name))
            {
                await DisplayAlert("警告", "使用者名稱不可空白", "確定");
            }
            else if (!ASApp.CheckEntry(et_pswd))
            {
                await DisplayAlert("警告", "密碼不可空白", "確定");
            }
            else if (et_pswd.Text != et_chkpswd.Text)
            {
                await DisplayAlert("警告", "密碼錯誤", "確定");
            }
            else if (!NetworkCheck.IsInternet())
            {
                await DisplayAlert("警告", "目前網路連線中斷", "確定");
            }
            else
            {
                pDataSet _pds = new pDataSet();
                _pds.ParamAdd("手機", App._APPUser.phone);
                _pds.ParamAdd("識別序", App._APPUser.iden_no);
                _pds.ParamAdd("密碼", et_pswd.Text);
                _pds.ParamAdd("識別名", et_iden_name.Text);
                // The parameter set is serialized to JSON and posted under the "EBB01U3" key.
                if (ASApp.IsPostSucess(await ASApp.GetPostDataSet(LanriBex.APIJson.getAPIReuslt(_pds.DsParam), "EBB01U3"), "", false))
                {
                    // The type is set before the message is sent, so any later press takes the
                    // early branch above.
                    App._APPUser.user_type = "舊戶";
                    MessagingCenter.Send<object>(this, App.EVENT_StartPage);
                }
                else await DisplayAlert("警告", "執行錯誤", "確定");
            }
            BVM.IsBusy = false;
            ((Button)sender).IsEnabled = true;
        }
    }
}
