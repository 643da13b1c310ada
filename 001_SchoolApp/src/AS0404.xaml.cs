/*
 * Shows the message list for one child of the signed-in app user and lets the user open or delete
 * messages. The list's refresh command chooses the child, stores it in sChild, posts that child's
 * user number to the child's school API and rebinds the list from the returned data set. Opening a
 * message and deleting one both use sChild and run the same refresh command afterwards.
 */
using LanriBex;

using Mopups.Services;

using SchoolApp.controls;
using SchoolApp.includes;
using SchoolApp.models;

using System;


namespace SchoolApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AS0404 : AsContentPage
    {
        /// <summary>
        /// Child whose messages are shown; set by the refresh command and reused by the tap and
        /// delete handlers.
        /// </summary>
        public APPUser_Child sChild;

        public BaseViewModel BVM { get; set; }

        public AS0404()
        {
            InitializeComponent();
            ImgBtn1.ImageSource = ImageSource.FromResource("SchoolApp.images.account_gray_solid2.png");

            lstView1.RefreshCommand = new Command(async () =>
            {
                if (App._APPUser.APPUser_Children.Count == 0)
                    return;

                // A main child key of "0" makes the first child the main child and writes its ukey
                // back to the shared user object.
                if (App._APPUser.MainChildukey == "0")
                {
                    App._APPUser.MainChildukey = App._APPUser.APPUser_Children[0].ukey;
                    sChild = App._APPUser.APPUser_Children[0];

                    LB_Title.Text = App._APPUser.APPUser_Children[0].name + "  " + App._APPUser.APPUser_Children[0].show_title;
                }
                else
                {
                    // If no child's ukey matches, sChild keeps its earlier value, which is null on
                    // the first refresh and is caught below.
                    foreach (APPUser_Child sC in App._APPUser.APPUser_Children)
                    {
                        if (App._APPUser.MainChildukey == sC.ukey)
                        {
                            sChild = sC;
                            LB_Title.Text = sC.name + "  " + sC.show_title;
                            break;
                        }
                    }
                }

                if (sChild == null)
                {
                    BVM.IsBusy = false;
                    lstView1.IsRefreshing = false;
                    return;
                }

                pDataSet t_ds = new pDataSet();
                t_ds.ParamAdd("人員序", sChild.user_no);
                var ds = await ASApp.GetPostDataSet_UsedSchUrl(APIJson.getAPIReuslt(t_ds.DsParam), sChild.GetAPIUrl(), "EDD01R1");
                if (ASApp.IsPostSucess(ds, "訊息", false))
                {
                    // Clearing ItemsSource first makes the list rebind even when the new
                    // collection looks the same.
                    lstView1.ItemsSource = null;
                    lstView1.ItemsSource = AsMessege.GetAsMessegeFromDataSet(ds);
                }

                BVM.IsBusy = false;
                lstView1.IsRefreshing = false;
            });

            // The command body uses BVM, so BVM has to be created before the first Execute call.
            BVM = new BaseViewModel();
            this.BindingContext = BVM;
            lstView1.RefreshCommand.Execute(null);
        }

        private async void LstView1_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            BVM.IsBusy = true;
            lstView1.IsEnabled = false;
            AsMessege t = (AsMessege)e.Item;
            await Navigation.PushAsync(await AS0403.AS0403Async(t, sChild));
            // The reload runs as soon as the detail page has been pushed.
            lstView1.RefreshCommand.Execute(null);
            BVM.IsBusy = true;
            lstView1.IsEnabled = true;
        }

        async void ImageButton_Clicked(object sender, EventArgs e)
        {
            await MopupService.Instance.PushAsync(new AS0405(this));
        }

        private async void MenuItem_DEL_Clicked(object sender, EventArgs e)
        {
            // Deleting is ignored while a refresh is running, so the delete doesn't overlap a
            // reload.
            if(lstView1.IsRefreshing == true)
                return;

            var mi = ((MenuItem)sender);
            var t = (AsMessege)mi.BindingContext;
            if (!NetworkCheck.IsInternet())
            {
                await DisplayAlert("警告", "目前網路連線中斷", "確定");
                return;
            }

            pDataSet t_ds = new pDataSet();
            t_ds.ParamAdd("ukey", t.ukey);
            // Sends the message's ukey to the current child's school API.
            var ds = await ASApp.GetPostDataSet_UsedSchUrl(APIJson.getAPIReuslt(t_ds.DsParam), sChild.GetAPIUrl(), "EDD01D1");

            if (ASApp.IsPostSucess(ds, "", false))
            {
                // On success the list is reloaded from the server, not edited locally.
                lstView1.RefreshCommand.Execute(null);
            }
            else
            {
                await DisplayAlert("警告", "執行錯誤", "確定");
                return;
            }
        }
    }
}
