/*
 * Lets a user choose an area and a school from a server-supplied list, enter an account and
 * password, log in against that school's own API, and on success open the next page. The page has
 * to be built through AS0604async: that call loads the shared school table, and the area handler
 * later filters that table. App._APPUser.InsertMode sets the layout and the login role. Mode "0"
 * is a parent and adds the relation and birthday inputs, "1" is a teacher, and "2" is a student.
 */
#pragma warning disable CS0109 // 成員上存在不必要的 "new" 修飾詞

using SchoolApp.controls;
using SchoolApp.includes;
using SchoolApp.models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace SchoolApp {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AS0604 : AsContentPage {
        /// <summary>
        /// Bound as the page's BindingContext; BTN_Send sets IsBusy while a login attempt runs.
        /// </summary>
        BaseViewModel BVM { get; set; }
        /// <summary>
        /// The parent-only controls are hidden first and shown again only for mode "0", so any
        /// unrecognised mode keeps them hidden and leaves the labels unchanged.
        /// </summary>
        public AS0604() {
            InitializeComponent();
            this.Title = "學校查詢";
            sl_relation.IsVisible = false;
            et_user_birthdayTtitle.IsVisible = false;
            et_user_birthday.IsVisible = false;
            switch (App._APPUser.InsertMode) {
                case "0":
                    sl_relation.IsVisible = true;
                    et_user_birthdayTtitle.IsVisible = true;
                    et_user_birthday.IsVisible = true;
                    lb_usertype.Text = "學生資訊";
                    et_user_code.Placeholder = "請輸入學生學號";
                    et_user_pswd.Placeholder = "請輸入學生身分證號";
                    break;
                case "1":
                    lb_usertype.Text = "教師資訊";
                    et_user_code.Placeholder = "請輸入教師碼";
                    et_user_pswd.Placeholder = "請輸入密碼";
                    break;
                case "2":
                    lb_usertype.Text = "學生資訊";
                    et_user_code.Placeholder = "請輸入學號";
                    et_user_pswd.Placeholder = "請輸入密碼";
                    break;
            }
            //relation
            List<string> relations = new List<string>();
            // The chosen text from this fixed list is passed to the next page after a successful
            // parent login.
            relations.Add("爸爸");
            relations.Add("媽媽");
            relations.Add("祖父母");
            relations.Add("其他");
            p_relation.ItemsSource = relations;

            BVM = new BaseViewModel();
            this.BindingContext = BVM;

        }
        /// <summary>
        /// Static, so every instance shares the table from the most recent AS0604async call; the
        /// area handler reads it and expects it to be filled.
        /// </summary>
        protected static System.Data.DataSet ds;
        /// <summary>
        /// Loads the school table with an empty parameter set and fills the area picker with
        /// distinct 區域 values in row order (rows A, B, A give [A, B]); with no rows the picker
        /// stays empty.
        /// </summary>
        public static async Task<AS0604> AS0604async() {
            var page = new AS0604();
            ds = await includes.ASApp.GetPostDataSet(LanriBex.APIJson.getAPIReuslt(new models.pDataSet().DsParam), "EAB01R1");
            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0) {
                List<string> ds_loca = new List<string>();
                foreach (System.Data.DataRow dt in ds.Tables[0].Rows) {
                    if (!ds_loca.Contains(dt["區域"].ToString())) {
                        ds_loca.Add(dt["區域"].ToString());
                    }
                }
                page.P_Area.ItemsSource = ds_loca;
            }
            return page;
        }
        private void P_Area_SelectedIndexChanged(object sender, EventArgs e) {
            if (P_Area.SelectedIndex >= 0) {
                string area = P_Area.Items[P_Area.SelectedIndex];
                // Works on a copy, so sorting this view leaves the shared table's own view
                // untouched.
                System.Data.DataView dv = ds.Tables[0].Copy().DefaultView;
                dv.Sort = "區域, 學校簡稱";
                // FindRows matches on the current sort key, so only this 區域 sort decides which
                // rows come back for the selected area.
                dv.Sort = "區域";
                DataRowView[] drv = dv.FindRows(area);
                List<SchoolInfo> sch_ds = new List<SchoolInfo>();
                // Each school's URL is 網址API when it is non-blank, otherwise 網址 with
                // "/SCH_APP_API" appended, so "abc" becomes "abc/SCH_APP_API".
                for (int i = 0; i < drv.Length; i++) {
                    //因為學校資料會帶空格，因此必要時要用TrimEnd()處理掉後面空格
                    sch_ds.Add(new SchoolInfo {
                        Name = drv[i]["學校簡稱"].ToString().TrimEnd(),
                        Sch_code = drv[i]["學校碼"].ToString().TrimEnd(),
                        Sch_url = drv[i]["網址API"].ToString().TrimEnd().Length > 0 ? drv[i]["網址API"].ToString().TrimEnd() : drv[i]["網址"].ToString().TrimEnd() + "/SCH_APP_API"
                    });
                }
                this.P_School.ItemDisplayBinding = new Binding("Name");
                this.P_School.ItemsSource = sch_ds;
                // Moving focus to the school picker is limited to Android.
                if (Device.RuntimePlatform == Device.Android) this.P_School.Focus();
            }

        }

        /// <summary>
        /// The checks run in order and only the first failure is reported; the button stays
        /// disabled and IsBusy stays set until the branch finishes.
        /// </summary>
        async void BTN_Send(object sender, EventArgs e) {
            BVM.IsBusy = true;
            (sender as Button).IsEnabled = false;
            if (P_Area.SelectedIndex < 0) {
                await DisplayAlert("警告", "請選擇區域", "確定");
            } else if (P_School.SelectedIndex < 0) {
                await DisplayAlert("警告", "請選擇學校", "確定");
            } else if (sl_relation.IsVisible && p_relation.SelectedIndex < 0) {
                await DisplayAlert("警告", "請選擇稱謂", "確定");
            } else if (!includes.ASApp.CheckEntry(et_user_code)) {
                switch (App._APPUser.InsertMode) {
                    case "0":
                        await DisplayAlert("警告", "請輸入學生學號", "確定");
                        break;
                    case "1":
                        await DisplayAlert("警告", "請輸入教師碼", "確定");
                        break;
                    case "2":
                        lb_usertype.Text = "學生資訊";
                        await DisplayAlert("警告", "請輸入學號", "確定");
                        break;
                }
            } else if (!includes.ASApp.CheckEntry(et_user_pswd)) {
                switch (App._APPUser.InsertMode) {
                    case "0":
                        await DisplayAlert("警告", "請輸入學生身份證號", "確定");
                        break;
                    case "1":
                        await DisplayAlert("警告", "請輸入密碼", "確定");
                        break;
                    case "2":
                        lb_usertype.Text = "學生資訊";
                        await DisplayAlert("警告", "請輸入密碼", "確定");
                        break;
                }
            } else if (!includes.NetworkCheck.IsInternet()) {
                await DisplayAlert("警告", "目前網路連線中斷", "確定");
            } else {
                // Stays "S" when InsertMode matches no case.
                string Role = "S";
                string bday = string.Empty;
                switch (App._APPUser.InsertMode) {
                    case "0":
                        //家長
                        Role = "F";
                        // For parents the birthday in yyyyMMdd form is appended to the trimmed ID,
                        // so "abc" plus 2010-03-05 becomes "abc20100305".
                        bday = et_user_birthday.Date.Value.ToString("yyyyMMdd");
                        break;
                    case "1":
                        //老師
                        Role = "T";
                        break;
                    case "2":
                        //學生
                        Role = "S";
                        break;
                }
                pDataSet pDs = new pDataSet();
                pDs.ParamAdd("帳號", et_user_code.Text);
                // Only the password is trimmed; the account text is sent as typed.
                pDs.ParamAdd("密碼", et_user_pswd.Text.Trim() + bday);
                pDs.ParamAdd("身份", Role);
                SchoolInfo sch = (SchoolInfo)P_School.SelectedItem;
                // The login goes to the selected school's URL, and any returned row counts as
                // success.
                var dt = await includes.ASApp.GetPostDataSet_UsedSchUrl(LanriBex.APIJson.getAPIReuslt(pDs.DsParam), sch.Sch_url, "LoginR1");
                if (dt.Tables.Count > 0 && dt.Tables[0].Rows.Count > 0) {
                    // Empty for non-parent modes, since the relation picker is then never used.
                    string Relation = p_relation.SelectedIndex >= 0 ? p_relation.Items[p_relation.SelectedIndex] : "";
                    // The next page's query joins the school code, the 身份 value from the login
                    // response and the account with "&".
                    await this.Navigation.PushAsync(await AS0605.asyncAS0605("http://192.168.10.27/SCH_AS/API/EBA01R1?" + sch.Sch_code + "&" + dt.Tables[0].Rows[0]["身份"].ToString() + "&" + et_user_code.Text, Relation));
                } else {
                    await DisplayAlert("警告", "帳號或密碼錯誤", "確定");
                }
            }
            BVM.IsBusy = false;
            (sender as Button).IsEnabled = true;

        }

        /// <summary>
        /// On Android, picking a school moves focus to the relation picker, but only while that
        /// picker is shown.
        /// </summary>
        private void P_School_SelectedIndexChanged(object sender, EventArgs e) {
            if (sl_relation.IsVisible && P_School.SelectedIndex >= 0 && Device.RuntimePlatform == Device.Android) this.p_relation.Focus();
        }
    }
}
