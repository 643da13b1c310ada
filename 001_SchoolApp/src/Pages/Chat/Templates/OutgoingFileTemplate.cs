/*
 * A MAUI list cell that builds its layout from XAML markup.
 */
namespace SchoolApp.Pages.Chat.Templates {
	public partial class OutgoingFileTemplate : global::Microsoft.Maui.Controls.ViewCell {
		public OutgoingFileTemplate () {
			// Loads the markup-defined views into this cell.
			InitializeComponent ();
		}
	}
}
