/*
 * Shows a page that binds the school member (student or teacher) named in a scanned QR code to the
 * current app user. The static factory parses and checks the code's query string, looks the member
 * up with the EBA01R1 call, and fills this page's labels and private fields. If any check or the
 * lookup fails, it returns an AS0104 error page instead. The relation picker is filled from the
 * user's InsertMode, and BTN_Send posts the binding with the stored school and person keys. On
 * success it reloads the user data and sends the index-page message.
 */
using LanriBex;
using SchoolApp.controls;
using SchoolApp.includes;
using SchoolApp.models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

namespace SchoolApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AS0103 : AsContentPage
    {
        /// <summary>
        /// View model that holds the busy flag; it becomes the page's BindingContext.
        /// </summary>
        BaseViewModel BVM { get; set; }
        /// <summary>
        /// These three stay empty unless the factory fills them from the lookup result, and
        /// BTN_Send posts them as they are.
        /// </summary>
        string sch_no = "";
        string name = "";
        string user_no = "";

        public AS0103()
        {
            InitializeComponent();
            Title = "校務資訊系統";

            // Called directly with nulls to fill the relation picker at construction; the handler
            // ignores both arguments and does not touch BVM, so running it before BVM is set is
            // harmless.
            P_iden_SelectedIndexChanged(null, null);

            BVM = new BaseViewModel();
            BindingContext = this.BVM;
        }

        public async static Task<AsContentPage> asyncAS0103(string sQrCode)
        {
            AS0103 page = new AS0103();

            // Expects exactly one '?', splitting the code into a prefix and a query part; zero or
            // several '?' characters are rejected.
            string[] sqrs = sQrCode.Split('?');
            if (sqrs.Length != 2)
            {
                return new AS0104("QrCode錯誤");
            }
            ASParam parm = new ASParam(sqrs[1]);
            string school_code = parm.GetParam("school_code");
            string user_type = parm.GetParam("user_type");
            string user_code = parm.GetParam("user_code");
            string time = parm.GetParam("time");

            // GetParam results are read through .Length, so a missing key must come back as an
            // empty string for this check to reject it.
            if (school_code.Length == 0 || user_type.Length == 0 || user_code.Length == 0 || time.Length == 0)
            {
                return new AS0104("QrCode錯誤");
            }

            // Ordinal string comparison works as a time check only because both sides use the
            // fixed-width, most-significant-first yyyyMMddHHmmss form. A code stamped one minute
            // before now compares lower and is treated as expired.
            if (String.Compare(time, DateTime.Now.ToString("yyyyMMddHHmmss")) < 0)
            {
                return new AS0104("QrCode逾時");
            }

            pDataSet pds = new pDataSet();
            pds.ParamAdd("學校碼", school_code);
            pds.ParamAdd("類別", user_type);
            // A user_type other than S or T adds no member key, and the lookup is still sent.
            switch (user_type)
            {
                case "S":
                    pds.ParamAdd("學號", user_code);
                    break;
                case "T":
                    pds.ParamAdd("教師碼", user_code);
                    break;
            }
            DataSet ds = await ASApp.GetPostDataSet(APIJson.getAPIReuslt(pds.DsParam), "EBA01R1");

            // The lookup must return exactly two tables: the school row first and the member row
            // second, each with at least one row.
            if (ds.Tables.Count == 2 && ds.Tables[0].Rows.Count > 0 && ds.Tables[1].Rows.Count > 0)
            {
                DataRow drOrg = ds.Tables[0].Rows[0];
                page.lb_sch_name.Text = ASApp.GetFldValue(drOrg, "學校簡稱");
                page.sch_no = ASApp.GetFldValue(drOrg, "學校序");


                DataRow dr = ds.Tables[1].Rows[0];
                switch (user_type)
                {
                    case "S":
                        page.lb_cls_name.Text = ASApp.GetFldValue(dr, "班級名稱") + ASApp.GetFldValue(dr, "座號") + "號";
                        page.lb_std_name.Text = ASApp.GetFldValue(dr, "姓名") + " 同學";
                        break;
                    case "T":
                        page.lb_cls_name.Text = ASApp.GetFldValue(dr, "教師碼");
                        page.lb_std_name.Text = ASApp.GetFldValue(dr, "姓名") + " 老師";
                        page.sl_iden.IsVisible = false;
                        break;
                }

                // Runs after the user_type switch, so InsertMode "0" makes sl_iden visible again
                // even for a teacher.
                switch (App._APPUser.InsertMode)
                {
                    case "0":
                        page.sl_iden.IsVisible = true;
                        page.lb_iden.Text = "身分：家長";
                        break;
                    case "2":
                        page.sl_iden.IsVisible = false;
                        page.lb_iden.Text = "身分：學生";
                        break;
                }

                page.name = ASApp.GetFldValue(dr, "姓名");
                page.user_no = ASApp.GetFldValue(dr, "人員序");

            }
            else
            {
                return new AS0104("QrCode錯誤");
            }

            return page;
        }

        void BTN_Cancel(object sender, EventArgs e)
        {
            MessagingCenter.Send((object)this, App.EVENT_StartPage);
        }

        void P_iden_SelectedIndexChanged(object sender, EventArgs e)
        {
            List<string> objs = new List<string>();
            // Mode "0" offers four guardian relations and mode "2" only the student entry; any
            // other mode leaves the picker empty.
            switch (App._APPUser.InsertMode)
            {
                case "0":
                    objs.Add("爸爸");
                    objs.Add("媽媽");
                    objs.Add("祖父母");
                    objs.Add("其他");
                    break;
                case "2":
                    objs.Add("學生");
                    break;
            }
            this.p_relation.ItemsSource = objs;
            // A single choice is selected at once. Otherwise Android focuses the picker so the
            // user is prompted to choose.
            if (this.p_relation.Items.Count == 1)
            {
                this.p_relation.SelectedIndex = 0;

            }
            else
            {
                if (Device.RuntimePlatform == Device.Android)
                {
                    this.p_relation.Focus();
                }
            }
        }

        async void BTN_Send(object sender, EventArgs e)
        {
            // The busy flag and the disabled button block repeat taps while awaiting. Both are
            // restored only after every branch below completes.
            BVM.IsBusy = true;
            ((Button)sender).IsEnabled = false;

            if (p_relation.SelectedIndex < 0)
            {
                await DisplayAlert("警告", "請選擇稱謂", "確定");
            }
            else
            {
                if (NetworkCheck.IsInternet() == false)
                {
                    await DisplayAlert("警告", "目前網路連線中斷", "確定");
                }
                else
                {
                    pDataSet pds = new pDataSet();
                    pds.ParamAdd("識別序", App._APPUser.iden_no);
                    pds.ParamAdd("學校序", sch_no);
                    pds.ParamAdd("人員序", user_no);
                    pds.ParamAdd("稱謂", (string)this.p_relation.SelectedItem);
                    pds.ParamAdd("角色序", "00000000-0000-0000-0000-000000000000");
                    // Sends the role label without its display prefix, e.g. "身分：家長" becomes "家長".
                    pds.ParamAdd("角色名稱", lb_iden.Text.Replace("身分：", ""));
                    pds.ParamAdd("名稱", name);

                    DataSet ds = await ASApp.GetPostDataSet(APIJson.getAPIReuslt(pds.DsParam), "EAB02U2");
                    if (ASApp.IsPostSucess(ds))
                    {
                        await DisplayAlert("訊息", "綁定成功", "確定");
                        // The reload replaces the shared user object before SetMainChildukey is
                        // called on it, so the new binding is applied to fresh data.
                        App._APPUser = await App._APPUser.ReLoadData();
                        App._APPUser.SetMainChildukey(sch_no, user_no);
                        MessagingCenter.Send((object)this, App.EVENT_IndexPage);
                    }
                    else if (ds != null && ds.Tables.Contains("Result") && ds.Tables["Result"].Rows.Count > 0 && ds.Tables["Result"].Rows[0]["結果"].ToString() == "失敗")
                    {
                        await DisplayAlert("警告", ds.Tables["Result"].Rows[0]["訊息"].ToString(), "確定");
                    }
                    else
                    {
                        await DisplayAlert("警告", "執行失敗", "確定");
                    }
                }
            }

            BVM.IsBusy = false;
            ((Button)sender).IsEnabled = true;
        }
    }
}
