/*
 * Code-behind for a BasePage-derived page whose constructor only loads the layout declared in its
 * XAML.
 */
#pragma warning disable CS0105
using SchoolApp.Base.Page;
using SchoolApp.Resx;
using Syncfusion.Maui.ListView;
using Syncfusion.Maui.ListView.Helpers;
using Syncfusion.Maui.TabView;

#pragma warning restore CS0105

namespace SchoolApp.Pages.Users;

public partial class ConnectUsersPage : BasePage
{
    public ConnectUsersPage()
    {
        // Builds the controls declared in the matching XAML file.
        InitializeComponent();
    }
}
