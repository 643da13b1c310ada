/*
 * Drives a registration page where the user enters a six-character verification code sent to their
 * phone and can request that it be resent. A one-second timer counts down `time` and keeps the
 * resend button locked until it reaches zero, showing the time remaining on the button. Both
 * button handlers first check `App._APPUser.user_type`: users who are not "新戶" are sent on without
 * any request. For "新戶" users, `BTN_Sand` posts the phone and code to "EBB01R2" and
 * `BTN_resand_Clicked` posts the phone to "EBB01U2".
 */
using System;
using System.Data;


using LanriBex;
using SchoolApp.includes;
using SchoolApp.controls;
using SchoolApp.models;

namespace SchoolApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AS0203 : AsContentPage
    {
        #region 屬性定義
        BaseViewModel BVM { get; set; }
        /// <summary>
        /// Ticks every second; its callback reads and decrements `time` and stops itself once
        /// `time` reaches zero.
        /// </summary>
        private readonly ASTimer _ASTimer;
        /// <summary>
        /// Seconds left before resend unlocks; setting it to 300 and starting the timer restarts a
        /// five-minute lock.
        /// </summary>
        private int time;
        #endregion
        #region 初始定義
        public AS0203 ()
		{
            InitializeComponent();
            this.Title = "使用者註冊";
            _ASTimer = new ASTimer(new TimeSpan(0, 0, 1), () =>
            {
                // Each tick with time left shows the current value and then decrements, so 300
                // ticks show 300 down to 1 before the unlock branch runs.
                if (time > 0)
                {
                    if (BTN_resand.IsEnabled)
                    {
                        BTN_resand.IsEnabled = false;
                        BTN_resand.BackgroundColor = Color.FromRgb(153, 153, 153);
                    }
                    string time_lock = this.time.ToString();
                    // From 60 up the label reads minutes:seconds. For example, 300 gives 5:00 and
                    // 125 gives 2:05, while 59 shows as plain 59.
                    if (this.time >= 60)
                    {
                        time_lock = ((this.time / 60) % 60).ToString() + ":" + (this.time % 60).ToString().PadLeft(2, '0');
                    }
                    BTN_resand.Text = "重新發送認證碼(" + time_lock + ")";
                    time--;
                }
                else
                {
                    // At zero the button gets its active colour and default text back, and the
                    // timer stops until a resend or the constructor starts it again.
                    BTN_resand.BackgroundColor = Color.FromRgb(66, 194, 141);
                    BTN_resand.IsEnabled = true;
                    BTN_resand.Text = "重新發送認證碼";
                    _ASTimer.Stop();
                    return;
                }
            });
            // Disabled here so the button is locked before the first tick fires one second later.
            BTN_resand.IsEnabled = false;
            this.time = 300;
            _ASTimer.Start();
            BVM = new BaseViewModel();
            BindingContext = BVM;
        }
        #endregion
        #region 指令定義
        async void BTN_Sand(object sender, EventArgs e)
        {
            BVM.IsBusy = true;
            ((Button)sender).IsEnabled = false;
            // Users who are not "新戶" skip verification: "待設定" opens AS0204, "舊戶" raises the
            // start-page event, and any other type gets an error alert.
            if (App._APPUser.user_type != "新戶")
            {
                switch (App._APPUser.user_type)
                {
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
                BVM.IsBusy = false;
                ((Button)sender).IsEnabled = true;
                return;
            }

            if (!ASApp.CheckEntry(et_checknum))
            {
                await DisplayAlert("警告", "請輸入認證碼", "確定");
            }
            else if (et_checknum.Text.Length != 6)
            {
                await DisplayAlert("警告", "認證碼錯誤", "確定");
            }
            else if (!NetworkCheck.IsInternet())
            {
                await DisplayAlert("警告", "目前網路連線中斷", "確定");
            }
            else
            {
                pDataSet pds = new pDataSet();
                pds.ParamAdd("手機", App._APPUser.phone);
                pds.ParamAdd("認證碼", et_checknum.Text);
                // Posts the phone number and entered code to "EBB01R2".
                DataSet ds = await ASApp.GetPostDataSet(APIJson.getAPIReuslt(pds.DsParam), "EBB01R2");
                // Success also needs a non-empty "識別序" in the first row of the "帳號" table.
                if (ASApp.IsPostSucess(ds, "帳號", true) && ds.Tables["帳號"].Rows[0]["識別序"].ToString().Length > 0)
                {
                    // Marking the user "待設定" makes later taps on either button go straight to
                    // AS0204.
                    App._APPUser.user_type = "待設定";
                    await DisplayAlert("訊息", "驗證成功", "確定");
                    await Navigation.PushAsync(new AS0204());
                }
                else
                {
                    await DisplayAlert("警告", "認證碼錯誤", "確定");
                }
            }
            BVM.IsBusy = false;
            ((Button)sender).IsEnabled = true;
        }

        async void BTN_resand_Clicked(object sender, EventArgs e)
        {
            BVM.IsBusy = true;
            ((Button)sender).IsEnabled = false;
            if (App._APPUser.user_type != "新戶")
            {
                switch (App._APPUser.user_type)
                {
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
                BVM.IsBusy = false;
                ((Button)sender).IsEnabled = true;
                return;
            }

            if (!NetworkCheck.IsInternet())
            {
                await DisplayAlert("警告", "目前網路連線中斷", "確定");
            }
            else
            {
                // The countdown restarts before the request is sent, so the lock applies even if
                // the resend fails.
                this.time = 300;
                _ASTimer.Start();
                pDataSet pds = new pDataSet();
                pds.ParamAdd("手機", App._APPUser.phone);
                DataSet ds = await ASApp.GetPostDataSet(APIJson.getAPIReuslt(pds.DsParam), "EBB01U2");
                // Unlike verification, the result is checked without naming a table.
                if (ASApp.IsPostSucess(ds, "", false))
                {
                    await DisplayAlert("警告", "重新發送驗證碼成功", "確定");
                }
                else
                {
                    await DisplayAlert("警告", "重新發送驗證碼失敗", "確定");
                }
            }
            BVM.IsBusy = false;
            ((Button)sender).IsEnabled = true;
        }
        #endregion
    }
}
