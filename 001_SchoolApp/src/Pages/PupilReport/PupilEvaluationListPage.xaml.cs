/*
 * Builds the pupil evaluation list page, giving its list animated selection and sizing it to the
 * page's content height.
 */
using SchoolApp.Base.Controls.ListView;
using SchoolApp.Base.Page;

namespace SchoolApp.Pages.PupilReport;

public partial class PupilEvaluationListPage : BasePage
{
    public PupilEvaluationListPage()
    {
        InitializeComponent();
        // Must follow InitializeComponent, which creates listView from the XAML.
        listView.SelectionController = new AnimationSelectionController(listView);
        
        BaseContentHeightChanged = height => listView.HeightRequest = height;
    }
}
