/*
 * Shows the signed-in user's children in a pull-to-refresh list. Refreshing reloads the user from
 * the server and rebinds the list. A delete menu item wraps the child's row in a DataSet, posts it
 * through the API, and runs the same refresh on success.
 */
using LanriBex;
using SchoolApp.includes;
using SchoolApp.models;
using System;
using System.Data;

namespace SchoolApp
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AS0302 : controls.AsContentPage
	{
		public AS0302()
		{
			InitializeComponent();
			Title = "身份";
			lstView1.BackgroundColor = Colors.Transparent;
			lstView1.ItemsSource = App._APPUser.APPUser_Children;
			lstView1.RefreshCommand = new Command(async () =>
			{
				App._APPUser = await App._APPUser.ReLoadData();
				// Clearing the source first makes the list rebind even if the reloaded user holds
				// the same collection.
				lstView1.ItemsSource = null;
				lstView1.ItemsSource = App._APPUser.APPUser_Children;
				lstView1.IsRefreshing = false;
			});
		}



		async void MenuItem_DEL_Clicked(object sender, EventArgs e)
		{
			// Deletes are ignored while a reload is still running.
			if (this.lstView1.IsRefreshing) return;
			APPUser_Child _APPUser_Child = (APPUser_Child)((MenuItem)sender).BindingContext;

			if (!NetworkCheck.IsInternet())
			{
				await DisplayAlert("警告", "目前網路連線中斷", "確定");
				return;
			}

			DataSet _backup = new DataSet();
			_backup.Tables.Add(_APPUser_Child.GetDataTable());
			var strAPI = LanriBex.APIJson.getAPIReuslt(_backup);
			if (ASApp.IsPostSucess(await ASApp.GetPostDataSet(strAPI, "EAB02D1"), "", false))
			{
				// Reuses the refresh command so the list reloads from the server.
				lstView1.RefreshCommand.Execute(null);
			}
			else
			{
				await DisplayAlert("警告", "執行錯誤", "確定");
			}
		}
	}
}
