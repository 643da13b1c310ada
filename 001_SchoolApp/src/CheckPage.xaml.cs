/*
 * Shows a message page with an exit button and a restart button, and restart sends
 * App.EVENT_AppStar through MessagingCenter. When built with a message while App.Index is below 3,
 * it shows a checking text instead, increments App.Index, and fires the restart itself after three
 * seconds.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Net.Http;
using SchoolApp.models;
using Newtonsoft.Json;
using Mopups.Services;
using static System.Net.Mime.MediaTypeNames;

namespace SchoolApp
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CheckPage : ContentPage
	{
		BaseViewModel BVM { get; set; }

		public CheckPage()
		{
			InitializeComponent();
		}

		public CheckPage(string Msg)
		{
			InitializeComponent();

			//顯示訊息
			Label1.Text = Msg;

			BVM = new BaseViewModel();

			BindingContext = BVM;
			
			// Each automatic retry increments App.Index, so starting from 0, three retries run
			// before Msg stays visible.
			if(App.Index < 3)
			{
				Label1.Text = "確認中...";
				App.Index++;
				// The delay continuation runs off the UI thread, so the restart is sent back to
				// the main thread.
				Task.Delay(3000).ContinueWith(t =>
					Device.BeginInvokeOnMainThread(() => Button_Restar(null,null)));
			}
		}




		private void Button_Clicked(object sender, EventArgs e)
		{
			DependencyService.Get<models.IAppExit>().Exit();
		}

		private void Button_Restar(object sender, EventArgs e)
		{
			// A null sender means an automatic retry; only a real tap sets busy and disables the
			// button against repeat taps.
			if(sender != null)
			{
				BVM.IsBusy = true;
				( (Button)sender ).IsEnabled = false ;
			}
			
			MessagingCenter.Send<object>(this, App.EVENT_AppStar);//重新啟動App
		}
	}
}
