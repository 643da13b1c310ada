/*
 * Shows the signed-in user's linked identities grouped by role, and lets the user start adding an
 * identity or unbind one. The constructor and the refresh command each build three fixed groups
 * and sort every entry of App._APPUser.APPUser_Children into one by role_name; the refresh command
 * first reloads the user through ReLoadData. Both reset InsertMode to empty, while the add button
 * sets it before pushing AS0603, so the mode travels through the shared App._APPUser. A successful
 * unbind reruns the refresh command to rebuild the list.
 */
using SchoolApp.includes;
using SchoolApp.models;
using System;
using System.Collections.Generic;
using System.Data;
using LanriBex;
using System.Net.Http;

namespace SchoolApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AS0602 : controls.AsContentPage
    {
        String Btn_no = "";

        public AS0602()
        {
            InitializeComponent();

            this.Title = "身份管理";
            App._APPUser.InsertMode = "";

            // The switch below addresses these groups by position 0, 1 and 2, so reordering or
            // adding groups means changing the switch too.
            List<ListViewItemGroup> ListViewItems = new List<ListViewItemGroup>();

            ListViewItems.Add(new ListViewItemGroup { Title = "我是家長", BtnText = "加入學生", BtnPaeam = "0" });
            ListViewItems.Add(new ListViewItemGroup { Title = "我是教師", BtnText = "加入學校", BtnPaeam = "1" });
            ListViewItems.Add(new ListViewItemGroup { Title = "我是學生", BtnText = "加入學校", BtnPaeam = "2" });

            foreach (APPUser_Child item in App._APPUser.APPUser_Children)
            {
                // An entry whose role_name matches none of the three cases keeps -1 and is left
                // out of the list.
                int idex = -1;

                switch (item.role_name)
                {
                    case "家長": idex = 0; break;
                    case "教師": idex = 1; break;
                    case "學生": idex = 2; break;
                }
                if (idex >= 0)
                {
                    ListViewItems[idex].Add(item);
                }
            }
            lstView1.ItemsSource = ListViewItems;

            {
                lstView1.RefreshCommand = new Command(async () =>
                {
                    App._APPUser = await App._APPUser.ReLoadData();
                    App._APPUser.InsertMode = "";

                    lstView1.ItemsSource = null;
                    // If no linked identities remain, a message is sent on App.EVENT_PageAS0101
                    // and the method returns before any list is rebuilt.
                    if (App._APPUser.APPUser_Children.Count == 0)
                    {
                        MessagingCenter.Send<object>(this, App.EVENT_PageAS0101);
                        return;
                    }

                    ListViewItems = new List<ListViewItemGroup>();
                    ListViewItems.Add(new ListViewItemGroup { Title = "我是家長", BtnText = "加入學生", BtnPaeam = "0" });
                    ListViewItems.Add(new ListViewItemGroup { Title = "我是教師", BtnText = "加入學校", BtnPaeam = "1" });
                    ListViewItems.Add(new ListViewItemGroup { Title = "我是學生", BtnText = "加入學校", BtnPaeam = "2" });

                    foreach (APPUser_Child item in App._APPUser.APPUser_Children)
                    {
                        int idex = -1;

                        switch (item.role_name)
                        {
                            case "家長": idex = 0; break;
                            case "教師": idex = 1; break;
                            case "學生": idex = 2; break;
                        }

                        if (idex >= 0)
                        {
                            ListViewItems[idex].Add(item);
                        }
                    }
                    lstView1.ItemsSource = ListViewItems;
                    // Clearing IsRefreshing ends the spinner; Button_Del_Clicked reads this flag
                    // to ignore taps while a reload runs.
                    lstView1.IsRefreshing = false;
                });
            }
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            Button btn = sender as Button;
            // InsertMode is set from the button's CommandParameter before AS0603 is created.
            App._APPUser.InsertMode = btn.CommandParameter.ToString();

            Navigation.PushAsync(new AS0603());
        }

        private async void Button_Del_Clicked(object sender, EventArgs e)
        {
            // Deletes are ignored during a reload, while the children collection may be replaced.
            if (lstView1.IsRefreshing) return;

            Button btn = sender as Button;

            String rs = await DisplayActionSheet("是否解除綁定?", "否", "是");
            if (rs != null && rs == "是")
            {
                foreach (APPUser_Child item in App._APPUser.APPUser_Children)
                {
                    // The button's CommandParameter is matched against each child's ukey; with no
                    // match nothing is posted and no alert appears.
                    if (item.ukey == btn.CommandParameter.ToString())
                    {
                        if (!NetworkCheck.IsInternet())
                        {
                            await DisplayAlert("警告", "目前網路連線中斷", "確定");
                            return;
                        }

                        // The child's row is wrapped in a one-table DataSet and posted under
                        // "EAB02D1"; on success the refresh command reloads the data.
                        if (ASApp.IsPostSucess(await ASApp.GetPostDataSet(APIJson.getAPIReuslt(new DataSet { Tables = { item.GetDataTable() } }), "EAB02D1"), "", false))
                        {
                            lstView1.RefreshCommand.Execute(null);
                            return;
                        }

                        await DisplayAlert("警告", "執行錯誤", "確定");
                        return;
                    }
                }
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the hardware back press as handled, so the page cannot be
            // popped that way.
            return true;
        }

        async void OnAbout()
        {
            var answer = await DisplayAlert("關閉應用", "您將要關閉本應用,確定要關閉嗎？", "關閉", "不關閉");
            if (answer)
            {
                System.Environment.Exit(0);
            }
        }
    }
}
