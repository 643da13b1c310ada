/*
 * Loads a week of timetable entries for a pupil, a class or a teacher and turns each entry into a
 * list row with status icons. After the base class has fetched the pupil, onPupilFetched chooses
 * the date and the view right, and onPupilChanged runs filterTimetableList. filterTimetableList
 * picks the service call from SelectedFilter.SelectedType and passes the result to RefreshData.
 * Tapping a row goes through SelectedItem to SelectTimetable, which opens either an edit page or a
 * read-only detail page. It also saves the row's date in popupSelectedDate so that a later
 * onPupilFetched restores that date. OpenTimetable records an entry that the next filter pass
 * opens once a matching row is loaded.
 */
using Akavache;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.RestService;
using SchoolApp.Models;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;
using System.Globalization;

namespace SchoolApp.ViewModels.Lessons
{
    public class TimeTableViewModel1 : BaseTimeTableViewModel
    {
        private Timetable _selectedItem;
        /// <summary>
        /// Users outside the Administrator and Teacher groups get only the pupil filter, while
        /// those two groups also get the class and teacher filters; a new list is built on every
        /// read.
        /// </summary>
        protected override List<Synchronization.FilterType> FetchTypes
        {
            get
            {
                if (UserGroup != UserGroupType.Administrator && UserGroup != UserGroupType.Teacher)
                    return new List<Synchronization.FilterType>() { FilterType.Pupil };
                else
                    return new List<Synchronization.FilterType>() { FilterType.Pupil, FilterType.Class, FilterType.Teacher };
            }

        }
        /// <summary>
        /// Works as a one-shot tap trigger: a non-null value starts SelectedItemChanged and then
        /// the setter resets itself to null, raising a second change notification, so tapping the
        /// same row again selects it afresh; the nested null assignment stops at the null check.
        /// </summary>
        public Timetable SelectedItem
        {
            get => _selectedItem;
            set
            {
                _selectedItem = value;
                RaisePropertyChanged(nameof(SelectedItem));
                if (SelectedItem != null)
                {
                    SelectedItemChanged(SelectedItem);
                    SelectedItem = null;
                }
            }
        }
        /// <summary>
        /// ID and numeric type of an entry waiting to be opened automatically; both must be set,
        /// and they are cleared only after a matching row has been found and opened.
        /// </summary>
        int? _openTimetableID { get; set; }
        int? _openTimetableType { get; set; }

        /// <summary>
        /// A date saved when a detail page was opened takes priority over GetFirstDate and is then
        /// cleared, so only one fetch reuses it.
        /// </summary>
        protected override Task onPupilFetched()
        {
            if (popupSelectedDate == null)
                SelectedDate = GetFirstDate();
            else
            {
                SelectedDate = popupSelectedDate.Value;
                popupSelectedDate = null;
            }

            // HasViewRight decides whether SelectTimetable may open the read-only detail page.
            HasViewRight = HasRight(Right.TimetableLessonRead);

            return Task.CompletedTask;
        }

        protected override async Task onPupilChanged(bool initial)
        {
            await filterTimetableList(initial);
        }
         
        /// <summary>
        /// The property setter cannot await, so this async void wrapper starts the selection and
        /// the setter goes on to reset SelectedItem without waiting for navigation.
        /// </summary>
        private async void SelectedItemChanged(Timetable item)
        {
            await SelectTimetable(item);
        }

