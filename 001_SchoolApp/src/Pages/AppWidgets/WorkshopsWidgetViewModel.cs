/*
 * Feeds the workshops list of a calendar widget. WidgetDataUpdated receives each fetched batch
 * together with the active filter and date. It keeps only non-camp workshop items, sorts them by
 * start time, optionally caps their number, refreshes Items, and updates HasItems and the
 * empty-state text. The filter it stores is reused when the user taps an item. Depending on the
 * current user's rights, a tap opens either an edit page or a read-only detail page, and
 * SeeAllCommand opens the workshop selection page.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using SchoolApp.Base.Localization;
using SchoolApp.Base.Page;
using SchoolApp.Base.RestService;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.Pages.AppCalendarWidget;
using SchoolApp.Pages.Lessons;
using SchoolApp.Pages.Workshops;
using SchoolApp.Resx;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;
using SchoolApp.ViewModels.Lessons;
using TimetableItemViewModel = SchoolApp.ViewModels.Lessons.TimetableItemViewModel;

namespace SchoolApp.Pages.AppWidgets
{
    public class WorkshopsWidgetViewModel : PropertyChangedBase, ICalendarWidgetView
    {
        /// <summary>
        /// Holds the filter from the most recent WidgetDataUpdated call. It is null until the first
        /// call, and while it is null, selecting an item does nothing.
        /// </summary>
        SelectedFilter _SelectedFilter;

        ObservableCollection<Timetable> _Items;
        public ObservableCollection<Timetable> Items
        {
            get { return _Items; }
            set { SetField(ref _Items, value); }
        }

        bool _HasItems;
        public bool HasItems
        {
            get { return _HasItems; }
            set { SetField(ref _HasItems, value); }
        }

        string _NoItemsText;
        public string NoItemsText
        {
            get { return _NoItemsText; }
            set { SetField(ref _NoItemsText, value); }
        }   

        public ICommand SelectItemCommand
        {
            get
            { 
                return new Command<Timetable>(async (item) =>
                {
                    await SelectTimetable(item);
                });
            }
        }

        public ICommand SeeAllCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await PageNavigation.NavigateAsync(new WorkshopSelectPage());
                });
            }
        }

        async Task SelectTimetable(Timetable item)
        {
            if (item != null && _SelectedFilter != null)
            {
                if (AccountManager.Instance?.CurrentUser?.UserRights != null)
                {
                    // Editing needs the SetCourse right and a teacher filter. A user with
                    // SetCourse who is viewing a pupil falls through to the read-only branch if
                    // they also hold ViewCourses.
                    if (AccountManager.Instance.CurrentUser.UserRights.Contains(Right.SetCourse) && _SelectedFilter.SelectedType == FilterType.Teacher)
                    {
                        // The edit page is opened only when VerifyConnection returns true.
                        if (RestServiceClient.VerifyConnection(ConnectionMissingAction.ConnectionMessage, true, "TimetableItemView"))
                        {
                            await PageNavigation.NavigateAsync<TimetableItemEditViewModel, TimetableItemEditPage>(new TimetableItemEditInitData()
                            {
                                TimetableItem = new TimetableItem()
                                {
                                    Id = item.Id,
                                    ItemName = item.Name,
                                    Type = TimetableType.Workshop
                                },
                                StartTime = item.StartTime,
                                EndTime = item.EndTime,
                            });
                        }
                    }
                    else if (AccountManager.Instance.CurrentUser.UserRights.Contains(Right.ViewCourses))
                    {
                        // A pupil id is passed only for a pupil filter; any other filter type
                        // sends 0.
                        var pupilId = _SelectedFilter.SelectedType == FilterType.Pupil ? _SelectedFilter.SelectedID : 0;
                        await PageNavigation.NavigateAsync<TimetableItemViewModel, TimetableItemPage>(new TimetableItemViewModelInitData()
                        {
                            TimetableItem = new TimetableItemView()
                            {
                                Id = item.Id,
                                ItemName = item.Name,
                                Type = TimetableType.Workshop,
                                Day = item.Date,
                                StartTime = item.StartTime,
                                EndTime = item.EndTime
                            },
                            PupilID = pupilId
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Sets the maximum number of items shown; zero or a negative value means there is no cap.
        /// </summary>
        public int VisibleAmount { get; set; }

        /// <summary>
        /// Returns whether any items are held. Batches of other fetch types only replace the stored
        /// filter and recompute HasItems from the existing Items.
        /// </summary>
        public bool WidgetDataUpdated(CalendarWidgetFetchType type, CalendarWidgetData widgetData, SelectedFilter filter, DateTime date)
        {
            _SelectedFilter = filter;

            if (type == CalendarWidgetFetchType.TimetableItems)
            {
                var items = widgetData.TimetableItems.Where(x => x.TimetableType == TimetableType.Workshop && !x.IsCamp).OrderBy(x => x.StartTime).ToList();

                // For example, with VisibleAmount 3 and five matching workshops, only the three
                // earliest by start time are kept.
                if (VisibleAmount > 0)
                {
                    if (items.Count > VisibleAmount)
                        items = items.Take(VisibleAmount).ToList();
                }

                if (Items == null)
                {
                    Items = new ObservableCollection<Timetable>(items);
                }
                else
                {
                    Items.Clear();

                    foreach (var item in items)
                    {
                        Items.Add(item);
                    }
                }

                // Listeners are notified before NoItemsText changes, so a handler that reads the
                // text still sees its previous value.
                DataUpdated?.Invoke();

                // Today's date shows the localized word for today in lower case; any other date
                // shows as day and month, such as 05.03.
                NoItemsText = string.Format(LocalizationHelper.NoWorkshopsOnDay, date.Date == DateTime.Today ? ResourceStrings.Today.ToLower() : date.ToString("dd.MM"));
            }

            // Null Items, meaning no workshop batch has arrived yet, counts as having no items.
            HasItems = Items?.Any() == true;
            return HasItems;
        }

        public Action DataUpdated { get; set; }
    }
}
