/*
 * A ViewCell whose content is built entirely from its paired XAML markup.
 */
using Microsoft.Maui.Controls;

namespace SchoolApp.Pages.Messages.Templates
{
    public partial class IncomingVideoTemplate : ViewCell
    {
        public IncomingVideoTemplate()
        {
            InitializeComponent();
        }
    }
}
