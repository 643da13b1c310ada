/*
 * Page code-behind that sizes its list view to the base content height.
 */
using SchoolApp.Base.Page;

namespace SchoolApp.Pages.Pupils
{
    public partial class PupilClassPage : BasePage
    {
        public PupilClassPage()
        {
            InitializeComponent();

            // Each reported height becomes the list view's requested height.
            BaseContentHeightChanged = (height) => listView.HeightRequest = height;
        }
    }
}
