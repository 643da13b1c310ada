/*
 * Page deriving from BasePage whose constructor only builds its markup-declared layout.
 */
using SchoolApp.Base.Page;
using SchoolApp.Resx;
using Syncfusion.Maui.Buttons;

namespace SchoolApp.Pages.Users;

public partial class UserNotificationPage : BasePage
{
    public UserNotificationPage()
    {
		InitializeComponent();
    }
}
