/*
 * Turns each row of the 訊息 table in a server reply into an AsMessege, adding a new-message flag
 * and an HTML page built from the message body.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanriBex;
using SchoolApp.includes;

namespace SchoolApp.models
{
    public class AsMessege
    {
        public string ukey { get; set; }
        public string department { get; set; }
        public string title { get; set; }
        public string content { get; set; }
        public HtmlWebViewSource htmlcontent { get; set; }
        public string sendtime { get; set; }
        public string read { get; set; }
        public bool isnew { get; set; }

        /// <summary>
        /// Returns an empty list, not null, when the reply has no 訊息 table.
        /// </summary>
        public static List<AsMessege> GetAsMessegeFromDataSet(System.Data.DataSet oDs)
        {
            List<AsMessege> asMessagesList = new List<AsMessege>();
            if (!oDs.Tables.Contains("訊息"))
            {
                return asMessagesList;
            }
            foreach (System.Data.DataRow r in oDs.Tables["訊息"].Rows)
            {
                AsMessege item = new AsMessege();
                item.ukey = ASApp.GetFldValue(r, "ukey");
                item.department = ASApp.GetFldValue(r, "單位");
                item.title = ASApp.GetFldValue(r, "標題");
                item.content = ASApp.GetFldValue(r, "內容");
                item.sendtime = ASApp.GetFldValue(r, "發送時間");
                item.read = ASApp.GetFldValue(r, "已讀");
                // A message counts as new when its 已讀 value is empty.
                item.isnew = item.read.Length <= 0;

                HtmlWebViewSource html = new HtmlWebViewSource();
                // The 內容 text goes as-is inside the body of a minimal XHTML mobile page, so a web
                // view can render it.
                html.Html = "<!DOCTYPE html PUBLIC \" -//WAPFORUM//DTD XHTML Mobile 1.2//EN\" \"http://www.openmobilealliance.org/tech/DTD/xhtml-mobile12.dtd\"><html><body>" + ASApp.GetFldValue(r, "內容") + "</body></html>";
                item.htmlcontent = html;
                asMessagesList.Add(item);
            }
            return asMessagesList;
        }
    }
}
