using SchoolApp.Base.Page;

namespace SchoolApp.Pages.Lessons;

public partial class LessonHomeworkAnswerPage : BasePage
{
    #region Constructors

    #endregion
}
