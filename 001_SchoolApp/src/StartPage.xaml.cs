/*
 * Runs the startup check when the page is built: it verifies the network, posts the platform and
 * app version to the server under the VCHK code, then tries an automatic login for this device.
 * Each failure path stores a CheckPage with a message in App.sPage and sends App.EVENT_AppStar. On
 * success the user goes into App._APPUser, and the page sends EVENT_IndexPage if the user has
 * children or EVENT_PageAS0101 otherwise. The actual page switch is left to whatever subscribes to
 * these messages.
 */
using System;
using System.Data;
using System.Linq;

using LanriBex;
using SchoolApp.models;
using SchoolApp.includes;

namespace SchoolApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StartPage : ContentPage
    {
        /// <summary>
        /// Starts with an empty delegate, so raising the event never meets a null handler list.
        /// </summary>
        private event EventHandler Starting = delegate { };
        public StartPage()
        {
            InitializeComponent();
            Starting += onStarting;
            Starting(this, EventArgs.Empty);
        }
        private async void onStarting(object sender, EventArgs args)
        {
            // Cleared up front so that an error page from an earlier start does not survive a
            // start that succeeds.
            App.sPage = null;
            // Unsubscribes before doing any work, so the startup sequence runs at most once even
            // if Starting is raised again.
            Starting -= onStarting;
            if(!NetworkCheck.IsInternet()) {
                App.sPage = new CheckPage("目前網路連線中斷");
                MessagingCenter.Send<Object>(this, App.EVENT_AppStar);
                return;
            }

            pDataSet para = new pDataSet();
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    para.ParamAdd("Device","IOS");
                    break;
                case Device.Android:
                    para.ParamAdd("Device", "Android");
                    break;
                // Platforms other than iOS and Android send no Device parameter, only the version
                // number.
                default:
                    break;
            }

            para.ParamAdd("版本編號", AppVersion.Version_no);
            DataSet result = await ASApp.GetPostDataSet(APIJson.getAPIReuslt(para.DsParam), "VCHK");
            if (!ASApp.IsPostSucess(result, "", false)){
                
                if(result.Tables.Contains("Result")){
                    App.sPage = new CheckPage(ASApp.GetFldValue(result.Tables["Result"].Rows[0], "訊息"));
                    MessagingCenter.Send<Object>(this, App.EVENT_AppStar);
                }else {
                    App.sPage = new CheckPage("主機無法連線。");
                    MessagingCenter.Send<Object>(this, App.EVENT_AppStar);
                }
                    
                return;
            }

            APPUser loginUser = await APPUser.GetAutoLogingAPPUserWithDevice();
            if (loginUser != null) {
                App._APPUser = loginUser;
                if (App._APPUser.APPUser_Children.Count > 0){
                    MessagingCenter.Send<Object>(this, App.EVENT_IndexPage);
                }
                else {
                    MessagingCenter.Send<Object>(this, App.EVENT_PageAS0101);
                }
            }
            else
            {
                App.sPage = new CheckPage("發生問題，請稍後再試。");
                MessagingCenter.Send<Object>(this, App.EVENT_AppStar);
            } 
        }
    }
}
