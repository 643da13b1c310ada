/*
 * Shows the signed-in user's devices in lstView1, and each row's menu can delete that device or
 * make it the one push-notification device. Both actions return early while the list is refreshing
 * or the network is down. Otherwise they post a DataSet of device data through
 * ASApp.GetPostDataSet and, on success, run the list's RefreshCommand. That command replaces the
 * shared App._APPUser with reloaded data and rebinds the list to it.
 */
using System;
using LanriBex;
using SchoolApp.includes;
using SchoolApp.models;

namespace SchoolApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AS0303 : SchoolApp.controls.AsContentPage
    {
        public AS0303()
        {
            InitializeComponent();
            Title = "裝置";

            lstView1.ItemsSource = App._APPUser.APPDevices;
            lstView1.RefreshCommand = new Command(async () => {
                // Replaces the shared App._APPUser, so any other code reading it afterwards sees
                // the reloaded object.
                App._APPUser = await App._APPUser.ReLoadData();
                // Clearing ItemsSource first makes the list drop its old binding before it gets
                // the reloaded devices.
                lstView1.ItemsSource = null;
                lstView1.ItemsSource = App._APPUser.APPDevices;
                lstView1.IsRefreshing = false;
            });
        }

        private async void MenuItem_DEL_Clicked(object sender, EventArgs e)
        {
            // Taps are ignored during a reload because the bound items are about to be replaced.
            if (lstView1.IsRefreshing) return;

            APPDevice APPDevice = (APPDevice)((MenuItem)sender).BindingContext;

            // Compares this handset's identifier with the row's device_no, so the running device
            // cannot remove itself.
            if (DependencyService.Get<IDeviceID>().GetIdentifier() == APPDevice.device_no)
            {
                await DisplayAlert("警告", "此裝置不可刪除", "確定");
                return;
            }

            if (!NetworkCheck.IsInternet())
            {
                await DisplayAlert("警告", "目前網路連線中斷", "確定");
                return;
            }

            System.Data.DataSet ds = new System.Data.DataSet();
            ds.Tables.Add(APPDevice.GetDataTable());
            
            // The posted DataSet holds the single table built from the chosen device.
            if (ASApp.IsPostSucess(await ASApp.GetPostDataSet(APIJson.getAPIReuslt(ds), "EAB02D1")))
            {
                lstView1.RefreshCommand.Execute(null);
                return;
            }
            await DisplayAlert("警告", "執行錯誤", "確定");
        }

        private async void MenuItem_msgpush_Clicked(object sender, EventArgs e)
        {
            if (lstView1.IsRefreshing) return;
            
            APPDevice item = (APPDevice)((MenuItem)sender).BindingContext;
            
            if (item.msgpush == "1")
            {
                await DisplayAlert("警告", "此裝置已為推播裝置", "確定");
                return;
            }

            if (!NetworkCheck.IsInternet())
            {
                await DisplayAlert("警告", "目前網路連線中斷", "確定");
                return;
            }

            // Builds a table of all the user's devices, not just the chosen one.
            var dt = App._APPUser.GetAPPDevicesDataTable();
            foreach (System.Data.DataRow dr in dt.Rows)
            {
                // Example: rows A "1" and B "0", B chosen: A becomes "0" and B becomes "1", and
                // both rows get 修改欄位 set to 推播.
                if (dr["推播"].ToString() == "1")
                {
                    dr["推播"] = "0";
                    dr["修改欄位"] = "推播";
                }

                if (dr["ukey"].ToString() == item.ukey)
                {
                    dr["推播"] = "1";
                    dr["修改欄位"] = "推播";
                }
            }

            System.Data.DataSet ds = new System.Data.DataSet();
            ds.Tables.Add(dt);

            // Posts every row of the table, but only rows changed above had 修改欄位 set here.
            if (ASApp.IsPostSucess(await ASApp.GetPostDataSet(APIJson.getAPIReuslt(ds), "EAB02U1")))
            {
                lstView1.RefreshCommand.Execute(null);
                return;
            }
            await DisplayAlert("警告", "執行錯誤", "確定");
        }
    }
}
