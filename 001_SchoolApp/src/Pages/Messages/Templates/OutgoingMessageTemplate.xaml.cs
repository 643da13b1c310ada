/*
 * A list cell whose layout is defined in compiled XAML and loaded when it is constructed.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace SchoolApp.Pages.Messages.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OutgoingMessageTemplate : ViewCell
	{
		public OutgoingMessageTemplate ()
		{
			// Builds the views from the paired XAML; without this call the cell has no content.
			InitializeComponent ();
		}
	}
}
