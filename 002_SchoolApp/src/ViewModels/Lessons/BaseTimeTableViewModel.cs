/*
 * Base view model for a day-by-day timetable page. NotFilteredItems holds the loaded range of
 * lessons, and Items is the part of it that falls on SelectedDate. Setting SelectedDate filters
 * Items at once. When the date lies outside LastFilteredWeek, it also awaits filterTimetableList
 * under a loading dialog and filters again. The previous and next day commands skip days whose
 * number is above TimetableLastDay.
 */
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Localization;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.Shared.Models;
using Acr.UserDialogs;
using FreshMvvm;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace SchoolApp.ViewModels.Lessons
{
    public abstract class BaseTimeTableViewModel : BaseListPageModel<Timetable>
    {
        /// <summary>
        /// Every item of the currently loaded range; Items is always derived from this list by
        /// date.
        /// </summary>
        private List<Timetable> _NotFilteredItems;
        public List<Timetable> NotFilteredItems
        {
            get { return _NotFilteredItems; }
            set
            {
                _NotFilteredItems = value;
                RaisePropertyChanged(nameof(NotFilteredItems));
            }
        }

        private DateTime _SelectedDate;
        public DateTime SelectedDate
        {
            get { return _SelectedDate; }
            set
            {
                _SelectedDate = value;
                RaisePropertyChanged(nameof(SelectedDate));
                // The week reload, when needed, is started first; it filters the day again once the
                // new week has arrived.
                selectedDateChanged();
                changeSelectedDayTimetableList();
            }
        }

        protected bool HasViewRight;

        /// <summary>
        /// Filled in Init from the localization service.
        /// </summary>
        private CultureInfo CurrentCultureInfo { get; set; }

        protected DateTime? popupSelectedDate;
        /// <summary>
        /// Inclusive start and end of the loaded range; while it is null, a date change never
        /// starts a reload.
        /// </summary>
        protected Tuple<DateTime, DateTime> LastFilteredWeek { get; set; }
        /// <summary>
        /// Highest day number, as returned by DatetimeHelper.ToInt, that the timetable shows; later
        /// days are skipped when stepping and when choosing the first date.
        /// </summary>
        protected int TimetableLastDay { get; set; }

        public ICommand PreviousDayCommand
        {
            get { return new Command(OnPreviousDay); }
        }

        public ICommand NextDayCommand
        {
            get { return new Command(OnNextDay); }
        }

        public override void Init(object initData)
        {
            base.Init(initData);

            var localizationService = FreshIOC.Container.Resolve<ILocalizationService>();
            CurrentCultureInfo = localizationService.GetCurrentCultureInfo();
        }

        /// <summary>
        /// Async void, so the setter continues at the first await and filters with the old items;
        /// the second filter after the await picks up the new week.
        /// </summary>
        private async void selectedDateChanged()
        {
            if (LastFilteredWeek != null)
            {
                // The comparison uses the full DateTime, time of day included, against the stored
                // bounds.
                if (SelectedDate < LastFilteredWeek.Item1 || SelectedDate > LastFilteredWeek.Item2)
                {
                    using (UserDialogs.Instance.Loading("Завантаження"))
                    {
                        // Awaits the load without blocking, then filters the day again so Items
                        // come from the new week's items.
                        await filterTimetableList();
                        SelectedItem = null;
                    }
                    changeSelectedDayTimetableList();
                }
            }
        }

        /// <summary>
        /// Does nothing by default. Without an override, a date outside LastFilteredWeek only
        /// clears SelectedItem and filters the same items again.
        /// </summary>
        protected virtual async Task filterTimetableList()
        {
        }

        protected void changeSelectedDayTimetableList()
        {
            // Matches on the calendar date only; when NotFilteredItems is null, Items becomes null
            // rather than empty.
            Items = NotFilteredItems?.Where(x => x.Date.Date == SelectedDate.Date).ToList();
        }

        /// <summary>
        /// Steps back one day at a time, for at most seven days, to the first day whose number is
        /// within TimetableLastDay. If none qualifies, SelectedDate is left unchanged.
        /// </summary>
        private void OnPreviousDay()
        {
            var newDate = SelectedDate;
            for (int i = 0; i < 7; i++)
            {

                // Taking .Date drops the time of day, so the selected date becomes midnight.
                newDate = newDate.Date.AddDays(-1);
                if (DatetimeHelper.ToInt(newDate.DayOfWeek) <= TimetableLastDay)
                {
                    SelectedDate = newDate;
                    return;
                }
            }
            return;
        }

        /// <summary>
        /// Mirror of OnPreviousDay going forward: for example, from the last allowed day it skips
        /// the later days and lands on the next allowed day of the following week.
        /// </summary>
        private void OnNextDay()
        {
            var newDate = SelectedDate;
            for (int i = 0; i < 7; i++)
            {

                newDate = newDate.Date.AddDays(1);
                if (DatetimeHelper.ToInt(newDate.DayOfWeek) <= TimetableLastDay)
                {
                    SelectedDate = newDate;
                    return;
                }
            }
            return;
        }

        /// <summary>
        /// Returns now, including the time of day. If today's number is past TimetableLastDay, it
        /// returns the Monday of the next week instead, so the page never opens on a day it does
        /// not show.
        /// </summary>
        protected DateTime GetFirstDate()
        {
            var date = DateTime.Now;

            if (DatetimeHelper.ToInt(date.DayOfWeek) > TimetableLastDay)
                date = DatetimeHelper.StartOfWeek(date, DayOfWeek.Monday).AddDays(7);

            return date;
        }
    }
}
