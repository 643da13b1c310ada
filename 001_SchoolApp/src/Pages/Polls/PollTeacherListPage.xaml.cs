/*
 * Sets up a page whose list view uses an animated selection controller and takes the base page's
 * content height as its requested height.
 */
using SchoolApp.Base.Controls.ListView;
using SchoolApp.Base.Page;
using SchoolApp.Resx;
using Syncfusion.Maui.ListView;
using Page = SchoolApp.Base.Page.BasePage;

namespace SchoolApp.Pages.Polls;

public partial class PollTeacherListPage : Page
{
    public PollTeacherListPage()
    {
        InitializeComponent();
        // Must follow InitializeComponent, which creates listView from the XAML.
        listView.SelectionController = new AnimationSelectionController(listView);
        BaseContentHeightChanged = height => listView.HeightRequest = height;
    }
}
