/*
 * A MAUI list cell whose content comes from its paired XAML markup.
 */
using Microsoft.Maui.Controls;

namespace SchoolApp.Pages.Chat.Templates;

public partial class OutgoingVideoTemplate : ViewCell {
    public OutgoingVideoTemplate() {
        // Builds the XAML-defined children; without it the cell stays empty.
        InitializeComponent();
    }
}
