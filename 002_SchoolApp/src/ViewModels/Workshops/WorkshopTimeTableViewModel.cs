/*
 * Shows the workshop timetable for a selected date. On appearing it reads the school's last
 * timetable day and picks the date. filterTimetableList then fetches that date's entries, sorts
 * them and maps them into NotFilteredItems. After that it lets the base class narrow them to the
 * selected day and records the week that was loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using FreshMvvm;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Session;
using SchoolApp.Models;
using SchoolApp.RestService;
using SchoolApp.ViewModels.Lessons;
using Xamarin.Forms;

namespace SchoolApp.ViewModels.Workshops
{
    public class WorkshopTimeTableViewModel : BaseTimeTableViewModel
    {
        #region Fields
        #endregion

        #region Properties
        #endregion

        #region Methods

        #region Overrides of BasePageModel

        protected override void OnSelectedItemChanged(Timetable item)
        {
        }
        protected async override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            using (UserDialogs.Instance.Loading("Завантаження"))
            {
                TimetableLastDay = FreshIOC.Container.Resolve<ISession>().School.SchoolSettings.TimetableLastDay;
                // A date chosen in a popup takes precedence once and is then cleared, so the next
                // appearance falls back to GetFirstDate.
                if (!popupSelectedDate.HasValue)
                {
                    SelectedDate = GetFirstDate();
                }
                else
                {
                    SelectedDate = popupSelectedDate.Value;
                    popupSelectedDate = null;
                }
                await filterTimetableList();
                PageHeaderCommandList = null;
            }
        }

        #endregion

        protected async override Task filterTimetableList()
        {
            List<Shared.Models.TimetableModel> av = null;
            av = (await FreshIOC.Container.Resolve<IWorkshopTimetableService>().GetWorkshopTimetable(SelectedDate)).Content;
            // Entries are ordered by start time, then by !IsHidden. False sorts first, so at equal
            // start times hidden entries come before visible ones. An empty Place becomes a single
            // space except on Android, where it is kept as it is. A null response leaves
            // NotFilteredItems null.
            NotFilteredItems = av?.OrderBy(x => x.StartTime).ThenBy(x => !x.IsHidden).Select(x => new Timetable()
            {
                Id = x.ID,
                Name = x.Name,
                Date = x.Date,
                Place = !string.IsNullOrEmpty(x.Place) ? x.Place : Device.RuntimePlatform == Device.Android ? x.Place : " ",
                EndTime = x.EndTime,
                StartTime = x.StartTime,
                ClassId = x.ClassID,
                TimetableType = x.TimetableType,
                IsHidden = x.IsHidden,
            }).ToList();
            // Runs only after NotFilteredItems has been replaced with the newly fetched entries.
            changeSelectedDayTimetableList();
            // Records the Monday-based week around SelectedDate, from its StartOfWeek to its
            // EndOfWeek.
            LastFilteredWeek = new Tuple<DateTime, DateTime>(SelectedDate.StartOfWeek(DayOfWeek.Monday), SelectedDate.EndOfWeek(DayOfWeek.Monday));
        }
        #endregion
    }
}
