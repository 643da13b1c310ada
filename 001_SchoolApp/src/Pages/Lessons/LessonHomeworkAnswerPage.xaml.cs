/*
 * Code-behind page whose constructor only loads its markup-defined layout.
 */
using SchoolApp.Base.Page;
namespace SchoolApp.Pages.Lessons;

public partial class LessonHomeworkAnswerPage : BasePage
{
    public LessonHomeworkAnswerPage()
    {
        InitializeComponent();
    }
}
