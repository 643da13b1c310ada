/*
 * Runs a school sign-in page. AS0102async builds the page and loads a school list into the static
 * DataSet ds, then fills the area picker with its distinct area values. Picking an area turns that
 * area's rows into SchoolInfo items for the school picker. Picking an identity shows the
 * credential fields with matching prompts. BTN_Send checks every input and the network, posts the
 * credentials to the chosen school's own URL, and opens AS0103 if rows come back. Create the page
 * through AS0102async, because the area handler reads ds.
 */
using SchoolApp.includes;
using SchoolApp.models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

namespace SchoolApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AS0102 : controls.AsContentPage
    {
        /// <summary>
        /// Static, so every AS0102 instance shares it, and each AS0102async call replaces it;
        /// P_Area_SelectedIndexChanged reads its first table.
        /// </summary>
        protected static DataSet ds;
        // View Model
        BaseViewModel BVM { get; set; }
        /// <summary>
        /// Sets up only what needs no server data: a fixed two-item identity list and a hidden
        /// credential section. BVM becomes the binding context, so page bindings see the IsBusy
        /// changes BTN_Send makes.
        /// </summary>
        public AS0102()
        {
            InitializeComponent();
            Title = "學校查詢";
            List<string> personlist = new List<string> 
            {
                "教師",
                "學生"
            };
            
            P_iden.ItemsSource = personlist;

            // Stays hidden until an identity is picked; P_iden_SelectedIndexChanged shows it
            // again.
            sl_user.IsVisible = false;

            BVM = new BaseViewModel();
            this.BindingContext = BVM;
        }

        /// <summary>
        /// If the result has no tables or no rows, the page is still returned, with an empty area
        /// picker.
        /// </summary>
        public static async Task<AS0102> AS0102async()
        {
            AS0102 page = new AS0102();

            ds = await ASApp.GetPostDataSet(LanriBex.APIJson.getAPIReuslt(new pDataSet().DsParam), "EAB01R1");

            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                // Keeps the first occurrence of each area in row order, so rows with areas A, B, A
                // give [A, B].
                List<string> areaitems = new List<string>();
                foreach (DataRow dt in ds.Tables[0].Rows)
                {
                    if (!areaitems.Contains(dt["區域"].ToString()))
                    {
                        areaitems.Add(dt["區域"].ToString());
                    }
                }
                page.P_Area.ItemsSource = areaitems;
            }

            return page;
        }


        private void P_Area_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (P_Area.SelectedIndex >= 0)
            {
                string areaclass = P_Area.Items[P_Area.SelectedIndex];

                // Sorting the default view of a copy leaves the shared table's own default view
                // untouched.
                DataView dv = ds.Tables[0].Copy().DefaultView;
                dv.Sort = "區域, 學校簡稱";
                dv.Sort = "區域";
                // FindRows matches its key against the view's sort columns; the sort in effect is
                // 區域 alone, so the one-value key returns every row of that area.
                DataRowView[] schoolrow = dv.FindRows(new object[] { areaclass });

                List<SchoolInfo> p_SchItemSource = new List<SchoolInfo>();

                for (int i = 0; i < schoolrow.Length; i++)
                {
                    p_SchItemSource.Add(new SchoolInfo 
                    { 
                       Name = schoolrow[i]["學校簡稱"].ToString().TrimEnd(),
                       Sch_code = schoolrow[i]["學校碼"].ToString().TrimEnd(),
                       Sch_url = schoolrow[i]["網址"].ToString().TrimEnd()
                    });
                }

                // The picker shows Name, but SelectedItem stays the whole SchoolInfo, so BTN_Send
                // can read Sch_url and Sch_code.
                P_School.ItemDisplayBinding = new Binding("Name");
                P_School.ItemsSource = p_SchItemSource;
                // On Android, focus moves on to the school picker, so area, school and identity
                // are picked in sequence.
                if(Device.RuntimePlatform == Device.Android)
                {
                    P_School.Focus();
                }
            }
        }

        private void BTN_Cancel(object sender, EventArgs e)
        {
            // Leaves by popping the whole stack back to the root page.
            this.Navigation.PopToRootAsync();
        }

        private void P_iden_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (P_iden.SelectedIndex >= 0)
            {
                sl_user.IsVisible = true;
                // A teacher enters a teacher code and password; a student enters a student number
                // and an ID number.
                switch ((string)P_iden.SelectedItem)
                {
                    case "學生":
                    case "家長":
                        lb_usertype.Text = "學生資訊";
                        et_user_code.Placeholder = "請輸入學號";
                        et_user_pswd.Placeholder = "請輸入身份證號";
                        break;
                    case "教師":
                        lb_usertype.Text = "教師資訊";
                        et_user_code.Placeholder = "請輸入教師碼";
                        et_user_pswd.Placeholder = "請輸入密碼";
                        break;
                }
            }
            else
            {
                sl_user.IsVisible = false;
            }
        }

        /// <summary>
        /// Sets the busy flag and disables the button before anything else. Every early return
        /// restores both, and any new exit path must do the same or the button stays disabled. The
        /// checks run in this order: area, school, identity, code, password, network. The first
        /// failure shows its alert and stops.
        /// </summary>
        private async void BTN_Send(object sender, EventArgs e)
        {
            BVM.IsBusy = true;
            ((Button)sender).IsEnabled = false;

            // 防呆 - 區域
            if (P_Area.SelectedIndex < 0)
            {
                await DisplayAlert("警告", "請選擇區域", "確定");
                BVM.IsBusy = false;
                ((Button)sender).IsEnabled = true;
                return;
            }
            // 防呆 - 學校
            if (P_School.SelectedIndex < 0)
            {
                await DisplayAlert("警告", "請選擇學校", "確定");
                BVM.IsBusy = false;
                ((Button)sender).IsEnabled = true;
                return;
            }
            // 防呆 - 身分
            if (P_iden.SelectedIndex < 0)
            {
                await DisplayAlert("警告", "請選擇身分", "確定");
                BVM.IsBusy = false;
                ((Button)sender).IsEnabled = true;
                return;
            }
            // 學號或教師代碼
            if (!ASApp.CheckEntry(et_user_code))
            {
                // The alert names the field as the current identity labels it.
                if ((string)P_iden.SelectedItem == "教師")
                {
                    await DisplayAlert("警告", "請輸入教師碼", "確定");
                }
                else
                {
                    await DisplayAlert("警告", "請輸入學號", "確定");
                }
                BVM.IsBusy = false;
                ((Button)sender).IsEnabled = true;
                return;
            }
            // 密碼或身分證號
            if (!ASApp.CheckEntry(et_user_pswd))
            {
                if ((string)P_iden.SelectedItem == "教師")
                {
                    await DisplayAlert("警告", "請輸入密碼", "確定");
                }
                else
                {
                    await DisplayAlert("警告", "請輸入身份證號", "確定");
                }
                BVM.IsBusy = false;
                ((Button)sender).IsEnabled = true;
                return;
            }

            // 網路判斷
            if (!NetworkCheck.IsInternet())
            {
                await DisplayAlert("警告", "目前網路連線中斷", "確定");
                BVM.IsBusy = false;
                ((Button)sender).IsEnabled = true;
                return;
            }

            // 密碼判斷

            pDataSet pD_User = new pDataSet();
            // The code and password are sent under the keys 帳號 and 密碼.
            pD_User.ParamAdd("帳號", et_user_code.Text);
            pD_User.ParamAdd("密碼", et_user_pswd.Text);

            SchoolInfo sch = (SchoolInfo)P_School.SelectedItem;
            // Posted to the selected school's own URL, not to the endpoint that served the school
            // list.
            DataSet ds_User = await ASApp.GetPostDataSet_UsedSchUrl(LanriBex.APIJson.getAPIReuslt(pD_User.DsParam), sch.Sch_url, "LoginR1");

            // An empty result gives no alert and no navigation; the button is simply enabled
            // again.
            if(ds_User.Tables.Count > 0 && ds_User.Tables[0].Rows.Count > 0)
            {
                // The same encrypted, named parameters a scanned QR code carries; its time is
                // a minute ahead, so the code is still valid when AS0103 reads it.
                await this.Navigation.PushAsync(await AS0103.asyncAS0103("http://192.168.10.27/SCH_AS/API/EAB01R1?" + ASParam.Encrypt("school_code=" + sch.Sch_code + "&user_type=" + ds_User.Tables[0].Rows[0]["身份"].ToString() + "&user_code=" + et_user_code.Text + "&time=" + DateTime.Now.AddMinutes(1).ToString("yyyyMMddHHmmss"))));
            }
            // Reached after a successful navigation and after an empty result alike.
            BVM.IsBusy = false;
            ((Button)sender).IsEnabled = true;
        }

        private void P_School_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (P_School.SelectedIndex >= 0)
            {
                // Android only: moves focus on to the identity picker.
                if (Device.RuntimePlatform == Device.Android)
                {
                    P_iden.Focus();
                }
            }
        }
    }
}
