/*
 * Login page that checks the phone and password entries and network access, then posts the
 * credentials with the device identifier, device name and push token to "EBB01R3". On success it
 * replaces App._APPUser, saves phone and password to the file at ASApp.GetPath(), and sends a
 * MessagingCenter event whose choice depends on whether the user has children. The busy flag and
 * the button's enabled state cover the whole request.
 */
using System;

using SchoolApp.includes;
using SchoolApp.models;
using SchoolApp.controls;

namespace SchoolApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AS0205 : AsContentPage
    {
        BaseViewModel BVM { get; set; }
        public AS0205()
        {
            InitializeComponent();
            this.Title = "校務資訊系統";
            // The phone entry is prefilled only when the current user's user_type equals this
            // value; otherwise it starts empty.
            if(App._APPUser.user_type=="舊戶")
            {
                this.et_phone.Text = App._APPUser.phone;
            }

            // BVM is the binding context, so IsBusy changes reach the page's bindings.
            this.BVM = new BaseViewModel();
            this.BindingContext = BVM;
        }

        async void BTN_Sand(object sender, EventArgs e)
        {
            // Disabling the sender stops repeat taps from starting a second request while this one
            // awaits.
            this.BVM.IsBusy = true;
            (sender as Button).IsEnabled = false;

            if (!ASApp.CheckEntry(this.et_phone))
            {
                await this.DisplayAlert("警告", "請輸入手機", "確定");
            }
            else if (!ASApp.CheckEntry(this.et_pswd))
            {
                await this.DisplayAlert("警告", "請輸入密碼", "確定");
            }
            else if (!NetworkCheck.IsInternet())
            {
                await this.DisplayAlert("警告", "目前網路連線中斷", "確定");
            }
            else
            {
                pDataSet ds = new pDataSet();
                ds.ParamAdd("手機", this.et_phone.Text);
                ds.ParamAdd("密碼", this.et_pswd.Text);
                ds.ParamAdd("裝置碼", DependencyService.Get<IDeviceID>().GetIdentifier());
                ds.ParamAdd("裝置名稱", models.IDeviceInfo.device());
                ds.ParamAdd("FToken", ASApp.GetFireBaseToken());


                var jResult = LanriBex.APIJson.getAPIReuslt(ds.DsParam);

                var web_result = await ASApp.GetPostDataSet(jResult, "EBB01R3");

                // Success needs both the check on the named tables and a non-empty identifier in
                // the first row of the account table.
                if (ASApp.IsPostSucess(web_result, "帳號;裝置", true) && (web_result.Tables["帳號"].Rows[0]["識別序"].ToString().Length > 0))
                {

                    App._APPUser = APPUser.GetAPPUserFromDataSet(web_result);

                    string path = ASApp.GetPath();
                    if(System.IO.File.Exists(path))
                    {
                        System.IO.File.Delete(path);
                    }
                    // The file holds the phone on its first line and the password on its second.
                    System.IO.File.WriteAllText(path, this.et_phone.Text + Environment.NewLine + this.et_pswd.Text);
                    

                    // With at least one child the index page event is sent; with none, the AS0101
                    // event.
                    if(App._APPUser.APPUser_Children.Count>0)
                    {
                        MessagingCenter.Send<System.Object>(this, App.EVENT_IndexPage);   
                    }
                    else 
                    {
                        MessagingCenter.Send<System.Object>(this, App.EVENT_PageAS0101);                          
                    }

                    
                }
                else
                {
                    await this.DisplayAlert("警告", "手機或密碼錯誤", "確定");
                }

            }

            // Every branch that does not throw reaches this point, so the busy state and button
            // are restored after an alert or a success alike.
            this.BVM.IsBusy = false;
            (sender as Button).IsEnabled = true;
        }
        

    }
}
