/*
 * A XAML page built on BasePage whose constructor only loads its markup.
 */
using SchoolApp.Base.Page;

namespace SchoolApp.Pages.Lessons
{
	public partial class TimetableItemPage : BasePage
    {
        public TimetableItemPage()
        {
			InitializeComponent();
		}
	}
}
