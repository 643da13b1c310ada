/*
 * Shows a list of messages for one child and lets the user open or delete them. The static factory
 * stores the child, sets the page title to the child's name and runs the list's refresh command.
 * That command posts the child's user_no to the "EDD01R1" endpoint and, if the post succeeds,
 * rebuilds the list from the returned DataSet. Tapping an item pushes its detail page and then
 * refreshes the list. Deleting posts the item's ukey to "EDD01D1" and refreshes the list on
 * success.
 */
using System;
using System.Data;
using LanriBex;
using SchoolApp.controls;
using SchoolApp.models;

namespace SchoolApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AS0402 : AsContentPage
    {
        APPUser_Child sChild;
        BaseViewModel BVM
        {
            get;
            set;
        }
        public AS0402()
        {
            InitializeComponent();

            // The command reads sChild, so it must not run before sChild is assigned. IsRefreshing
            // is cleared whether or not the post succeeds, so the spinner always stops.
            lstView1.RefreshCommand = new Command(async () =>
            {
                pDataSet sendpost = new pDataSet();
                sendpost.ParamAdd("人員序", sChild.user_no);
                DataSet ds = await includes.ASApp.GetPostDataSet_UsedSchUrl(APIJson.getAPIReuslt(sendpost.DsParam), sChild.GetAPIUrl(), "EDD01R1");
                if (includes.ASApp.IsPostSucess(ds, "訊息", false) == true)
                {
                    // The source is set to null first, so the old items are dropped before the new
                    // collection is bound.
                    lstView1.ItemsSource = null;
                    lstView1.ItemsSource = AsMessege.GetAsMessegeFromDataSet(ds);

                }
                lstView1.IsRefreshing = false;
            });
            //是否在忙碌
            this.BVM = new BaseViewModel();
            this.BindingContext = BVM;

        }

        /// <summary>
        /// Use this factory instead of the constructor, because it sets sChild before the first
        /// refresh runs. It is synchronous and returns without waiting for that refresh to finish.
        /// </summary>
        public static AS0402 AS0402Async(APPUser_Child sChild)
        {
            AS0402 AS0402 = new AS0402()
            {
                sChild = sChild,
                Title = sChild.name,

            };
            AS0402.lstView1.RefreshCommand.Execute(null);
            return AS0402;
        }

        async void LstView1_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            BVM.IsBusy = true;
            // Disabling the list stops a second tap from pushing another detail page while
            // navigation is in progress.
            lstView1.IsEnabled = false;

            AsMessege Nitem = (AsMessege)e.Item;
            await Navigation.PushAsync(await AS0403.AS0403Async(Nitem, sChild));
            // PushAsync completes once the page has been pushed, so this refresh starts right
            // after navigation, not when the user comes back.
            lstView1.RefreshCommand.Execute(null);
            BVM.IsBusy = false;
            lstView1.IsEnabled = true;

        }
        async void MenuItem_DEL_Clicked(object sender, EventArgs e)
        {
            // Delete requests are ignored while a reload is running.
            if (lstView1.IsRefreshing == true)
            {
                return;
            }
            AsMessege Nitem = (AsMessege)((MenuItem)sender).BindingContext;
            if (!includes.NetworkCheck.IsInternet())
            {
                await DisplayAlert("警告", "目前網路連線中斷", "確定");
                return;
            }

            pDataSet sendpost = new pDataSet();
            sendpost.ParamAdd("ukey", Nitem.ukey);
            DataSet ds = await includes.ASApp.GetPostDataSet_UsedSchUrl(APIJson.getAPIReuslt(sendpost.DsParam), sChild.GetAPIUrl(), "EDD01D1");
            // On failure only an alert is shown, and the list keeps its current items.
            if (includes.ASApp.IsPostSucess(ds, "", false) == true)
            {
                lstView1.RefreshCommand.Execute(null);


            }
            else
            {
                await DisplayAlert("警告", "執行錯誤", "確定");
            }
        }
    }
}
