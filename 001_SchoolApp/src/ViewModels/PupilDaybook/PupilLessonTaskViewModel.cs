/*
 * Shows a pupil's lesson tasks in a list the user can filter by status, school period, discipline
 * and workshop, and sort in one of six orders. When the pupil changes, the whole task data set is
 * fetched once and kept in _PupilLessonTaskData. FilterList then rebuilds Items from that copy
 * without fetching again. Each filter choice is stored as an ID field with a matching display
 * label. The filter popup reads those IDs to mark the current choices, and its callbacks write
 * them back and refilter. Only the sort order is kept in the cache across sessions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using SchoolApp.Base;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Localization;
using SchoolApp.Base.Page;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.Models.PickerModels;
using SchoolApp.Resx;
using SchoolApp.RestService;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;
using Syncfusion.Maui.Scheduler;
using SchoolApp.ViewModels.Popups;
using SchoolApp.Base.Popups;
using Microsoft.Maui.Controls;
using Command = Microsoft.Maui.Controls.Command;

namespace SchoolApp.ViewModels.PupilDaybook
{
    /// <summary>
    /// The ID fields below use -1 to mean "All" (no restriction). The discipline and workshop
    /// pickers also offer -2 for their "does not show" entry.
    /// </summary>
    public class PupilLessonTaskViewModel : BasePupilPageModel
    {
        /// <summary>
        /// The collection bound to the list view. FilterList normally clears and refills it in
        /// place, so the view keeps the same instance.
        /// </summary>
        private ObservableCollection<PupilLessonTask> _Items;

        /// <summary>
        /// Set and then at once reset to null (see the setter), so a tapped row never stays
        /// selected.
        /// </summary>
        private PupilLessonTask _SelectedItem;
        
        /// <summary>
        /// The status to keep. It is matched against each task's Status.GetHashCode(), the same key
        /// the status picker uses for ItemID. It starts at 1 on the first load.
        /// </summary>
        private int _StatusID;
        private string _StatusName;

        private int _DisciplineID;
        private string _DisciplineName;
        
        private int _WorkshopID;
        private string _WorkshopName;

        private int _OrderID;
        private string _OrderName;

        /// <summary>
        /// -1 means no school period is selected, and FilterList then applies no date range.
        /// </summary>
        private int _PeriodID;
        private string _PeriodName;
        
        /// <summary>
        /// Set after the first successful fetch, so later pupil changes keep the user's current
        /// filter choices instead of resetting them to defaults.
        /// </summary>
        private bool IsFiltersInitialized;
        
        /// <summary>
        /// The last fetched task data for the selected pupil, and the only source FilterList reads.
        /// It is null when payment is required or the service returned nothing, and then
        /// OnFilterOpen does nothing.
        /// </summary>
        private PupilLessonTaskData _PupilLessonTaskData;
        
        /// <summary>
        /// Restricts the base page's selector to pupils. FilterList acts only while the selected
        /// filter is of this type.
        /// </summary>
        protected override List<FilterType> FetchTypes
        {
            get
            {
                return new List<FilterType> { FilterType.Pupil };
            }
        }

        public ObservableCollection<PupilLessonTask> Items
        {
            get
            {
                return _Items;
            }
            set
            {
                _Items = value;
                RaisePropertyChanged("Items");
            }
        }

        public PupilLessonTask SelectedItem
        {
            get
            {
                return _SelectedItem;
            }
            // Assigning null re-enters this setter once: it raises the change again and then stops
            // because the value is now null.
            set
            {
                _SelectedItem = value;
                RaisePropertyChanged("SelectedItem");
                
                if (SelectedItem != null)
                {
                    SelectedItem = null;
                    
                }
            }
        }

        /// <summary>
        /// Cache key under which the chosen sort order is saved, so it is restored on the next
        /// first load.
        /// </summary>
        private const string OrderKey = "PupilLessonTaskViewModel_Order";

        public string StatusName
        {
            get
            {
                return _StatusName;
            }
            set
            {
                _StatusName = value;
                RaisePropertyChanged("StatusName");
            }
        }
        
        public string DisciplineName
        {
            get
            {
                return _DisciplineName;
            }
            set
            {
                _DisciplineName = value;
                RaisePropertyChanged("DisciplineName");
            }
        }
        
        public string WorkshopName
        {
            get
            {
                return _WorkshopName;
            }
            set
            {
                _WorkshopName = value;
                RaisePropertyChanged("WorkshopName");
            }
        }
        
        public string OrderName
        {
            get
            {
                return _OrderName;
            }
            set
            {
                _OrderName = value;
                RaisePropertyChanged("OrderName");
            }
        }

        public string PeriodName
        {
            get
            {
                return _PeriodName;
            }
            set
            {
                _PeriodName = value;
                RaisePropertyChanged("PeriodName");
            }
        }
        
        /// <summary>
        /// Items is created before base.Init runs, so a later FilterList fills this collection
        /// instead of replacing it. A single top-menu command is added that opens the filter popup.
        /// </summary>
        public override void Init(object initData)
        {
            Items = new ObservableCollection<PupilLessonTask>();
            
            base.Init(initData);
       
            var commands = new List<TopMenuCommand>();
            
            commands.Add(new TopMenuCommand("\uF0B0", new Command(async () => { await OnFilterOpen(); })));
            
            TopMenuCommands = commands;
        }

        /// <summary>
        /// With payment required, the cached data is dropped so the filter popup and FilterList
        /// have nothing to work on. The list is cleared on later calls so the previous pupil's
        /// tasks do not stay on screen.
        /// </summary>
        protected override async Task onPupilChanged(bool initial)
        {
            if (RequirePayment)
            {
                _PupilLessonTaskData = null;
                if (!initial)
                {
                    Items?.Clear();
                }
                return;
            }
            
            await fetchAndFilterList(initial);
        }
        
        /// <summary>
        /// The service delivers its result through the callback. A null result clears the stored
        /// data, and the list too on non-initial calls, just as in onPupilChanged. Defaults are set
        /// only the first time, then the list is filtered.
        /// </summary>
        private async Task fetchAndFilterList(bool initial)
        {
            await ServiceHelper.GetService<IPupilDaybookService>().GetPupilLessonTask(SelectedFilter.SelectedID, async (pupilLessonTaskData) =>
            {
                if (pupilLessonTaskData == null)
                {
                    _PupilLessonTaskData = null;
                    if (!initial)
                    {
                        Items?.Clear();
                    }
                    return;
                }

                _PupilLessonTaskData = pupilLessonTaskData;

                if (!IsFiltersInitialized)
                {
                    _StatusID = 1;
                    StatusName = ResourceStrings.Status + ": " + ResourceStrings.TaskAvailable;
                    
                    // The default period is the one whose StartDate..EndDate contains today.
                    // Otherwise it is the earliest by StartDate, and -1 when no periods exist. For
                    // example, with periods Sep–Dec and Jan–May and today in March, Jan–May is
                    // chosen. If today falls in no period, Sep–Dec is chosen.
                    var selectedPeriodID = _PupilLessonTaskData?.SchoolPeriodList?.FirstOrDefault(x => x.StartDate <= DateTime.Today && DateTime.Today  <= x.EndDate)?.PeriodID;

                    _PeriodID = selectedPeriodID ?? _PupilLessonTaskData?.SchoolPeriodList?.OrderBy(x => x.StartDate).FirstOrDefault()?.PeriodID ?? -1;
                    PeriodName = ResourceStrings.Period + ": " + (_PeriodID == -1 ? "" : _PupilLessonTaskData?.SchoolPeriodList?.FirstOrDefault(x => x.PeriodID == _PeriodID)
                        .ToName());
            
                    _DisciplineID = -1;
                    DisciplineName = ResourceStrings.Discipline + ": " + ResourceStrings.All;
            
                    _WorkshopID = -1;
                    WorkshopName = LocalizationHelper.Workshop + ": " + ResourceStrings.All;

                    // A saved order from an earlier session wins. Without one, the list shows
                    // tasks up to today, newest first.
                    var cacheOrderID = await CacheManager.Instance.GetCacheValue(OrderKey);
                    _OrderID = cacheOrderID ?? (int)LessonTaskOrder.LessonTaskTodayDesc;
                    OrderName = ResourceStrings.Filter + ": " + GetOrderName((LessonTaskOrder)_OrderID);
                    
                    IsFiltersInitialized = true;
                }
                
                // Runs both on the first load and on every later fetch, so the list always
                // reflects the current filter fields.
                FilterList();
            });
        }
        
        /// <summary>
        /// Builds the visible list in four steps: keep tasks that match status, discipline or
        /// workshop, and period; trim to today for the "today" orders; sort; map to row models. It
        /// does nothing unless a pupil is selected and data has been fetched.
        /// </summary>
        public void FilterList()
        {
            if (SelectedFilter?.SelectedType == FilterType.Pupil)
            {
                if (_PupilLessonTaskData != null)
                {
                    var selectedPeriod = _PupilLessonTaskData?.SchoolPeriodList?.FirstOrDefault(x => x.PeriodID == _PeriodID);
                    
                    var lessonTaskList = _PupilLessonTaskData.LessonTaskList.Where(x =>
                    {
                        // A task passes if its status matches (or status is All). It must also
                        // either be a discipline lesson matching the discipline filter or a
                        // workshop lesson matching the workshop filter. Workshop lessons carry
                        // their workshop ID in DisciplineID, so both filters compare against that
                        // field.
                        if (_StatusID == -1 || x.Status.GetHashCode() == _StatusID)
                        {
                            if (((_DisciplineID == -1 || x.DisciplineID == _DisciplineID) && x.LessonType == LessonType.Discipline) || ((_WorkshopID == -1 || x.DisciplineID == _WorkshopID) && x.LessonType == LessonType.Workshop))
                            {
                                // Both period bounds are inclusive. With no matching period, every
                                // date passes.
                                return selectedPeriod == null || selectedPeriod.StartDate <= x.Day && x.Day <= selectedPeriod.EndDate;
                            }
                        }

                        return false;
                    }).ToList();

                    // Both "today" orders drop tasks dated after today. Tasks up to and including
                    // today stay.
                    if ((LessonTaskOrder)_OrderID == LessonTaskOrder.LessonTaskTodayAsc || (LessonTaskOrder)_OrderID == LessonTaskOrder.LessonTaskTodayDesc)
                    {
                        lessonTaskList = lessonTaskList.Where(x =>
                        {
                            return x.Day <= DateTime.Today;
                        }).ToList();
                    }
                    
                    // The order blocks are exclusive, so exactly one sort, or none, applies. Ties
                    // on the day or deadline are broken by StartTime in the same direction. For
                    // example, two tasks on the same day at 08:30 and 10:00 come out as 08:30,
                    // 10:00 ascending and 10:00, 08:30 descending.
                    if ((LessonTaskOrder)_OrderID == LessonTaskOrder.LessonTaskAllAsc || (LessonTaskOrder)_OrderID == LessonTaskOrder.LessonTaskTodayAsc)
                    {
                        lessonTaskList = lessonTaskList.OrderBy(x => x.Day).ThenBy(x => x.StartTime).ToList();
                    }

                    if ((LessonTaskOrder)_OrderID == LessonTaskOrder.LessonTaskAllDesc || (LessonTaskOrder)_OrderID == LessonTaskOrder.LessonTaskTodayDesc)
                    {
                        lessonTaskList = lessonTaskList.OrderByDescending(x => x.Day).ThenByDescending(x => x.StartTime).ToList();
                    }

                    if ((LessonTaskOrder)_OrderID == LessonTaskOrder.LessonTaskDeadlineDayAsc)
                    {
                        lessonTaskList = lessonTaskList.OrderBy(x => x.DeadlineDay).ThenBy(x => x.StartTime).ToList();
                    }
                    
                    if ((LessonTaskOrder)_OrderID == LessonTaskOrder.LessonTaskDeadlineDayDesc)
                    {
                        lessonTaskList = lessonTaskList.OrderByDescending(x => x.DeadlineDay).ThenByDescending(x => x.StartTime).ToList();
                    }
            
                    // Time joins start and end as hours and minutes, for example 08:30 and 09:15
                    // give "08:30 - 09:15". Only the first test model is kept. The course-info
                    // flag is set by homework files or a course lesson URL. A DeadlineDay of
                    // DateTime.MinValue hides the deadline.
                    var pupilLessonTasks = lessonTaskList.Select(x => new PupilLessonTask
                    {
                        LessonID = x.LessonID,
                        Time = x.StartTime.ToString("hh\\:mm") + " - " + x.EndTime.ToString("hh\\:mm"),
                        DisciplineName = x.DisciplineName,
                        Topic = x.Topic,
                        Test = x.TestModels?.Any()  == true ? SchoolApp.Models.DaybookLessonTestModel.FromModel(x.TestModels.FirstOrDefault()) : null,
                        ItemHomework = TimetableItemHomework.FromModel(x.Homework),
                        IsTest = x.IsTest,
                        Status = x.Status,
                        StatusName =  PupilLessonTask.GetStatusName(x.Status),
                        StatusColor = PupilLessonTask.GetStatusColor(x.Status),
                        HasItemCourseInfo = x.Homework?.Files?.Any() == true || x.Homework?.CourseLesson?.StorageURL != null,
                        Day = x.Day,
                        DeadlineDay = x.DeadlineDay,
                        ShowDeadlineDay = x.DeadlineDay != DateTime.MinValue,
                        StartTime = x.StartTime,
                        EndTime = x.EndTime,
                        Marks = x.Marks,
                        LessonType = x.LessonType
                    }).ToList();
            
                    // Only if Items was never set is a new collection created, which raises its
                    // own change notification. Otherwise the existing instance is cleared and
                    // refilled item by item.
                    if (Items == null)
                    {
                        Items = new ObservableCollection<PupilLessonTask>(pupilLessonTasks);
                        return;
                    }
                    
                    Items.Clear();

                    foreach (var pupilLessonTask in pupilLessonTasks)
                    {
                        Items.Add(pupilLessonTask);
                    }
                }
            } 
        }
        
        /// <summary>
        /// Builds one FilterModel per filter from the current data and the selected IDs, then opens
        /// the filter popup. Each SelectAction callback stores the chosen ID, updates the label and
        /// calls FilterList.
        /// </summary>
        private async Task OnFilterOpen()
        {
            if (_PupilLessonTaskData != null)
            {
                var filters = new List<FilterModel>();

                // Status choices come only from the statuses present in the fetched tasks, ordered
                // by their hash key. "All" (-1) is put in front, so this list is never empty and
                // the status filter is always shown.
                var statusItems = _PupilLessonTaskData.LessonTaskList.GroupBy(x => x.Status).OrderBy(x => x.Key.GetHashCode()).Select(x => new ItemModel()
                {
                    ItemID = x.Key.GetHashCode(),
                    ItemName = PupilLessonTask.GetStatusName(x.Key),
                    FilterType = FilterType.None
                }).ToList();
                
                statusItems.Insert(0,new ItemModel()
                {
                    ItemID = -1,
                    ItemName = ResourceStrings.All,
                    FilterType = FilterType.None
                });
                
                if (statusItems.Any())
                {
                    filters.Add(new FilterModel
                    {
                        FilterName = StatusName,
                        PrefixSelectedName = ResourceStrings.Status,
                        ItemsHeader = ResourceStrings.Statuses,
                        Items = statusItems,
                        SelectedItem = statusItems.FirstOrDefault(x => x.ItemID == _StatusID),
                        SelectAction = applySelectedResult
                    });
                }

                // Periods are listed as received, with no "All" entry. The period filter is left
                // out when the data has no periods.
                var periodItems = _PupilLessonTaskData.SchoolPeriodList?.Select(x => new ItemModel()
                {
                    ItemID = x.PeriodID,
                    ItemName = x.ToName(),
                    FilterType = FilterType.None
                }).ToList() ?? new List<ItemModel>();

                if (periodItems.Any())
                {
                    filters.Add(new FilterModel
                    {
                        FilterName = PeriodName,
                        PrefixSelectedName = ResourceStrings.Period,
                        ItemsHeader = ResourceStrings.SchoolPeriods,
                        Items = periodItems,
                        SelectedItem = periodItems.FirstOrDefault(x => x.ItemID == _PeriodID),
                        SelectAction = applyPeriodSelectedResult
                    });
                }
                
                var disciplineItems = _PupilLessonTaskData.DisciplineList?.Select(x => new ItemModel()
                {
                    ItemID = x.ID,
                    ItemName = x.Name,
                    FilterType = FilterType.None
                }).ToList() ?? new List<ItemModel>();

                // "All" (-1) is always present. "Does not show" (-2) is added only when at least
                // one discipline exists, so an empty discipline list still offers just "All".
                disciplineItems.Insert(0,new ItemModel()
                {
                    ItemID = -1,
                    ItemName = ResourceStrings.All,
                    FilterType = FilterType.None
                });
                
                if (_PupilLessonTaskData.DisciplineList != null && _PupilLessonTaskData.DisciplineList.Any())
                {
                    disciplineItems.Add(new ItemModel()
                    {
                        ItemID = -2,
                        ItemName = ResourceStrings.DoesNotShow,
                        FilterType = FilterType.None
                    });
                }

                if (disciplineItems.Any())
                {
                    filters.Add(new FilterModel
                    {
                        FilterName = DisciplineName,
                        PrefixSelectedName = ResourceStrings.Discipline,
                        ItemsHeader = ResourceStrings.Disciplines,
                        Items = disciplineItems,
                        SelectedItem = disciplineItems.FirstOrDefault(x => x.ItemID == _DisciplineID),
                        SelectAction = applyDisciplineSelectedResult
                    });
                }

                // The workshop filter appears only when the data has workshops. Its list is built
                // like the discipline list, with "All" first and "Does not show" last.
                if (_PupilLessonTaskData.WorkshopList != null && _PupilLessonTaskData.WorkshopList.Any())
                {
                    var workshopItems = _PupilLessonTaskData.WorkshopList.Select(x => new ItemModel()
                    {
                        ItemID = x.ID,
                        ItemName = x.Name,
                        FilterType = FilterType.None
                    }).ToList() ?? new List<ItemModel>();
                    
                    workshopItems.Insert(0,new ItemModel()
                    {
                        ItemID = -1,
                        ItemName = ResourceStrings.All,
                        FilterType = FilterType.None
                    });

                    if (_PupilLessonTaskData.WorkshopList != null && _PupilLessonTaskData.WorkshopList.Any())
                    {
                        workshopItems.Add(new ItemModel()
                        {
                            ItemID = -2,
                            ItemName = ResourceStrings.DoesNotShow,
                            FilterType = FilterType.None
                        });
                    }

                    if (workshopItems.Any())
                    {
                        filters.Add(new FilterModel
                        {
                            FilterName = WorkshopName,
                            PrefixSelectedName = LocalizationHelper.Workshop,
                            ItemsHeader = LocalizationHelper.Workshops,
                            Items = workshopItems,
                            SelectedItem = workshopItems.FirstOrDefault(x => x.ItemID == _WorkshopID),
                            SelectAction = applyWorkshopSelectedResult
                        });
                    }
                }
            
                // The six sort orders are fixed and do not depend on the data. Their ItemIDs use
                // GetHashCode, the same key that _OrderID is compared and cast with.
                var orderItems = new List<ItemModel>()
                {
                    new ItemModel()
                    {
                        ItemID = LessonTaskOrder.LessonTaskAllAsc.GetHashCode(),
                        ItemName = ResourceStrings.LessonTaskAllAsc,
                        FilterType = FilterType.None
                    },
                    new ItemModel()
                    {
                        ItemID =  LessonTaskOrder.LessonTaskAllDesc.GetHashCode(),
                        ItemName = ResourceStrings.LessonTaskAllDesc,
                        FilterType = FilterType.None
                    },
                    new ItemModel()
                    {
                        ItemID = LessonTaskOrder.LessonTaskTodayAsc.GetHashCode(),
                        ItemName = ResourceStrings.LessonTaskTodayAsc,
                        FilterType = FilterType.None
                    },
                    new ItemModel()
                    {
                        ItemID = LessonTaskOrder.LessonTaskTodayDesc.GetHashCode(),
                        ItemName = ResourceStrings.LessonTaskTodayDesc,
                        FilterType = FilterType.None
                    },
                    new ItemModel()
                    {
                        ItemID =  LessonTaskOrder.LessonTaskDeadlineDayAsc.GetHashCode(),
                        ItemName = ResourceStrings.LessonTaskDeadlineDayAsc,
                        FilterType = FilterType.None
                    },
                    new ItemModel()
                    {
                        ItemID = LessonTaskOrder.LessonTaskDeadlineDayDesc.GetHashCode(),
                        ItemName = ResourceStrings.LessonTaskDeadlineDayDesc,
                        FilterType = FilterType.None
                    }
                };

                if (orderItems.Any())
                {
                    filters.Add(new FilterModel
                    {
                        FilterName = OrderName,
                        PrefixSelectedName = ResourceStrings.Filter,
                        ItemsHeader = ResourceStrings.Filter,
                        Items = orderItems,
                        SelectedItem = orderItems.FirstOrDefault(x => x.ItemID == _OrderID),
                        SelectAction = applyOrderSelectedResult
                    });
                }

                await PopupPageNavigation.NavigateAsync(new FilterPopupPage(new FilterViewModel(ResourceStrings.Filter, filters)));
            }
        }

        /// <summary>
        /// Status callback. ID -1 shows the localized "All" label, and any other ID uses the picked
        /// item's name.
        /// </summary>
        private Task applySelectedResult(ItemModel selectedItem)
        {
            _StatusID = selectedItem.ItemID;

            StatusName = ResourceStrings.Status + ": " + (_StatusID == -1 ? ResourceStrings.All : selectedItem.ItemName);
            
            FilterList();
            return Task.CompletedTask;
        }
        
        /// <summary>
        /// Period callback. The label is taken from the matching period in the stored data rather
        /// than from the picked item.
        /// </summary>
        private Task applyPeriodSelectedResult(ItemModel selectedItem)
        {
            _PeriodID = selectedItem.ItemID;

            PeriodName = ResourceStrings.Period + ": " + _PupilLessonTaskData?.SchoolPeriodList?.FirstOrDefault(x => x.PeriodID == _PeriodID)
                .ToName();

            FilterList();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Discipline callback. A positive ID is looked up in the discipline list for its name,
        /// with an empty name if not found. -1 maps to "All", -2 to "Does not show", and any other
        /// value to an empty name.
        /// </summary>
        private Task applyDisciplineSelectedResult(ItemModel selectedItem)
        {
            _DisciplineID =  selectedItem.ItemID;

            var selectedDisciplineName = _DisciplineID > 0 ? _PupilLessonTaskData?.DisciplineList?.FirstOrDefault(x => x.ID == _DisciplineID)?.Name ?? string.Empty : _DisciplineID == -1 ?  ResourceStrings.All : _DisciplineID == -2 ?  ResourceStrings.DoesNotShow : string.Empty;
            
            DisciplineName = ResourceStrings.Discipline + ": " + selectedDisciplineName;
            
            FilterList();
            return Task.CompletedTask;
        }
        
        /// <summary>
        /// Workshop callback. It resolves the label the same way as the discipline callback, using
        /// the workshop list.
        /// </summary>
        private Task applyWorkshopSelectedResult(ItemModel selectedItem)
        {
            _WorkshopID =  selectedItem.ItemID;
            
            var selectedWorkshopName = _WorkshopID > 0 ? _PupilLessonTaskData?.WorkshopList?.FirstOrDefault(x => x.ID == _WorkshopID)?.Name ?? string.Empty : _WorkshopID == -1 ?  ResourceStrings.All: _WorkshopID == -2 ?  ResourceStrings.DoesNotShow : string.Empty;

            WorkshopName = LocalizationHelper.Workshop + ": " + selectedWorkshopName;

            FilterList();
            return Task.CompletedTask;
        }

        /// <summary>
        /// The chosen order is saved to the cache before refiltering, so the next first load in
        /// fetchAndFilterList starts with it.
        /// </summary>
        private async Task applyOrderSelectedResult(ItemModel selectedItem)
        {
            _OrderID =  selectedItem.ItemID;

            await CacheManager.Instance.SetCacheValue(OrderKey, _OrderID);
            
            OrderName = ResourceStrings.Filter + ": " + GetOrderName((LessonTaskOrder)_OrderID);

            FilterList();
        }
        
        /// <summary>
        /// Maps an order to its localized label. LessonTaskTodayDesc has no case of its own and is
        /// covered by the default, as is any value not listed.
        /// </summary>
        private string GetOrderName(LessonTaskOrder order)
        {
            switch (order)
            {
                case LessonTaskOrder.LessonTaskAllAsc:
                    return ResourceStrings.LessonTaskAllAsc;
                case LessonTaskOrder.LessonTaskAllDesc:
                    return ResourceStrings.LessonTaskAllDesc;
                case LessonTaskOrder.LessonTaskTodayAsc:
                    return ResourceStrings.LessonTaskTodayAsc;
                case LessonTaskOrder.LessonTaskDeadlineDayAsc:
                    return ResourceStrings.LessonTaskDeadlineDayAsc;
                case LessonTaskOrder.LessonTaskDeadlineDayDesc:
                    return ResourceStrings.LessonTaskDeadlineDayDesc;
                default:
                    return ResourceStrings.LessonTaskTodayDesc;
            }
        }
    }
}
