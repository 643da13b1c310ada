/*
 * A list cell whose content is defined entirely in its paired XAML.
 */
using Microsoft.Maui.Controls;
using SchoolApp.Pages.Library.Views;

namespace SchoolApp.Pages.Library.Templates;

public partial class AvailableTemplate : ViewCell
{
	public AvailableTemplate()
	{
		// Builds the XAML-declared content, so named elements exist only after this call.
		InitializeComponent();
	}
}