        private async Task SelectTimetable(Timetable item)
        {
            if (item != null)
            {
                // The edit route needs both the TimetableLesson right and a teacher filter;
                // everyone else reaches the read-only branch only when HasViewRight is set. Entry
                // types other than Lesson and Workshops open nothing in either branch.
                if (HasRight(Right.TimetableLesson) &&
                 SelectedFilter.SelectedType == FilterType.Teacher)
                {
                    // The edit page opens only when VerifyConnection succeeds; otherwise nothing
                    // is pushed and popupSelectedDate stays unchanged.
                    if (Base.RestService.RestServiceClient.VerifyConnection(ConnectionMissingAction.ConnectionMessage, true, "TimetableItemView"))
                    {
                        if (item.TimetableType == TimetableType.Lesson)
                        {
                            popupSelectedDate = item.Date;
                            await PushPageModel<TimetableItemEditViewModel, Pages.Lessons.TimetableItemEditPage>(new TimetableItem
                            {
                                Id = item.Id,
                                ItemName = item.Name,
                                Type = TimetableType.Lesson
                            });
                            
                        }
                        if (item.TimetableType == TimetableType.Workshops)
                        {
                            popupSelectedDate = item.Date;
                            await PushPageModel<TimetableItemEditViewModel, Pages.Lessons.TimetableItemEditPage>(new TimetableItem
                            {
                                Id = item.Id,
                                ItemName = item.Name,
                                Type = TimetableType.Workshops
                            });
                            
                        }
                    }
                }
                else if (HasViewRight)
                {
                    // A pupil ID is passed only when a pupil's timetable is shown; class and
                    // teacher views pass 0.
                    var pupilID = SelectedFilter.SelectedType == FilterType.Pupil ? SelectedFilter.SelectedID : 0;

                    if (item.TimetableType == TimetableType.Lesson)
                    {
                        popupSelectedDate = item.Date;
                        await PushPageModel<TimetableItemViewModel, Pages.Lessons.TimetableItemPage>(new TimetableItemViewModelInitData
                        {
                            TimetableItem = new TimetableItemView
                            {
                                Id = item.Id,
                                ItemName = item.Name,
                                Type = TimetableType.Lesson,
                                Day = item.Date,
                                StartTime = item.StartTime,
                                EndTime = item.EndTime
                            },
                            PupilID = pupilID
                        });
                        
                    }
                    if (item.TimetableType == TimetableType.Workshops)
                    {
                        popupSelectedDate = item.Date;
                        await PushPageModel<TimetableItemViewModel, Pages.Lessons.TimetableItemPage>(new TimetableItemViewModelInitData
                        {
                            TimetableItem = new TimetableItemView
                            {
                                Id = item.Id,
                                ItemName = item.Name,
                                Type = TimetableType.Workshops,
                                Day = item.Date,
                                StartTime = item.StartTime,
                                EndTime = item.EndTime
                            },
                            PupilID = pupilID
                        });
                       
                    }
                }
            }
        }

        /// <summary>
        /// Only records the request; the entry is opened by the next filterTimetableList run, after
        /// its rows have loaded.
        /// </summary>
        public void OpenTimetable(int timetableId, int timetableType)
        {
            _openTimetableID = timetableId;
            _openTimetableType = timetableType;
        }

