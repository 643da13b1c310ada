/*
 * Builds a settings-style list whose taps either open another page or reset the signed-in state.
 * Each item with a target type is created on tap and pushed onto the navigation stack. An item
 * without one replaces the user, deletes the file at the app path and broadcasts the start-page
 * event.
 */
using SchoolApp.controls;
using SchoolApp.includes;
using SchoolApp.models;
using System;
using System.Collections.Generic;
using System.IO;

namespace SchoolApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AS0301 : AsContentPage
    {
        public AS0301()
        {
            InitializeComponent();

            this.Title = "管理";

            var items = new List<ListViewItem>
            {
                new ListViewItem
                {
                    Title = "身份管理",
                    TargetType = typeof(AS0602)
                }
                ,
                new ListViewItem
                {
                    Title = "關於",
                    TargetType = typeof(AS0304)
                }
            };

            lstView1.ItemsSource = items;
        }

        private async void LstView1_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var item = e.Item as ListViewItem;

            if (item.TargetType != null)
            {
                // The target type needs a public parameterless constructor and must derive from
                // Page, or creation or the cast throws.
                await Navigation.PushAsync((Page)Activator.CreateInstance(item.TargetType));
            }
            else
            {
                // The user is replaced before the stored file is deleted and the event is sent.
                App._APPUser = new APPUser();
                string path = ASApp.GetPath();
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                MessagingCenter.Send<object>(this, App.EVENT_StartPage);
            }
        }
    }
}
