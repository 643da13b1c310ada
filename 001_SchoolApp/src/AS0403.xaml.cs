/*
 * Shows one message in detail: the async factory posts the message's ukey under "EDD01R2" to the
 * URL given by the child record, then binds the first returned message to the page.
 */
using System;
using System.Threading.Tasks;



using LanriBex;

using SchoolApp.includes;
using SchoolApp.models;
using System.Security.Principal;

namespace SchoolApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AS0403 : SchoolApp.controls.AsContentPage
    {
        AsMessege AsMsg;

        APPUser_Child sChild;  

        public AS0403()
        {
            InitializeComponent();

            Title = "訊息內容";
        }
        /// <summary>
        /// The constructor leaves AsMsg and BindingContext unset, so callers need this factory to
        /// get a filled page.
        /// </summary>
        public static async Task<AS0403> AS0403Async(AsMessege AsMsg, APPUser_Child sChild)
        {
            var page = new AS0403();

            page.sChild = sChild;

            pDataSet pds = new pDataSet();

            pds.ParamAdd("ukey", AsMsg.ukey);

            var ds = await ASApp.GetPostDataSet_UsedSchUrl(APIJson.getAPIReuslt(pds.DsParam), sChild.GetAPIUrl(), "EDD01R2");

            // If the post fails, the page is still returned, but with no binding context.
            if (ASApp.IsPostSucess(ds, "訊息", false))
            {
                var ls = AsMessege.GetAsMessegeFromDataSet(ds);

                // Only the first message in the result is shown.
                page.AsMsg = ls[0];

                page.BindingContext = page.AsMsg;
            };
            return page;
        }
    }
}
