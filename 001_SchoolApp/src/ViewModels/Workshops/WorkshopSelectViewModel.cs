/*
 * Loads the selected pupil's workshop choices, grouped by weekday and time slot, into Items and
 * sends the pupil's edits back to the workshop service. A pupil change or a successful save
 * triggers a reload through fetchAndFilterList. The reload is skipped when payment is required.
 * Each workshop row reports edits through OnChanged, which enables the save button. OnSave sends
 * only the workshops listed in their slot's ChangedWorkshopTimeTables.
 */
using SchoolApp.Base.ViewModels;
using SchoolApp.Base.Helpers;
using SchoolApp.Resx;
using SchoolApp.RestService;
using SchoolApp.Synchronization;
using SchoolApp.Models;
using Acr.UserDialogs;
using System.Collections.ObjectModel;
using SchoolApp.Shared.Models;


namespace SchoolApp.ViewModels.Workshops
{
    internal class WorkshopSelectViewModel : BasePupilPageModel
    {
        private ObservableCollection<WorkshopSelect> _Items;
        public ObservableCollection<WorkshopSelect> Items
        {
            get
            {
                return _Items;
            }
            set
            {
                _Items = value;
                RaisePropertyChanged(nameof(Items));
            }
        }

        /// <summary>
        /// Comes from the server response, and is copied into every workshop row when the list is
        /// built. Changing it later does not update rows already built.
        /// </summary>
        private bool _IsEditable;
        public bool IsEditable
        {
            get => _IsEditable;
            set
            {
                _IsEditable = value;
                RaisePropertyChanged(nameof(IsEditable));
            }
        }


        /// <summary>
        /// This page only uses the pupil filter.
        /// </summary>
        protected override List<FilterType> FetchTypes => new List<FilterType> { FilterType.Pupil, };

        /// <summary>
        /// The empty collection and the editable flag are set before base.Init, so bindings already
        /// have values before any pupil load runs.
        /// </summary>
        public override void Init(object initData)
        {
            IsEditable = true;
            Items = new ObservableCollection<WorkshopSelect>();
            base.Init(initData);
        }

        protected override Task onPupilFetched()
        {
            return Task.CompletedTask;
        }
        /// <summary>
        /// Saving is disabled on every pupil change until a row reports an edit. When payment is
        /// required nothing is fetched, and the old list is cleared except on the initial load.
        /// </summary>
        protected override async Task onPupilChanged(bool initial = false)
        {
            IsSaveButtonEnabled = false;
            if (RequirePayment)
            {
                if (!initial)
                {
                    Items?.Clear();
                }
                return;
            }

            await fetchAndFilterList(initial);
        }

        private async Task fetchAndFilterList(bool initial)
        {
            await ServiceHelper.GetService<IWorkshopService>().GetWorkshopSelectList(SelectedFilter.SelectedID, (x) =>
            {
                if (x != null)
                {
                    IsEditable = x.IsEditable;
                    // Slots are sorted by weekday, then start, then end time, and the workshops in
                    // each slot by name. AvailablePlaces is the maximum minus the taken places, so
                    // 20 maximum and 12 taken gives 8.
                    var list = x.WorkshopSelects.OrderBy(x => x.DayOfWeek).ThenBy(x => x.StartTime).ThenBy(x => x.EndTime).Select((x) =>
                    {
                        return new WorkshopSelect
                        {
                            DayOfWeek = DatetimeHelper.GetDayOfWeekName(x.DayOfWeek),
                            Time = (DatetimeHelper.ToTimeString(x.StartTime) + " - " + DatetimeHelper.ToTimeString(x.EndTime)),
                            Workshops = x.Workshops.OrderBy(x => x.WorkshopName).Select((w) => new WorkshopSelectWorkshop
                            {
                                AvailablePlaces = w.MaximumPlaces - w.TakenPlaces,
                                IsSelected = w.IsSelected,
                                WorkshopName = w.WorkshopName,
                                WorkshopTimeTableID = w.WorkshopTimeTableID,
                                IsEditable = this.IsEditable,
                                Description = w.Description,
                            }).ToList()
                        };
                    }).ToList();
                    // Change tracking is switched on only after Parent and the initial values are
                    // set. Each row's OnChanged enables the save button.
                    list.ForEach(x =>
                    {
                        x.Workshops.ForEach(w =>
                        {
                            w.Parent = x;
                            w.TrackChanges = true;
                            w.OnChanged = () => { IsSaveButtonEnabled = true; };
                        });
                    });

                    // An existing collection is cleared and refilled rather than replaced, so
                    // views bound to that instance get Clear/Add notifications.
                    if (Items == null)
                    {
                        Items = new ObservableCollection<WorkshopSelect>(list);
                    }
                    else
                    {
                        Items.Clear();
                        foreach (var item in list)
                        {
                            Items.Add(item);
                        }
                    }
                }
                else if (!initial)
                {
                    // A null response keeps the initial (empty) list but clears stale data on
                    // later loads.
                    Items?.Clear();
                }
            });
        }
        /// <summary>
        /// Blocks a second save while one is still in progress.
        /// </summary>
        bool _IsSending = false;

        protected override async void OnSave()
        {
            if (_IsSending)
            {
                return;
            }

            using (UserDialogs.Instance.Loading(ResourceStrings.Saving, null, null, true, MaskType.Black))
            {
                _IsSending = true;
                IsSaveButtonEnabled = false;
                // Only workshops whose timetable ID appears in their slot's
                // ChangedWorkshopTimeTables are sent, with their current IsSelected value.
                var data = new WorkshopSelectSaveData
                {
                    PupilID = SelectedFilter.SelectedID,
                    Models = this.Items.SelectMany(x => x.Workshops.Where(w => x.ChangedWorkshopTimeTables.Contains(w.WorkshopTimeTableID)))
                        .Select(x => new WorkshopSelectSaveModel
                        {
                            IsSelected = x.IsSelected,
                            WorkshopTimeTableID = x.WorkshopTimeTableID,
                        }).ToList()
                };
                var response = await ServiceHelper.GetService<IWorkshopService>().SaveWorkshopSelectList(data);
                // The list is reloaded only when the service confirms the save. This refreshes
                // editability and place counts.
                if (response?.Content == true)
                {
                    await fetchAndFilterList(false);
                }
                _IsSending = false;
            }
        }
    }
}
