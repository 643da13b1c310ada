/*
 * Keeps one week of timetable entries in NotFilteredItems and shows only the entries of
 * SelectedDate in Items, while subclasses load a week through filterTimetableList. Setting
 * SelectedDate to a new value first checks whether the date has left LastFilteredWeek. If it has,
 * the held week is reloaded or cleared, and then Items is rebuilt for the new day. The
 * previous-day and next-day commands move SelectedDate and skip days past the school's last
 * timetable day. TimetablePeriod is read from the session in Init and replaced by period messages,
 * and it bounds which weeks get loaded.
 */
using SchoolApp.Base.Session;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.Models.PickerModels;
using SchoolApp.RestService;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.RestService;
using SchoolApp.Resx;
using SchoolApp.Base.Localization;
using System.Collections.Generic;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using SchoolApp.Synchronization;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using SchoolApp.Shared.Models;

namespace SchoolApp.ViewModels.Lessons
{
    public abstract class BaseTimeTableViewModel : BasePupilPageModel, IMessagingCenterSubscribtion
    {
        /// <summary>
        /// Entries of the selected day only. changeSelectedDayTimetableList refills it in place, so
        /// bound views keep the same collection.
        /// </summary>
        private ObservableCollection<Timetable> _Items;
        /// <summary>
        /// Entries of the loaded week, from which Items is filtered by date.
        /// </summary>
        private List<Timetable> _NotFilteredItems;
        private DateTime _SelectedDate;
        private bool _MinLimit;
        private bool _MaxLimit;
        protected bool HasViewRight;
        protected DateTime? popupSelectedDate;
        private Tuple<DateTime, DateTime> TimetablePeriod { get; set; }
        /// <summary>
        /// Start and end of the week last loaded or cleared. While it is null, date changes never
        /// trigger a load.
        /// </summary>
        protected Tuple<DateTime, DateTime> LastFilteredWeek { get; set; }
        protected SchoolTimetableSettings TimetableSettings { get; set; }

        public ObservableCollection<Timetable> Items
        {
            get => _Items;
            set
            {
                _Items = value;
                RaisePropertyChanged(nameof(Items));
            }
        }

        public List<Timetable> NotFilteredItems
        {
            get => _NotFilteredItems;
            set
            {
                _NotFilteredItems = value;
                RaisePropertyChanged(nameof(NotFilteredItems));
            }
        }

        public DateTime SelectedDate
        {
            get => _SelectedDate;
            set
            {
                // The change check keeps a reassignment of the same date from reloading or
                // refilling the list, though the property change is still raised.
                bool isChanged = _SelectedDate != value;
                _SelectedDate = value;
                RaisePropertyChanged(nameof(SelectedDate));
                if (isChanged)
                {
                    // selectedDateChanged is async void: it runs up to its first unfinished await
                    // and returns. The next line then rebuilds Items from the data held at that
                    // moment, before a started load has completed.
                    selectedDateChanged();
                    changeSelectedDayTimetableList(false);
                }
            }
        }

        public bool MinLimit
        {
            get => _MinLimit;
            set
            {
                _MinLimit = value;
                RaisePropertyChanged(nameof(MinLimit));
            }
        }

        public bool MaxLimit
        {
            get => _MaxLimit;
            set
            {
                _MaxLimit = value;
                RaisePropertyChanged(nameof(MaxLimit));
            }
        }

        /// <summary>
        /// Each read of the property builds a new Command.
        /// </summary>
        public ICommand PreviousDayCommand
        {
            get => new Command(OnPreviousDay);
        }


        public ICommand NextDayCommand
        {
            get => new Command(OnNextDay);
        }

        public override void Init(object initData)
        {
            // Items exists before base.Init runs, so later day changes refill this collection
            // rather than creating another.
            Items = new ObservableCollection<Timetable>();

            base.Init(initData);

            TimetableSettings = ServiceHelper.GetService<ISession>().School.SchoolSettings.TimetableSettings;
            TimetablePeriod = ServiceHelper.GetService<ISession>().School.TimetablePeriod;

            // Later period messages replace the bounds, so weeks checked after that use the new
            // range.
            MessagingCenter.Subscribe<Period>(this, SchoolApp.Base.Session.Session.TIMETABLE_PERIOD, (period) =>
            {
                TimetablePeriod = new Tuple<DateTime, DateTime>(period.StartDate, period.EndDate);
            });

            // The account manager receives this instance as an IMessagingCenterSubscribtion;
            // Unsubscribe removes the period subscription.
            AccountManager.Instance.RegisterMessagingCenterSubscribtion(this);
        }

