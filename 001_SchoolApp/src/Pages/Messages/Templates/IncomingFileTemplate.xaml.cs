/*
 * A list cell whose constructor only builds the layout declared in its paired XAML markup.
 */
using SchoolApp.Base.Controls;

namespace SchoolApp.Pages.Messages.Templates
{
    public partial class IncomingFileTemplate : ViewCell
    {
        public IncomingFileTemplate()
        {
            InitializeComponent();
        }
    }
}
