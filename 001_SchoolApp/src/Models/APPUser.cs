/*
 * Models a signed-in app account built from server DataSets. The two static auto-login methods
 * post device details, and in one case credentials read from a local file. On success they pass
 * the reply to GetAPPUserFromDataSet, which fills in the user, its devices and its linked school
 * roles. ReLoadData repeats the fetch by 識別序 and returns a new instance. APPDevice and
 * APPUser_Child hold the row data, can turn themselves back into one-row DataTables, and
 * APPUser_Child also builds the API and menu URLs for its role.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using LanriBex;
using Newtonsoft.Json.Linq;
using SchoolApp.includes;

namespace SchoolApp.models
{
    public class APPUser
    {
        public string InsertMode { get; set; }
        /// <summary>
        /// Set to true only by GetAPPUserFromDataSet, so a default-constructed instance stays
        /// logged out.
        /// </summary>
        public bool bLogin { get; set; }= false;
        /// <summary>
        /// True only when the reply has a SYS table whose first row's 家長輸入帳密 is exactly "1".
        /// </summary>
        public bool bFapswd { get; set; } = false;
        public string user_type { get; set; }= "";
        public string iden_no { get; set; } = "";
        public string iden_code { get; set; } = "";
        public string iden_name { get; set; } = "";
        public string phone { get; set; } = "";
        public string email { get; set; } = "";
        public string pswd { get; set; } = "";
        /// <summary>
        /// Starts as "0" and changes only through SetMainChildukey. Every instance built by
        /// GetAPPUserFromDataSet starts again at "0", including the one ReLoadData returns.
        /// </summary>
        public string MainChildukey { get; set; } = "0";
        public List<APPDevice> APPDevices { get; set; } = new List<APPDevice>();
        public List<APPUser_Child> APPUser_Children { get; set; } = new List<APPUser_Child>();

        public static async Task<APPUser> GetAutoLogingAPPUserWithDevice()
        {
            // With no connection the method returns null without posting, which is the same result
            // as a failed login.
            if (!NetworkCheck.IsInternet())
            {
                return null;
            }
            pDataSet ds = new pDataSet();
            // Only the device identifier, model and push token are sent here, with no credentials,
            // so the server matches the account by device.
            ds.ParamAdd("裝置碼", DependencyService.Get<IDeviceID>().GetIdentifier());
            ds.ParamAdd("裝置名稱", IDeviceInfo.device());
            ds.ParamAdd("FToken", ASApp.GetFireBaseToken());

            System.Data.DataSet oDs =await ASApp.GetPostDataSet(APIJson.getAPIReuslt(ds.DsParam), "EBB01U4");
            // Success needs both the 帳號 and 裝置 tables and a non-empty 識別序 in the first account
            // row; otherwise the result is null.
            if (ASApp.IsPostSucess(oDs, "帳號;裝置", true) && oDs.Tables["帳號"].Rows[0]["識別序"].ToString().Length > 0)
            {
                return GetAPPUserFromDataSet(oDs);
            }
            return null;
        }
        public static async Task<APPUser> GetAutoLogingAPPUser()
        {
            if (!NetworkCheck.IsInternet())
            {
                return null;
            }
            string line = string.Empty;
            string spara = string.Empty;
            // The slots are pre-filled with empty strings, so a file with fewer than three lines
            // leaves the missing slots empty rather than null, and the sa[2].Length test below
            // still works.
            string[] sa = { "", "", "" };
            int inx = 0;
            string DbPath = ASApp.GetPath();
            if (!File.Exists(DbPath))
            {
                return null;
            }
            StreamReader sr = new StreamReader(DbPath);
            // Stores at most the first three lines; when a fourth line is read the loop breaks, so
            // it and any later lines are ignored.
            while ((line = sr.ReadLine()) != null)
            {
                if (inx > 2)
                {
                    break;
                }
                sa[inx] = line;
                inx++;
            }
            sr.Close();
            pDataSet ds = new pDataSet();
            // A non-empty third line picks the email path: the lines are sent as email, name and
            // 認證方式 to EBB01U1. Otherwise lines one and two are sent as phone and password to
            // EBB01R3, so a two-line file always takes the phone path.
            if (sa[2].Length > 0)
            {
                ds.ParamAdd("email", sa[0]);
                ds.ParamAdd("name", sa[1]);
                ds.ParamAdd("認證方式", sa[2]);
                spara = "EBB01U1";
            }
            else
            {
                ds.ParamAdd("手機", sa[0]);
                ds.ParamAdd("密碼", sa[1]);
                spara = "EBB01R3";
            }
            ds.ParamAdd("裝置碼", DependencyService.Get<IDeviceID>().GetIdentifier());
            ds.ParamAdd("裝置名稱", IDeviceInfo.device());
            ds.ParamAdd("FToken", ASApp.GetFireBaseToken());

            System.Data.DataSet oDs = await ASApp.GetPostDataSet(APIJson.getAPIReuslt(ds.DsParam), spara);
            if (ASApp.IsPostSucess(oDs, "帳號;裝置", true) && oDs.Tables["帳號"].Rows[0]["識別序"].ToString().Length > 0)
            {
                return GetAPPUserFromDataSet(oDs);
            }
            return null;
        }
        /// <summary>
        /// Reads only the first row of 帳號, expects the 裝置 and 綁定 tables to be present, and treats
        /// SYS as optional. user_type is always set to 舊戶.
        /// </summary>
        public static APPUser GetAPPUserFromDataSet(DataSet oDs)
        {
            APPUser appuser = new APPUser();
            DataRow oRow = oDs.Tables["帳號"].Rows[0];
            appuser.bLogin = true;
            appuser.user_type = "舊戶";
            appuser.iden_no = ASApp.GetFldValue(oRow, "識別序");
            appuser.iden_code = ASApp.GetFldValue(oRow, "識別碼");
            appuser.iden_name = ASApp.GetFldValue(oRow, "識別名");
            appuser.phone = ASApp.GetFldValue(oRow, "手機");
            appuser.email = ASApp.GetFldValue(oRow, "email");
            appuser.pswd = ASApp.GetFldValue(oRow, "密碼");

            foreach (DataRow r in oDs.Tables["裝置"].Rows)
            {
                APPDevice d = new APPDevice();
                d.device_no = ASApp.GetFldValue(r, "裝置碼");
                d.device_name = ASApp.GetFldValue(r, "裝置名稱");
                d.msgpush = ASApp.GetFldValue(r, "推播");
                d.logindate = ASApp.GetFldValue(r, "登入日期");
                d.ukey = ASApp.GetFldValue(r, "ukey");
                appuser.APPDevices.Add(d);
            }
            foreach (DataRow r in oDs.Tables["綁定"].Rows)
            {
                APPUser_Child ap = new APPUser_Child();
                ap.sch_no = ASApp.GetFldValue(r, "學校序");
                ap.user_no = ASApp.GetFldValue(r, "人員序");
                ap.title = ASApp.GetFldValue(r, "稱謂");
                ap.role_name = ASApp.GetFldValue(r, "角色名稱");
                ap.name = ASApp.GetFldValue(r, "名稱");
                ap.con_date = ASApp.GetFldValue(r, "認證日期");
                ap.used = ASApp.GetFldValue(r, "使用");
                ap.sch_code = ASApp.GetFldValue(r, "學校碼");
                ap.sch_sname = ASApp.GetFldValue(r, "學校簡稱");
                ap.ukey = ASApp.GetFldValue(r, "ukey");
                ap.Url = ASApp.GetFldValue(r, "網址");
                ap.Url_API = ASApp.GetFldValue(r, "網址API");
                ap.Url_MENU = ASApp.GetFldValue(r, "網址MENU");
                // Maps the role to the suffix that GetTitleName shows; any other role leaves
                // show_title null.
                switch (ap.role_name)
                {
                    case "教師":
                        ap.show_title = "教師";
                        break;
                    case "家長":
                        ap.show_title = "的家長";
                        break;
                    case "學生":
                        ap.show_title = "同學";
                        break;
                    default:
                        break;
                }
                appuser.APPUser_Children.Add(ap);
            }
            if (oDs.Tables.Contains("SYS") && oDs.Tables["SYS"].Rows[0]["家長輸入帳密"].ToString() == "1")
            {
                appuser.bFapswd = true;
            }
            return appuser;
        }
        /// <summary>
        /// Returns a new APPUser on success but this unchanged on failure, so callers must use the
        /// returned object. Unlike the login methods, the success check here does not test 識別序.
        /// </summary>
        public async Task<APPUser> ReLoadData()
        {
            pDataSet ds = new pDataSet();
            ds.ParamAdd("識別序", iden_no);
            System.Data.DataSet oDs = await ASApp.GetPostDataSet(APIJson.getAPIReuslt(ds.DsParam), "EBB01R4");
            if (ASApp.IsPostSucess(oDs, "帳號;裝置", true))
            {
                return GetAPPUserFromDataSet(oDs);
            }
            return this;
        }
        /// <summary>
        /// Scans every child without stopping, so if several match, the last one's ukey wins; with
        /// no match, MainChildukey keeps its value.
        /// </summary>
        public void SetMainChildukey(string sch_no, string user_no)
        {
            foreach (APPUser_Child ap in APPUser_Children)
            {
                if (ap.sch_no == sch_no && ap.user_no == user_no)
                {
                    MainChildukey = ap.ukey;
                }
            }
        }
        /// <summary>
        /// Builds a 裝置 table with one row per device. The 修改欄位 column is added but never set here,
        /// so it holds DBNull in every row.
        /// </summary>
        public DataTable GetAPPDevicesDataTable()
        {
            DataTable oTable = new DataTable();
            oTable.TableName = "裝置";
            oTable.Columns.Add("ukey");
            oTable.Columns.Add("推播");
            oTable.Columns.Add("裝置碼");
            oTable.Columns.Add("修改欄位");

            foreach (APPDevice r in APPDevices)
            {
                DataRow oRow = oTable.NewRow();
                oRow["ukey"] = r.ukey;
                oRow["推播"] = r.msgpush;
                oRow["裝置碼"] = r.device_no;
                oRow.EndEdit();
                oTable.Rows.Add(oRow);
            }
            return oTable;
        }
    }
    public class APPDevice
    {
        public string device_no { get; set; }
        public string device_name { get; set; }
        public string msgpush { get; set; }
        public string logindate { get; set; }
        public string ukey { get; set; }

        /// <summary>
        /// Returns a one-row 裝置 table that carries only this device's ukey.
        /// </summary>
        public DataTable GetDataTable()
        {
            DataTable oTable = new DataTable();
            oTable.TableName = "裝置";
            oTable.Columns.Add("ukey");
            DataRow oRow = oTable.NewRow();
            oRow["ukey"] = ukey;
            oRow.EndEdit();
            oTable.Rows.Add(oRow);
            return oTable;
        }
    }

    public class APPUser_Child
    {
        public string sch_no { get; set; }
        public string user_no { get; set; }
        public string title { get; set; }
        public string show_title { get; set; }
        public string role_name { get; set; }
        public string name { get; set; }
        public string con_date { get; set; }
        public string used { get; set; }
        public string sch_code { get; set; }
        public string sch_sname { get; set; }
        public string ukey { get; set; }
        public string Url { get; set; }
        public string Url_API { get; set; }
        public string Url_MENU { get; set; }

        public DataTable GetDataTable()
        {
            DataTable oTable = new DataTable();
            oTable.TableName = "綁定";
            oTable.Columns.Add("ukey");
            DataRow oRow = oTable.NewRow();
            oRow["ukey"] = ukey;
            oRow.EndEdit();
            oTable.Rows.Add(oRow);
            return oTable;
        }

        /// <summary>
        /// Prefers a non-empty Url_API; otherwise appends SCH_APP_API to Url, so Url "abc" gives
        /// "abc/SCH_APP_API".
        /// </summary>
        public string GetAPIUrl()
        {
            string APIUrl = "";
            if (Url_API.Length > 0)
            {
                APIUrl = Url_API;
            }
            else
            {
                APIUrl = Url + "/" + "SCH_APP_API";
            }
            return APIUrl;
        }
        /// <summary>
        /// The base is Url_MENU plus "/main.aspx?ASParam=", or if Url_MENU is empty, Url plus
        /// "/mASSTD/main.aspx?ASParam=", and the encrypted query is appended to it. For a teacher
        /// with user_no 12 on device d1, the plaintext is
        /// "user_no=12&amp;logtype=T&amp;device_no=d1"; an unlisted role gives an empty logtype.
        /// </summary>
        public string GetMainUrl()
        {
            string MUrl = "";
            string device_no = DependencyService.Get<IDeviceID>().GetIdentifier();

            // T:教師 F:家長 S:學生
            switch (role_name)
            {
                case "教師":
                    MUrl = "T";
                    break;
                case "學生":
                    MUrl = "S";
                    break;
                case "家長":
                    MUrl = "F";
                    break;
            }
            string url = "";
            if (Url_MENU.Length > 0)
            {
                url = Url_MENU + "/main.aspx?ASParam=";
            }
            else
            {
                url = Url + "/" + "mASSTD/main.aspx?ASParam=";
            }

            url += ASParam.Encrypt("user_no=" + user_no + "&logtype=" + MUrl + "&device_no=" + device_no);
            return url;
        }
        /// <summary>
        /// Joins name and show_title with two spaces, so a parent row gives the name followed by "
        /// 的家長".
        /// </summary>
        public string GetTitleName()
        {
            return name + "  " + show_title;
        }
    }
}
