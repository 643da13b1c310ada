/*
 * Holds a pupil's diary marks and exposes a subset for binding, filtered by a selectable mark
 * type. The setter of SelectedMarkType recomputes Models, and a synthetic "All" entry shows every
 * mark; without mark types, Models is just the full list.
 */
using Newtonsoft.Json;
using SchoolApp.Models;
using SchoolApp.Resx;
using SchoolApp.Shared.Models;
using Acr.UserDialogs;
using System.Collections.Generic;
using System.Linq;
using Syncfusion.Maui.DataSource;
using Syncfusion.Maui.Scheduler;
using Microsoft.Maui.Controls;

namespace SchoolApp.Pages.Diaries

{
    public class PupilMarkViewModel : Base.ViewModels.PropertyChangedBase
    {
        List<PupilDisciplineDiaryMark> _AllModels;
        public PupilMarkViewModel(List<PupilDisciplineDiaryMark> models, List<MarkTypeModel> markTypes = null)
        {
            _AllModels = models;

            if (markTypes != null && markTypes.Any())
            {
                // Default types come first, because true sorts before false in descending order,
                // then the rest are sorted by name.
                var markTypesModels = markTypes.OrderByDescending(x => x.IsDefault).ThenBy(x => x.Name).ToList();
                // ID -1 is the value the SelectedMarkType setter treats as "no filter".
                markTypesModels.Insert(0, new MarkTypeModel() { ID = -1, Name = ResourceStrings.All }); 
                MarkTypes = markTypesModels;
                // Assigning through the property runs its setter, which fills Models.
                SelectedMarkType = MarkTypes[0];
            }
            else
                Models = _AllModels;
        }

        List<MarkTypeModel> _MarkTypes;
        public List<MarkTypeModel> MarkTypes
        {
            get { return _MarkTypes; }
            set { SetField(ref _MarkTypes, value); }
        }

        MarkTypeModel _SelectedMarkType;
        public MarkTypeModel SelectedMarkType
        {
            get { return _SelectedMarkType; }
            set
            {
                // A null selection leaves Models at its last value.
                SetField(ref _SelectedMarkType, value);
                if (value != null)
                {
                    // The "All" case reuses the _AllModels list itself, while any other type
                    // builds a new filtered list.
                    if (value.ID == -1)
                        Models = _AllModels;
                    else
                        Models = _AllModels.Where(x => x.MarkTypeID == value.ID).ToList();
                }
            }
        }

        List<PupilDisciplineDiaryMark> _Models;
        public List<PupilDisciplineDiaryMark> Models
        {
            get { return _Models; }
            set { SetField(ref _Models, value); }
        }

    }
}
