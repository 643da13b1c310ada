/*
 * A list cell whose layout is declared in its XAML markup, with no extra behaviour in code.
 */
using System.CodeDom.Compiler;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using SchoolApp.Base.Controls;
using SchoolApp.Base.Icons;
using SchoolApp.Pages.Chat.ReplyView;

namespace SchoolApp.Pages.Chat.Templates
{
    public partial class OutgoingMessageTemplate : ViewCell
    {
        public OutgoingMessageTemplate()
        {
            // Builds the child views declared in the XAML; without this call the cell would show
            // nothing.
            InitializeComponent();
        }
    }
}
