/*
 * Code-behind for a list-view cell whose layout is defined in its XAML markup.
 */
namespace SchoolApp.Pages.Messages.Templates;

public partial class OutgoingVideoTemplate : ViewCell
{
    public OutgoingVideoTemplate()
    {
        InitializeComponent();
    }
}