        /// <summary>
        /// Does nothing when no filter is selected. NotFilteredItems is cleared first, so the
        /// auto-open lookup below can only match rows from this fetch. Each service callback either
        /// rebuilds the rows through RefreshData or, on a null result, refreshes the shown day.
        /// </summary>
        protected override async Task filterTimetableList(bool initial)
        {
            if (SelectedFilter != null)
            {
                NotFilteredItems = null;

                switch (SelectedFilter.SelectedType)
                {
                    case FilterType.Class:
                        await ServiceHelper.GetService<RestService.ITimetableService>().GetClassTimetable(SelectedFilter.SelectedID,
                            SelectedDate, (timetable) =>
                            {
                                if (timetable != null)
                                {
                                    RefreshData(timetable);
                                }
                                else
                                {
                                    NotFilteredItems?.Clear();
                                    changeSelectedDayTimetableList(true);
                                }
                            });
                        break;
                    case FilterType.Pupil:
                        if (RequirePayment) //if RequirePayment = true then cannot get Pupil timetable, replace with empty
                        {
                            // On the initial call nothing is touched; on later calls the shown day
                            // list is refreshed without any fetch.
                            if (!initial)
                            {
                                NotFilteredItems?.Clear();
                                changeSelectedDayTimetableList(true);
                            }
                        }
                        else
                        {
                            await ServiceHelper.GetService<RestService.ITimetableService>().GetPupilTimetable(SelectedFilter.SelectedID,
                            SelectedDate, (timetable) =>
                            {
                                if (timetable != null)
                                {
                                    RefreshData(timetable);
                                }
                                else
                                {
                                    NotFilteredItems?.Clear();
                                    changeSelectedDayTimetableList(true);
                                }
                            });
                        }
                        break;
                    case FilterType.Teacher:
                        await ServiceHelper.GetService<RestService.ITimetableService>().GetTeacherTimetable(SelectedFilter.SelectedID,
                            SelectedDate, (timetable) =>
                            {
                                if (timetable != null)
                                {
                                    RefreshData(timetable);
                                }
                                else
                                {
                                    NotFilteredItems?.Clear();
                                    changeSelectedDayTimetableList(true);
                                }
                            });
                        break;
                }

                // Set after every fetch branch, including the one skipped for payment, and based
                // on SelectedDate with weeks starting on Monday.
                LastFilteredWeek = new Tuple<DateTime, DateTime>(Base.Helpers.DatetimeHelper.StartOfWeek(SelectedDate, DayOfWeek.Monday),
                   Base.Helpers.DatetimeHelper.EndOfWeek(SelectedDate, DayOfWeek.Monday));

                if (_openTimetableID != null && _openTimetableType != null)
                {
                    // The stored type is an int, so the entry's enum is cast before comparing.
                    // When no row matches, the request is kept for a later pass.
                    var item = NotFilteredItems?.FirstOrDefault(x => x.Id == _openTimetableID && (int)x.TimetableType == _openTimetableType);
                    if (item != null)
                    {
                        await SelectTimetable(item);
                        _openTimetableID = null;
                        _openTimetableType = null;
                    }
                }
            }
        }

        /// <summary>
        /// Rows are sorted by StartTime. For equal start times, ThenBy on !IsHidden puts hidden
        /// rows first, because a hidden row gives false and false sorts before true.
        /// </summary>
        void RefreshData(List<TimetableModel> timetables)
        {

            NotFilteredItems = timetables
            .OrderBy(x => x.StartTime)
            .ThenBy(x => !x.IsHidden)
            .Select(x =>
            {
                var tim = new Timetable
                {
                    Id = x.ID,
                    Name = x.Name,
                    Date = x.Date,
                    Place = !string.IsNullOrEmpty(x.Place) ? x.Place : DeviceInfo.Platform == DevicePlatform.Android ? x.Place : " ",
                    EndTime = x.EndTime,
                    StartTime = x.StartTime,
                    ClassId = x.ClassID,
                    TimetableType = x.TimetableType,
                    IsHidden = x.IsHidden,
                };

                // Icons are added in a fixed order: notes, photo, mark, presence.
                tim.Icons = new List<TimetableIcon>();

                if (x.HasNotes)
                {
                    tim.Icons.Add(new TimetableIcon
                    {
                        Icon = new FileImageSource { File = "document" },
                    });
                }

                if (x.HasPhoto)
                {
                    tim.Icons.Add(new TimetableIcon
                    {
                        Icon = new FileImageSource { File = "image_file" },
                    });
                }

                // The mark is formatted with the invariant culture, so 4.5 reads "4.5" whatever
                // the device locale.
                if (x.Mark != null)
                {
                    tim.Icons.Add(new TimetableIcon
                    {
                        Icon = new FileImageSource { File = "file" },
                        Text = ((decimal)x.Mark).ToString(CultureInfo.InvariantCulture)
                    });
                }

                // The presence icon appears only when IsPresent is true; false and null add
                // nothing.
                if (x.IsPresent != null)
                {
                    if ((bool)x.IsPresent)
                    {
                        tim.Icons.Add(new TimetableIcon
                        {
                            Icon = new FileImageSource { File = "check_file" }
                        });
                    }
                }

                return tim;
            })
            .ToList();

            // Refreshes the shown day from the rebuilt list.
            changeSelectedDayTimetableList(true);

        }

    }
}