        /// <summary>
        /// A week counts when any of its days overlaps the period: it is rejected only if it ends
        /// before the start or starts after the end. Example: for a period starting on a Wednesday,
        /// a date in the week before fails. The Monday of that same week passes, since its week
        /// ends after the start.
        /// </summary>
        private bool IsCorrectDate(DateTime date)
        {
            if (DatetimeHelper.EndOfWeek(date) < TimetablePeriod.Item1) return false;
            if (DatetimeHelper.StartOfWeek(date) > TimetablePeriod.Item2) return false;
            return true;
        }

        /// <summary>
        /// Loads the week around SelectedDate into the held data; from this class it is always
        /// called with initial set to false.
        /// </summary>
        protected abstract Task filterTimetableList(bool initial);

        private async void selectedDateChanged()
        {
            if (LastFilteredWeek != null)
            {
                if (SelectedDate < LastFilteredWeek.Item1 || SelectedDate > LastFilteredWeek.Item2)
                {

                    if (IsCorrectDate(SelectedDate))
                    {
                        using (new BusyHelper(this, ResourceStrings.Downloading))
                        {
                            await filterTimetableList(false);
                        }
                    }

                    else
                    {
                        // For a week outside the period, the held data is cleared and that week is
                        // taken as the last filtered one, so the page shows an empty day and a step
                        // back into the period reloads.
                        NotFilteredItems?.Clear();
                        LastFilteredWeek = new Tuple<DateTime, DateTime>(DatetimeHelper.StartOfWeek(SelectedDate), DatetimeHelper.EndOfWeek(SelectedDate));
                        changeSelectedDayTimetableList(true);
                    }
                }
            }
        }

        protected virtual void changeSelectedDayTimetableList(bool newWeek)
        {
            if (Items == null)
            {
                // Compared by date part only, so the time of day on entries or on SelectedDate
                // does not matter. Missing data gives an empty list.
                var items = NotFilteredItems?.Where(x => x.Date.Date == SelectedDate.Date)?.ToList();
                if (items == null) items = new List<Timetable>();
                Items = new ObservableCollection<Timetable>(items);
            }
            else
            {
                Items.Clear();
                var items = NotFilteredItems?.Where(x => x.Date.Date == SelectedDate.Date)?.ToList();
                if (items == null) items = new List<Timetable>();
                foreach (var item in items)
                {
                    Items.Add(item);
                }
            }
        }

        private void OnPreviousDay()
        {
            // AddDays(-1) on DateTime.MinValue would throw; this guard also covers an unset
            // SelectedDate.
            if (SelectedDate != DateTime.MinValue)
            {
                DateTime day = SelectedDate;

                // At most seven steps back. A day is taken when its DatetimeHelper.ToInt number is
                // not above the last timetable day set for that date. If no day in seven
                // qualifies, SelectedDate stays as it is.
                for (int i = 0; i < 7; i++)
                {
                    day = day.Date.AddDays(-1d);

                    if (DatetimeHelper.ToInt(day.DayOfWeek) <= TimetableSettings.GetTimetableLastDay(day))
                    {
                        SelectedDate = day;
                        break;
                    }
                }

            }
        }

        private void OnNextDay()
        {
            // AddDays(1) on DateTime.MaxValue would throw.
            if (SelectedDate != DateTime.MaxValue)
            {
                DateTime day = SelectedDate;

                for (int i = 0; i < 7; i++)
                {
                    day = day.Date.AddDays(1d);

                    if (DatetimeHelper.ToInt(day.DayOfWeek) <= TimetableSettings.GetTimetableLastDay(day))
                    {
                        SelectedDate = day;
                        break;
                    }
                }
            }
        }

        protected DateTime GetFirstDate()
        {
            DateTime day = DateTime.Today;

            // When today is past the last timetable day of its week, the first shown date becomes
            // the start of the following week, that is StartOfWeek plus seven days.
            if (DatetimeHelper.ToInt(day.DayOfWeek) > TimetableSettings.GetTimetableLastDay(day))
                day = DatetimeHelper.StartOfWeek(day).AddDays(7d);

            return day;
        }
        public void Unsubscribe()
        {
            MessagingCenter.Unsubscribe<Period>(this, SchoolApp.Base.Session.Session.TIMETABLE_PERIOD);
        }
    }
}
