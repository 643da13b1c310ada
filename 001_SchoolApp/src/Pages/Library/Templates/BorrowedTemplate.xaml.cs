/*
 * List cell whose constructor loads its visual layout from the paired XAML markup.
 */
namespace SchoolApp.Pages.Library.Templates;

public partial class BorrowedTemplate : ViewCell
{
    public BorrowedTemplate()
    {
        InitializeComponent();
    }
}
