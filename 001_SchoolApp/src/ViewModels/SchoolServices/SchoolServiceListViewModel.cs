/*
 * Shows the selected pupil's school services in two views, active and past. onPupilChanged,
 * overridden from the pupil page base, fetches the pupil's services through ISchoolServiceService.
 * It turns them into SchoolService models with priced options and keeps the full set in _AllItems.
 * InitializeItems then fills the bound Items collection with the subset that matches FilterType.
 * ChangeFilterTypeCommand switches FilterType and refills Items from _AllItems without fetching
 * again.
 */
using Syncfusion.Maui.Buttons;
using System.Collections.ObjectModel;
using System.Windows.Input;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.RestService;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;
using ServiceHelper = SchoolApp.Base.Helpers.ServiceHelper;

namespace SchoolApp.ViewModels.SchoolServices;

public class SchoolServiceListViewModel : BasePupilPageModel
{
    #region properties

    private ObservableCollection<Models.SchoolService> _Items;

    public ObservableCollection<Models.SchoolService> Items
    {
        get { return _Items; }
        set
        {
            _Items = value;
            RaisePropertyChanged(nameof(Items));
        }
    }

    /// <summary>
    /// Starts on Active, so the first list after a fetch shows only services running today.
    /// </summary>
    private SchoolServiceFilterType _FilterType = SchoolServiceFilterType.Active;

    public SchoolServiceFilterType FilterType
    {
        get { return _FilterType; }
        set
        {
            _FilterType = value;
            RaisePropertyChanged(nameof(FilterType));
        }
    }

    /// <summary>
    /// Holds the unfiltered result of the last fetch; GetSchoolServices derives each view from it,
    /// so switching filters needs no new request.
    /// </summary>
    public List<Models.SchoolService> _AllItems;

    protected override List<FilterType> FetchTypes =>
        new() { Synchronization.FilterType.Pupil };
    #endregion

    #region init
    public override void Init(object initData)
    {
        // Both start empty, so the page binds to an empty collection and GetSchoolServices has a
        // list to filter before the first fetch returns.
        Items = new ObservableCollection<Models.SchoolService>();
        _AllItems = new List<Models.SchoolService>();

        base.Init(initData);
    }
    #endregion

    #region methods

    protected override async Task onPupilChanged(bool initial)
    {
        // When payment is required no services are fetched. On a later pupil change the previous
        // pupil's services are cleared so they are not shown for the new one; on the initial call
        // Items is already empty.
        if (RequirePayment)
        {
            if (!initial)
                Items?.Clear();
        }
        else
        {
            await filterList(initial);
        }
    }

    async Task filterList(bool initial)
    {
        // Only a pupil selection leads to a fetch; for any other selected type the lists keep
        // their current contents.
        if (SelectedFilter.SelectedType == Synchronization.FilterType.Pupil)
        {
            await ServiceHelper.GetService<ISchoolServiceService>().GetSchoolServiceList(SelectedFilter.SelectedID, schoolServiceData =>
            {
                if (schoolServiceData != null)
                {
                    // Read once so every service in this result is judged against the same day.
                    var today = DateTime.Today;

                    _AllItems = schoolServiceData.SchoolServices.Select(x =>
                    {
                        // Each service's options share a key of their own, so picking an option
                        // of one service leaves the other services' options alone.
                        var groupKey = new SfRadioGroupKey();
                        // Both ends are inclusive: a service ending today is still active, and one
                        // that ended yesterday is not.
                        bool isActive = (x.StartDate <= today && today <= x.EndDate);

                        var item = new Models.SchoolService
                        {
                            ID = x.ID,
                            PupilID = SelectedFilter.SelectedID,
                            Name = x.Name,
                            Description = x.Description,
                            SelectedOptionNames = x.Options.Where(a => a.IsSelected).Select(b => b.Name).ToList(),
                            StartDate = x.StartDate,
                            EndDate = x.EndDate,
                            IsSelected = x.Options.Where(c => c.IsSelected).Any(),
                            IsActive = isActive,
                            SelectedOptionIDs = x.Options.Where(d => d.IsSelected).Select(e => e.ID).ToList(),
                        };
                        // Options are assigned after the item exists because each option gets
                        // item.OptionChanged as its callback. An option named Lunch priced 12 with
                        // currency EUR is shown as "Lunch - (12 EUR)".
                        item.Options = x.Options.Select(y => new Models.SchoolServiceOption(item.OptionChanged)
                        {
                            ID = y.ID,
                            Name = y.Name + $" - ({y.Price} {schoolServiceData.Currency})",
                            Description = y.Description,
                            IsSelected = y.IsSelected,
                            SelectionType = x.SelectionType,
                            IsActive = isActive,
                            GroupKey = groupKey
                        }).ToList();

                        return item;
                    }).ToList();

                    InitializeItems();
                }
                else
                {
                    // A null result on a later pupil change clears the visible list rather than
                    // leaving the previous pupil's services; _AllItems keeps its previous
                    // contents.
                    if (!initial)
                        Items?.Clear();
                }
            });
        }
    }

    void OnChangeFilterType(SchoolServiceFilterType type)
    {
        FilterType = type;
        InitializeItems();
    }

    void InitializeItems()
    {
        // The existing collection is refilled in place rather than replaced, so the view bound to
        // it keeps the same instance and only receives change notifications.
        if (Items == null)
            Items = new ObservableCollection<Models.SchoolService>(GetSchoolServices());
        else
        {
            Items.Clear();
            foreach (var item in GetSchoolServices())
            {
                Items.Add(item);
            }
        }
    }

    List<Models.SchoolService> GetSchoolServices()
    {
        var today = DateTime.Today;
        // Active uses the flag computed at fetch time, while Past compares the end date with
        // today. A service that starts after today matches neither, and any other filter value
        // falls back to Past.
        switch (FilterType)
        {
            case SchoolServiceFilterType.Active:
                return _AllItems?.Where(x => x.IsActive)?.ToList() ?? new List<Models.SchoolService>();

            case SchoolServiceFilterType.Past:
            default:
                return _AllItems?.Where(x => x.EndDate < today)?.ToList() ?? new List<Models.SchoolService>();
        }
    }

    #endregion

    #region commands
    public ICommand ChangeFilterTypeCommand
    {
        get => new Command<SchoolServiceFilterType>(OnChangeFilterType);
    }
    #endregion
}
