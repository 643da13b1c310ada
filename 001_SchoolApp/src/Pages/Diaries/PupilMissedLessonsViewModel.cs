using SchoolApp.Models;
using System.Collections.Generic;

namespace SchoolApp.Pages.Diaries
{
    /// <summary>
    /// Holds the missed lessons of one subject (day and topic) for the missed-lessons popup.
    /// </summary>
    public class PupilMissedLessonsViewModel : Base.ViewModels.PropertyChangedBase
    {
        public PupilMissedLessonsViewModel(List<PupilDisciplineDiaryMark> models)
        {
            Models = models;
        }

        List<PupilDisciplineDiaryMark> _Models;
        public List<PupilDisciplineDiaryMark> Models
        {
            get { return _Models; }
            set { SetField(ref _Models, value); }
        }
    }
}
