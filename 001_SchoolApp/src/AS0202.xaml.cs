/*
 * Collects a phone number, validates it locally, checks connectivity, then posts it to the
 * "EBB01R1" endpoint and routes by the returned status. The returned row is copied into the shared
 * App._APPUser before any navigation. The busy flag and disabled button cover the whole handler,
 * so a second tap cannot start another request while one is awaiting.
 */
using System;
using System.Data;
using SchoolApp.controls;
using SchoolApp.includes;
using SchoolApp.models;

namespace SchoolApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AS0202 : AsContentPage
    {
        /// <summary>
        /// Its IsBusy flag is exposed to the XAML through BindingContext.
        /// </summary>
        private BaseViewModel BVM { get; set; }

        public AS0202()
        {
            InitializeComponent();
            BVM = new BaseViewModel();
            BindingContext = BVM;
        }

        async void BTN_Send(object sender, EventArgs e)
        {
            BVM.IsBusy = true;
            ((Button)sender).IsEnabled = false;
            if (!ASApp.CheckEntry(et_phone))
            {
                await DisplayAlert("警告", "請輸入手機號碼", "確定");
            }
            else if (et_phone.Text.Length != 10 || !et_phone.Text.StartsWith("09"))
            {
                // Reached unless the text is exactly 10 characters starting with "09", as in
                // "0912345678".
                await DisplayAlert("警告", "手機號碼錯誤", "確定");
            }
            else if (!NetworkCheck.IsInternet())
            {
                await DisplayAlert("警告", "目前網路連線中斷", "確定");
            }
            else
            {
                pDataSet dt = new pDataSet();
                dt.ParamAdd("手機", et_phone.Text);
                DataSet ds = await ASApp.GetPostDataSet(LanriBex.APIJson.getAPIReuslt(dt.DsParam), "EBB01R1");
                // Only the first row of the "手機" table is read; a missing table or empty result
                // gives the generic error alert.
                if (ds.Tables.Count > 0 && ds.Tables.Contains("手機") && ds.Tables["手機"].Rows.Count > 0)
                {
                    DataRow dr = ds.Tables["手機"].Rows[0];
                    App._APPUser.iden_no = ASApp.GetFldValue(dr, "識別序");
                    App._APPUser.phone = ASApp.GetFldValue(dr, "手機");
                    App._APPUser.user_type = ASApp.GetFldValue(dr, "狀態");
                    // "新戶" and "待設定" push further pages, "舊戶" broadcasts App.EVENT_StartPage
                    // instead of navigating, and any other status shows an error.
                    switch (App._APPUser.user_type)
                    {
                        case "新戶":
                            await Navigation.PushAsync(new AS0203());
                            break;
                        case "待設定":
                            await Navigation.PushAsync(new AS0204());
                            break;
                        case "舊戶":
                            MessagingCenter.Send<object>(this, App.EVENT_StartPage);
                            break;
                        default:
                            await DisplayAlert("警告", "執行錯誤", "確定");
                            break;
                    }
                }
                else await DisplayAlert("警告", "執行錯誤", "確定");
            }
            // Reached after every branch, including the alert-only ones, so the button becomes
            // usable again.
            BVM.IsBusy = false;
            ((Button)sender).IsEnabled = true;
        }
    }
}
