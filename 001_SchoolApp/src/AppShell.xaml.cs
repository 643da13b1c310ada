/*
 * Shell subclass whose constructor only loads the content defined in its XAML.
 */
using SchoolApp.Base.Session;
using SchoolApp.Pages;
using SchoolApp.Utils;
using SchoolApp.Base.Helpers;

namespace SchoolApp
{
    public partial class AppShell : Shell
    {
        public AppShell()
        {
            InitializeComponent();
        }
    }
}
