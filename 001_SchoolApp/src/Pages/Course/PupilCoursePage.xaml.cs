/*
 * Page code-behind whose constructor only loads the components defined in its XAML markup.
 */
namespace SchoolApp.Pages.Course;

public partial class PupilCoursePage : Base.Page.BasePage
{
	public PupilCoursePage()
	{
        InitializeComponent();
	}
}
