/*
 * Scales the message-send page's controls to the device: after the XAML layout is built, every
 * margin, padding and height set here derives from one unit, a fifteenth of the screen width.
 */
namespace SchoolApp.Pages.Messages {
	[global::Microsoft.Maui.Controls.Xaml.XamlCompilationAttribute (global::Microsoft.Maui.Controls.Xaml.XamlCompilationOptions.Compile)]
	public partial class MessageSendPage : global::SchoolApp.Base.Page.BasePage {

		public MessageSendPage()
		{
			// Must run first, because it creates the named controls used below.
			this.InitializeComponent();
			
			// For example, a width of 390 gives a unit of 26.
			var ScreenMargin = App.ScreenWidth / 15;
			// Панель вибору імені користувача
			UserStackPanel.Margin = new Thickness(ScreenMargin, ScreenMargin / 4, ScreenMargin, ScreenMargin / 4);
			// Панель з редактором повідомлення
			editorNotes.Margin = new Thickness(ScreenMargin, ScreenMargin / 4, ScreenMargin, ScreenMargin / 4);
			editorNotes.Padding = new Thickness(ScreenMargin / 4);
			// Eight units, so 208 at a unit of 26.
			editorNotes.HeightRequest = ScreenMargin * 8;
			labelNotes.Margin = new Thickness(ScreenMargin, 0, ScreenMargin, 0);
			// Кнопка
			SendButton.Margin = new Thickness (ScreenMargin, ScreenMargin / 2, ScreenMargin, ScreenMargin);
			// Two units, so 52 at a unit of 26.
			SendButton.HeightRequest = ScreenMargin * 2;
		}
	}
}
