/*
 * Confirms an identity from a scanned QR code before binding it to the current app user. The
 * static factory asyncAS0605 parses the code, asks the service for the school and the person it
 * points to, and fills the labels. The send handler posts those values back to bind the person,
 * then reloads the user data and signals the index page. The factory stores sch_no, name and
 * user_no on the page, and the send handler reads them, so a page built only with the constructor
 * would post empty values.
 */
using SchoolApp.controls;
using SchoolApp.includes;
using SchoolApp.models;
using System;
using System.Data;
using System.Threading.Tasks;

namespace SchoolApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AS0605 : AsContentPage
    {
        /// <summary>
        /// View model used as binding context; its IsBusy flag is raised while the send request
        /// runs.
        /// </summary>
        BaseViewModel BVM { get; set; }
        /// <summary>
        /// This field and the two below are filled by asyncAS0605 from the lookup reply and read by
        /// BTN_Send.
        /// </summary>
        private string sch_no = "";
        private string name = "";
        private string user_no = "";
        /// <summary>
        /// 建構式
        /// </summary>
        public AS0605()
        {
            InitializeComponent();
            Title = "確認身份";
            BVM = new BaseViewModel();
            BindingContext = BVM;
        }
        /// <summary>
        /// 非同步建構式
        /// </summary>
        public async static Task<AsContentPage> asyncAS0605(string sQrCode, string sRelation)
        {
            AS0605 page = new AS0605();
                // The part after the first '?' holds three '&'-separated values; for example
                // "x?12&S&345" gives school 12, type S and number 345.
                string[] dataQrCode = sQrCode.Split('?');

                string[] uu2 = dataQrCode[1].Split('&');

                string _SchoolNo = uu2[0];//學校序
                string _UserType = uu2[1];//識別類別
                string _UserNo = uu2[2];//人員/班級序 

                pDataSet ds = new pDataSet();
                ds.ParamAdd("學校碼", _SchoolNo);

                // Type "F" is sent as a student lookup, the same as "S"; any other type adds no
                // category or number parameter.
                switch (_UserType)
                {
                    case "S":
                    case "F":
                        ds.ParamAdd("類別", "S");
                        ds.ParamAdd("學號", _UserNo);
                        break;
                    case "T":
                        ds.ParamAdd("類別", "T");
                        ds.ParamAdd("教師碼", _UserNo);
                        break;
                }

                //打API送資料
                DataSet dt = await ASApp.GetPostDataSet(LanriBex.APIJson.getAPIReuslt(ds.DsParam), "EBA01R1");
                // Both a school row in the first table and a person row in the second are needed;
                // any other reply shape leads to the error page.
                if (dt.Tables.Count == 2 && dt.Tables[0].Rows.Count > 0 && dt.Tables[1].Rows.Count > 0)
                {
                    DataRow dr = dt.Tables[0].Rows[0];
                    page.lb_sch_name.Text = ASApp.GetFldValue(dr, "學校簡稱");
                    page.sch_no = ASApp.GetFldValue(dr, "學校序");
                    DataRow dr2 = dt.Tables[1].Rows[0];
                    // The person is shown as class, seat number and name for students, or teacher
                    // code and name for teachers.
                    switch (_UserType)
                    {
                        case "S":
                        case "F":
                            page.lb_cls_name.Text = ASApp.GetFldValue(dr2, "班級名稱") + ASApp.GetFldValue(dr2, "座號") + "號";
                            page.lb_std_name.Text = ASApp.GetFldValue(dr2, "姓名") + " 同學";
                            break;
                        case "T":
                            page.lb_cls_name.Text = ASApp.GetFldValue(dr2, "教師碼");
                            page.lb_std_name.Text = ASApp.GetFldValue(dr2, "姓名") + " 老師";
                            break;
                    }

                    // The app user's InsertMode sets the role text; only parent mode shows the
                    // relation passed in, and an unknown mode leaves the labels as they are.
                    switch (App._APPUser.InsertMode)
                    {
                        case "0":
                            page.lb_iden.Text = "身分：家長";
                            page.lb_relation.Text = sRelation;
                            break;
                        case "1":
                            page.lb_iden.Text = "身分：教師";
                            page.lb_relation.Text = "教師";
                            page.sl_relation.IsVisible = false;
                            break;
                        case "2":
                            page.sl_relation.IsVisible = false;
                            page.lb_iden.Text = "身分：學生";
                            page.lb_relation.Text = "學生";
                            break;
                    }
                    page.name = ASApp.GetFldValue(dr2, "姓名");
                    page.user_no = ASApp.GetFldValue(dr2, "人員序");
                }
                else
                {
                    // Returns an error page in place of this one, with the received table count
                    // appended to the message.
                    return new AS0104("取得資訊時錯誤" + dt.Tables.Count.ToString());
                }

            return page;
        }
        /// <summary>
        /// 送出按鈕
        /// </summary>
        private async void BTN_Send(object sender, EventArgs e)
        {
            // Marking busy and disabling the tapped button stops repeat sends; both are undone at
            // the end on every branch that returns normally.
            BVM.IsBusy = true;
            ((Button)sender).IsEnabled = false;

            if (!NetworkCheck.IsInternet())
            {
                await DisplayAlert("警告", "目前網路連線中斷", "確定");
            }
            else
            {
                pDataSet ds = new pDataSet();
                ds.ParamAdd("識別序", App._APPUser.iden_no);
                ds.ParamAdd("學校序", sch_no);
                ds.ParamAdd("人員序", user_no);
                ds.ParamAdd("稱謂", lb_relation.Text);
                ds.ParamAdd("角色序", "00000000-0000-0000-0000-000000000000");
                // The role name is the label text without its prefix, so "身分：家長" is sent as "家長".
                ds.ParamAdd("角色名稱", lb_iden.Text.Replace("身分：",""));
                ds.ParamAdd("名稱", name);

                DataSet dt = await ASApp.GetPostDataSet(LanriBex.APIJson.getAPIReuslt(ds.DsParam), "EAB02U2");
                if (ASApp.IsPostSucess(dt, "", false))
                {
                    await DisplayAlert("訊息", "綁定成功", "確定");
                    //綁定後重新讀資料
                    App._APPUser = await App._APPUser.ReLoadData();
                    App._APPUser.SetMainChildukey(sch_no, user_no);
                    MessagingCenter.Send<object>(this, App.EVENT_IndexPage);
                }
                else if (dt != null && dt.Tables.Contains("Result") && dt.Tables["Result"].Rows.Count > 0 && dt.Tables["Result"].Rows[0]["結果"].ToString() == "失敗")
                {
                    await DisplayAlert("警告", dt.Tables["Result"].Rows[0]["訊息"].ToString(), "確定");
                }
                else
                {
                    await DisplayAlert("警告", "執行失敗", "確定");
                }
            }

            BVM.IsBusy = false;
            ((Button)sender).IsEnabled = true;
        }
    }
}
