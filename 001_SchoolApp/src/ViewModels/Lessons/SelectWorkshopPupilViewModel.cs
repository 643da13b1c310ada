/*
 * Lets the user pick pupils for one workshop timetable entry and submit them in a single request.
 * Init stores the timetable ID and completion callback from SelectWorkshopPupilInitialData. When
 * the view appears, the available pupils are fetched, mapped, sorted and kept in
 * _NotFilteredPupils, while Pupils holds the subset currently shown. Filtering only rebuilds
 * Pupils from that master list; selection lives on the shared row objects, so a pupil hidden by
 * the filter stays selected and is still sent on save.
 */
#nullable enable
using SchoolApp.Base.Helpers;
using SchoolApp.Base.ViewModels;
using SchoolApp.Base.Page;
using SchoolApp.Base.RestService;
using SchoolApp.Resx;
using SchoolApp.RestService;
using SchoolApp.Shared.Models;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Microsoft.Maui.Controls;

namespace SchoolApp.ViewModels.Lessons;

public class SelectWorkshopPupilViewModel : BasePageModel
{
    #region prop

    Action _CompleteAction;
    private int _WorkshopTimetableID;
    /// <summary>
    /// Null until the first load completes, so FilterChanged does nothing before then.
    /// </summary>
    private List<WorkshopPupilModel> _NotFilteredPupils;
    public ObservableCollection<WorkshopPupilModel> Pupils
    {
        get => _Pupils;
        set
        {
            _Pupils = value;
            RaisePropertyChanged(nameof(Pupils));
        }
    }
    ObservableCollection<WorkshopPupilModel> _Pupils;

    public bool AddOnlyOne
    {
        get => _AddOnlyOne;
        set
        {
            _AddOnlyOne = value;
            RaisePropertyChanged(nameof(AddOnlyOne));
        }
    }
    bool _AddOnlyOne;

    public string Filter
    {
        get => _Filter;
        set
        {
            _Filter = value;
            RaisePropertyChanged(nameof(Filter));
            // Runs after _Filter is stored, so the filter reads the new text.
            FilterChanged();
        }
    }
    string _Filter;

    #endregion prop


    #region init

    public override void Init(object? initData = null)
    {
        base.Init(initData);
        // initData must be a SelectWorkshopPupilInitialData; otherwise data is null and the next
        // line throws.
        var data = (initData as SelectWorkshopPupilInitialData)!;
        _CompleteAction = data.CompleteAction;
        _WorkshopTimetableID = data.WorkshopTimetableID;
        // Created here so ViewIsAppearing refills this same bound collection instead of replacing
        // it.
        Pupils = new ObservableCollection<WorkshopPupilModel>();
    }

    public async override void ViewIsAppearing(object sender, EventArgs e)
    {
        base.ViewIsAppearing(sender, e);
        using (new BusyHelper(this, ResourceStrings.Downloading))
        {
            var result = await ServiceHelper.GetService<IPupilService>().GetWorkshopAvailablePupils(_WorkshopTimetableID);
            if (result?.Content is not null)
            {
                // Example: "Anna Nowak" with class "3B" becomes "Anna Nowak [3B]", and sorting
                // uses that decorated name. A missing pupil list gives an empty list.
                _NotFilteredPupils = result.Content?.Pupils?.Select(x => new WorkshopPupilModel
                {
                    AnotherWorkshopName = x.AnotherWorkshopName,
                    IsAvailable = x.IsAvailable,
                    FullName = x.FullName + (!string.IsNullOrEmpty(x.ClassName) ? $" [{x.ClassName}]" : ""),
                    PupilID = x.PupilID,
                }).OrderBy(x => x.FullName)
                .ToList() ?? new List<WorkshopPupilModel>();

                // This runs on every appearance and builds new row objects, so any earlier
                // selections are dropped.
                if (Pupils is null)
                    Pupils = new (_NotFilteredPupils);
                else
                {
                    Pupils.Clear();
                    foreach (var pupil in _NotFilteredPupils)
                        Pupils.Add(pupil);
                }
            }
        }
    }
    #endregion init


    #region command

    /// <summary>
    /// Each read of this property returns a new Command instance.
    /// </summary>
    public ICommand SelectItemCommand =>
        new Command<WorkshopPupilModel>((item) =>
        {
            if (item.IsAvailable)
            {
                item.IsSelected = !item.IsSelected;
            }
            // Checks the full list, so a selected pupil hidden by the filter still keeps Save
            // enabled.
            IsSaveButtonEnabled = _NotFilteredPupils.Any(x => x.IsSelected);
        });

    private void FilterChanged()
    {
        if (_NotFilteredPupils is not null)
        {
            // Both sides are lowercased, so matching ignores case and also hits the class tag:
            // "3b" matches "Anna Nowak [3B]".
            var filteredPupils = _NotFilteredPupils
                .Where(x => x.FullName.ToLower().Contains(Filter.ToLower()))
                .ToList();
            if (Pupils is not null)
            {
                Pupils.Clear();
                foreach (var pupil in filteredPupils)
                    Pupils.Add(pupil);
            }
        }
    }
    #endregion command

    protected async override void OnSave()
    {
        bool result = false;
        using (new BusyHelper(this, ResourceStrings.Downloading))
        {
            var model = new AddPupilToWorkshopModel
            {
                WorkshopTimetableID = _WorkshopTimetableID,
                AddToOneLesson = AddOnlyOne,
                PupilIDs = _NotFilteredPupils.Where(x => x.IsSelected).Select(x => x.PupilID).ToList(),
            };
            var r = await ServiceHelper.GetService<ITimetableItemService>().AddPupilToWorkshop(model);
            // A null response or null content counts as failure, and the page then stays open.
            result = r?.Content ?? false;
        }

        if (result)
        {
            // Save is disabled before the callback runs and the page navigates back.
            IsSaveButtonEnabled = false;
            _CompleteAction?.Invoke();

            await PageNavigation.BackAsync();
        }
    }
}

public class SelectWorkshopPupilInitialData
{
    public int WorkshopTimetableID { get; set; }
    public Action CompleteAction { get; set; }
}
