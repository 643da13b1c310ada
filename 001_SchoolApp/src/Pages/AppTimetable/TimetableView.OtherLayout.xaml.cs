using SchoolApp.Base.Page;
using SchoolApp.Base.ViewModel;

namespace SchoolApp.Pages.AppTimetable;

/// <summary>
/// Представление для страницы "Расписание"
/// </summary>
public partial class TimetableView : BaseView
{
    #region -- Методы - переопределения --

    /// <summary>
    /// Отображается ли пустой контент, когда отсутствуют отзывы в представлении
    /// </summary>
    protected override bool HasEmptyContent => true;

    #endregion
}
