/*
 * Builds the chat list page, giving its list animated selection and sizing it to the base content
 * height.
 */
using SchoolApp.Base.Controls.ListView;
using SchoolApp.Resx;
using Syncfusion.Maui.ListView;

namespace SchoolApp.Pages.Chat;

public partial class ChatListPage
{
    public ChatListPage()
    {
        // Must run first, since it creates the listView used below.
        InitializeComponent();

        listView.SelectionController = new AnimationSelectionController(listView);

        BaseContentHeightChanged = height =>
        {
            listView.HeightRequest = height;
        };
    }
}
