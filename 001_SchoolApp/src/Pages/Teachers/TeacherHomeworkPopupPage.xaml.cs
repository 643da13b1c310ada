using SchoolApp.Base.Popups;
using SchoolApp.Models;

namespace SchoolApp.Pages.Teachers;

/// <summary>
/// Popup where a teacher reads a pupil's homework answer, marks it reviewed, gives a mark with a
/// comment and saves; the list reloads when the popup closes.
/// </summary>
public partial class TeacherHomeworkPopupPage : BasePopupPage
{
    public TeacherHomeworkPopupPage(TeacherHomework homework)
    {
        InitializeComponent();
        BindingContext = homework;
    }
}
