/*
 * A list view cell whose content is defined entirely in XAML.
 */
using Microsoft.Maui.Controls;

namespace SchoolApp.Pages.Chat.Templates;

public partial class OutgoingPhotoTemplate : ViewCell
{
    public OutgoingPhotoTemplate()
    {
        // Builds the XAML-declared children; without this the cell stays empty.
        InitializeComponent();
    }
}
