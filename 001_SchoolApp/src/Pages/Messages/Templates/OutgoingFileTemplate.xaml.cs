/*
 * Code-behind for a MAUI list cell whose layout comes from compiled XAML.
 */
using Microsoft.Maui.Controls.Xaml;

namespace SchoolApp.Pages.Messages.Templates;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class OutgoingFileTemplate : ViewCell
{
    public OutgoingFileTemplate()
    {
        // Builds the cell's controls from that XAML.
        InitializeComponent();
    }
}
