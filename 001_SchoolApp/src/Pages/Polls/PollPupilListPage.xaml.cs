/*
 * After loading the XAML, the page gives the list view an animated selection controller and makes
 * its height track the base content height.
 */
using SchoolApp.Base.Controls.ListView;

namespace SchoolApp.Pages.Polls
{
    public partial class PollPupilListPage
    { 
        public PollPupilListPage()
        {
            InitializeComponent();
            listView.SelectionController = new AnimationSelectionController(listView);

            BaseContentHeightChanged = new Action<double>(height =>
            {
                listView.HeightRequest = height;
            });

        }   
    }
}
