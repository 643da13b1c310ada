/*
 * Helpers that call web APIs through RestService and turn JSON replies into DataSets, plus checks
 * on the results and small utilities for field reads, entries and locally stored files.
 */
using LanriBex;
using System;
using System.Data;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace SchoolApp.includes
{
    class ASApp
    {

        #region 取得WebAPI DataSet
        /// <summary>
        /// 取得 PostDataSet
        /// </summary>
        /// <param name="sAPI"></param>
        /// <param name="sAPIName"></param>
        /// <returns></returns>
        public async static Task<DataSet> GetPostDataSet(APIReuslt sAPI, string sAPIName)
        {
            // A new RestService, and with it a new HttpClient, is created on each call.
            RestService rest = new RestService();
            var api_result = await rest.MibetixPostData(sAPI, sAPIName);

            // A failed request returns null from RestService; it becomes an empty DataSet, which
            // IsPostSucess rejects because it has no tables.
            if (api_result != null)
            {
                var ds = APIJson.getDataSet(api_result);
                return ds;
            }
            else
                return new DataSet();
        }

        /// <summary>
        /// 取得 PostDataSet
        /// </summary>
        /// <param name="sAPI"></param>
        /// <param name="ApiUrl"></param>
        /// <param name="sUrl"></param>
        /// <returns></returns>
        public async static Task<DataSet> GetPostDataSet_UsedSchUrl(APIReuslt sAPI, string ApiUrl, string sUrl)
        {
            RestService rest = new RestService();
            var api_result = await rest.SchApiUrlPostData(sAPI, ApiUrl, sUrl);

            if (api_result != null)
            {
                return APIJson.getDataSet(api_result);
            }
            else
                return new DataSet();
        }


        /// <summary>
        /// 取得 PostDataSet
        /// </summary>
        /// <param name="sAPI"></param>
        /// <param name="sUrl"></param>
        /// <returns></returns>
        public async static Task<DataSet> GetPostDataSet_UsedUrl(APIReuslt sAPI, string sUrl)
        {
            RestService rest = new RestService();
            // Posts to sUrl exactly as given, with no base address added.
            var api_result = await rest.PostData(sAPI, sUrl);

            if (api_result != null)
            {
                return APIJson.getDataSet(api_result);
            }
            else
                return new DataSet();
        }

        /// <summary>
        /// 檢查WebAPI回傳結果及指定TABLE NAME 的 DataTable 是否存在
        /// </summary>
        /// <param name="oDs">WebAPI 回傳的 DataSet</param>
        /// <param name="cTableName">指定讀取的 tables name</param>
        /// <param name="bHasdata">指定Table 資料筆數是否需要大於0</param>
        /// <returns></returns>  
        public static bool IsPostSucess(DataSet oDs, string cTableName = "", bool bHasdata = false)
        {
            // The checks run in order: null set, no tables, a failure flag in Result, then the
            // required tables.
            if (oDs == null)
            {
                return false;
            }


            if (oDs.Tables.Count == 0)
            {
                return false;
            }

            if (oDs.Tables.Contains("Result"))
            {
                if (oDs.Tables["Result"].Rows.Count > 0)
                {
                    // If Result has rows, its first row must have a 結果 column, or the lookup
                    // throws; only the value 失敗 counts as failure.
                    if (oDs.Tables["Result"].Rows[0]["結果"].ToString() == "失敗")
                    {
                        return false;
                    }
                }
            }

            // Table names are split on semicolons; for example, "A;B" requires both A and B, and
            // with bHasdata each must hold at least one row.
            if (cTableName.Length > 0)
            {
                var sTable = cTableName.Split(';');
                for (var i = 0; i < sTable.Length; i++)
                {
                    if (!oDs.Tables.Contains(sTable[i]))
                    {
                        return false;
                    }
                    if (bHasdata)
                    {
                        if (oDs.Tables[sTable[i]].Rows.Count == 0)
                        {
                            return false;
                        }
                    }
                }
            }
            // An empty cTableName skips the table checks, so any non-empty set without a failure
            // flag passes.
            return true;

        }

        #endregion 取得WebAPI DataSet

        /// <summary>
        /// 取得 DataRow 欄位資料
        /// </summary>
        /// <param name="row">DataRow</param>
        /// <param name="sFieldName">欄位</param>
        /// <returns></returns>
        public static String GetFldValue(DataRow row, string sFieldName)
        {
            // A null row yields "", while a missing column throws from the indexer.
            if (row == null)
            {
                return "";
            }
            if (row[sFieldName].ToString() == null)
            {
                return "";
            }

            // DBNull converts to an empty string, so null database values come back as ""; other
            // values are trimmed of surrounding whitespace.
            return row[sFieldName].ToString().Trim();
        }

        public static string GetPath()
        {
            // Account file path under the app's local data folder.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "account.assotaschool");
        }

        /// <summary>
        /// Null or zero-length text fails, but text made only of spaces passes.
        /// </summary>
        public static bool CheckEntry(Entry entry)
        {
            if (entry.Text == null)
            {
                return false;
            }
            if (entry.Text.Length == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads every line and keeps the last; for example, a file with lines "a" and "b" returns
        /// "b". A missing or empty file returns "".
        /// </summary>
        public static string GetFireBaseToken()
        {
            string sToken = "";
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "token.assotaschool");
            if (File.Exists(path))
            {
                StreamReader sr = new StreamReader(path);
                string line;
                while ((line = sr.ReadLine()) != null)
                {
                    sToken = line;
                }
                sr.Close();
            }
            return sToken;

        }
    }
}
