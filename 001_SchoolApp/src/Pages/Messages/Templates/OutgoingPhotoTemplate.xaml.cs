/*
 * Code-behind for a ViewCell whose layout is declared in XAML.
 */
namespace SchoolApp.Pages.Messages.Templates;

public partial class OutgoingPhotoTemplate : ViewCell
{
	public OutgoingPhotoTemplate()
	{
		// Builds the XAML-declared views, so this must run before they're used.
		InitializeComponent();
	}
}
