/*
 * Partial template class whose constructor just loads its markup-defined controls.
 */
using SchoolApp.Pages.Library.Views;

namespace SchoolApp.Pages.Library.Templates;

public partial class AwaitingConfirmationTemplate
{
	public AwaitingConfirmationTemplate()
	{
		InitializeComponent();
	}
}
