/*
 * Defines a MAUI list cell whose content comes entirely from its paired XAML.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace SchoolApp.Pages.Messages.Templates;

// ReSharper disable once RedundantExtendsListEntry
public partial class IncomingPhotoTemplate : ViewCell {
    /// <summary>
    /// InitializeComponent builds the XAML-declared views.
    /// </summary>
    public IncomingPhotoTemplate() { InitializeComponent(); }
}
