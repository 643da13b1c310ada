/*
 * Loads a calendar for the selected filter and shows it in a scheduler, for either a pupil or the
 * current user. Each server calendar entry becomes two parallel items, a SchedulerAppointment for
 * the scheduler and a CalendarEvent for the event list, linked by CalendarID. Model and the cached
 * stop-day statistics are filled by RefreshData and read by the statistics popup. Creating or
 * deleting a meeting does not reload from the server: after a successful call, the Model lists are
 * rebuilt locally.
 */
using Acr.UserDialogs;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Page;
using SchoolApp.Base.RestService;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.RestService;
using SchoolApp.Shared.Models;
using SchoolApp.Base.Popups;
using SchoolApp.Resx;
using SchoolApp.Synchronization;
using Sentry;
using Syncfusion.Maui.Scheduler;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using SchoolApp.Pages.AppMain;
using SchoolApp.Pages.Calendar;
using SchoolApp.ViewModels.Chat;
using CalendarModel = SchoolApp.Models.CalendarModel;

namespace SchoolApp.ViewModels.Calendar
{
    public class CalendarViewModel : BasePupilPageModel
    {
        #region Properties

        /// <summary>
        /// Staff groups (employee, educator, teacher) get both the pupil and current-user filter
        /// types; every other group gets only the pupil type.
        /// </summary>
        protected override List<FilterType> FetchTypes =>
            this.UserGroup switch
            {
                UserGroupType.Employee or UserGroupType.Educator or UserGroupType.Teacher =>
                [FilterType.Pupil, FilterType.CurrentUser],
                _ =>
                [FilterType.Pupil]
            };

        private CalendarModel _Model;

        public CalendarModel Model
        {
            get { return _Model; }
            set
            {
                _Model = value;
                // Notification fires only when the whole model is replaced; lists cleared in place
                // further down do not pass through this setter.
                RaisePropertyChanged(nameof(Model));
            }
        }

        /// <summary>
        /// Holds the stop-day statistics from the last successful load. It is reset to null when
        /// the data is cleared, so the statistics popup then shows empty content.
        /// </summary>
        private CalendarStopDaysModel _StatisticsStopDaysData;

        #endregion

        #region Commands

        /// <summary>
        /// A new Command instance is built on every read of this property.
        /// </summary>
        public ICommand EditMeetingCommand
        {
            get
            {
                return new Command<CalendarEvent>(OnEditMeeting);
            }
        }

        public ICommand DeleteMeetingCommand
        {
            get
            {
                return new Command<CalendarEvent>(OnDeleteMeeting);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Each top menu button is added only when the user has the matching right, statistics
        /// first and then add-meeting, so a user with neither right gets an empty menu.
        /// </summary>
        public override void Init(object initData)
        {
            base.Init(initData);

            var topMenuCommands = new List<TopMenuCommand>();
            if (HasRight(Right.EventsStatistics))
            {
                topMenuCommands.Add(new TopMenuCommand("\uF022", new Command(OnShowStopDaysStatistics)));
            }
            if (HasRight(Right.CreateMeeting))
            {
                topMenuCommands.Add(new TopMenuCommand("\uF067", new Command(OnAddMeeting)));
            }
            TopMenuCommands = topMenuCommands;
        }

        protected override async Task onPupilChanged(bool initial)
        {
            // The initial flag is passed through so that the very first load never clears data
            // that is not there yet.
            await filterList(initial: initial);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Does nothing when no filter is selected. Pupil data is fetched only when no payment is
        /// required, while current-user data has no payment check. The result comes back through a
        /// callback to RefreshData rather than as a return value.
        /// </summary>
        private async Task filterList(bool initial)
        {
            if (SelectedFilter is not null)
            {
                switch (SelectedFilter.SelectedType)
                {
                    case FilterType.Pupil:
                    {
                        // With payment required, a later pupil switch wipes the shown events, the
                        // selected-day list and the statistics so the previous pupil's data is not
                        // left visible. On the initial call nothing is cleared and nothing is
                        // fetched.
                        if (RequirePayment)
                        {
                            if (!initial)
                            {
                                Model?.Events?.Clear();
                                Model?.CalendarEvents?.Clear();
                                if (Model != null)
                                {
                                    Model.SelectedDateEvents = new List<CalendarEvent>();
                                }

                                _StatisticsStopDaysData = null!;
                            }

                            return;
                        }

                        await ServiceHelper.GetService<ICalendarService>().GetPupilCalendarList(
                            this.SelectedFilter.SelectedID, calendarList => RefreshData(calendarList, initial));

                        break;
                    }

                    case FilterType.CurrentUser:
                    {
                        await ServiceHelper.GetService<ICalendarService>().GetPersonCalendarList(calendarList => RefreshData(calendarList, initial));

                        break;
                    }
                }
            }
        }

        /// <summary>
        /// A null result leaves Model untouched on the initial call and clears its lists in place
        /// otherwise. A non-null result replaces Model entirely.
        /// </summary>
        private void RefreshData(CalendarData? calendarList, bool initial)
        {
            if (calendarList is not null)
            {
                var calendarAppointments = new List<SchedulerAppointment>();
                var events = new List<CalendarEvent>();
                foreach (Shared.Models.CalendarModel calendar in calendarList.CalendarList)
                {
                    // The appointment Subject carries the CalendarID as text, and OnDeleteMeeting
                    // uses it to match appointments. Every entry is drawn as a fixed 01:00–02:00
                    // slot on its day, whatever its actual time; MeetingTime is kept only on the
                    // event.
                    calendarAppointments.Add(new SchedulerAppointment()
                    {
                        Subject = calendar.CalendarID.ToString(),
                        Background = Color.FromArgb(calendar.Color),
                        StartTime = new DateTime(calendar.Day.Year, calendar.Day.Month, calendar.Day.Day, 1, 00, 00),
                        EndTime = new DateTime(calendar.Day.Year, calendar.Day.Month, calendar.Day.Day, 02, 00, 00)
                    });

                    events.Add(new CalendarEvent
                    {
                        ID = calendar.CalendarID,
                        Color = Color.FromArgb(calendar.Color),
                        Name = calendar.Name,
                        Notes = calendar.Notes,
                        VideoConferenceLink = calendar.VideoConferenceLink,
                        MeetingName = calendar.MeetingName,
                        MeetingTime = calendar.MeetingTime,
                        StartTime = new DateTime(calendar.Day.Year, calendar.Day.Month, calendar.Day.Day, 01, 00, 00),
                        IsOwnMeeting = (calendar.Type == CalendarType.Meeting),
                    });
                }

                this.Model = new CalendarModel
                {
                    Events = calendarAppointments,

                    MinDate = calendarList.StartDate,
                    MaxDate = calendarList.EndDate,
                    CalendarEvents = events,
                    SelectedDate = (PageNavigation.RootPage as MainPage)?.GetCurrentView() is IHasDatePage page
                        ? page.Date
                        : DateTime.Today,
                };

                _StatisticsStopDaysData = calendarList.StatisticsStopDaysData;
            }
            else
            {
                if (!initial)
                {
                    this.Model?.CalendarEvents?.Clear();
                    this.Model?.Events?.Clear();

                    _StatisticsStopDaysData = null!;
                }
            }
        }

        /// <summary>
        /// Opens a text editor prefilled with the meeting notes. On save, it sends the new notes to
        /// the server and updates the local event only when the response has content. The
        /// BusyHelper shows the loading indicator until the using block ends.
        /// </summary>
        private async void OnEditMeeting(CalendarEvent meeting)
        {
            if (meeting != null)
            {
                await PopupPageNavigation.NavigateAsync<TextEditorPopupPage>(
                    new TextEditorPopupPage(new TextEditorViewModel(async text =>
                    {
                        using (var _ = new BusyHelper(this, ResourceStrings.View_Loading))
                        {
                            var meetingUpdateModel = new MeetingUpdateModel
                            {
                                MeetingID = meeting.ID,
                                Notes = text
                            };

                            var response = await ServiceHelper.GetService<ICalendarService>().UpdateMeeting(meetingUpdateModel);
                            if (response?.Content != null)
                            {
                                meeting.Notes = text;
                            }
                        }
                    },
                        ResourceStrings.EditMeeting, ResourceStrings.TimetableItemEditPage_Notes, string.Empty, meeting.Notes, limitHeight: true)));
            }
        }

        /// <summary>
        /// Asks for confirmation first and contacts the server only after a yes.
        /// </summary>
        private async void OnDeleteMeeting(CalendarEvent? meeting)
        {
            if (meeting != null)
            {
                var config = new ConfirmConfig
                {
                    CancelText = ResourceStrings.No,
                    OkText = ResourceStrings.Yes,
                    Message = ResourceStrings.DeleteMeeting,
                    Title = null
                };
                var isDeleteConfirm = await UserDialogs.Instance.ConfirmAsync(config);
                if (isDeleteConfirm)
                {
                    using (var _ = new BusyHelper(this, ResourceStrings.Downloading))
                    {
                        // Any exception is sent to Sentry and the Model is left as it was, so a
                        // failed delete changes nothing on screen.
                        try
                        {
                            var meetingDeleteModel = new MeetingDeleteModel
                            {
                                MeetingID = meeting.ID
                            };

                            var response = await ServiceHelper.GetService<ICalendarService>().DeleteMeeting(meetingDeleteModel);
                            if (response?.Content != null)
                            {
                                List<SchedulerAppointment> meetings = new List<SchedulerAppointment>();
                                // Appointments are matched by comparing Subject with the meeting
                                // ID as a string. For example, ID 42 removes every appointment
                                // whose Subject is "42".
                                foreach (var item in Model.Events.Where(x => x.Subject != meeting.ID.ToString()))
                                {
                                    meetings.Add(item);
                                }

                                // New list instances are assigned rather than edited in place,
                                // which goes through the Model's setters.
                                Model.Events = meetings;

                                Model.CalendarEvents = Model.CalendarEvents.Where<CalendarEvent>(x => x.ID != meeting.ID).ToList();
                                // The selected-day list is recomputed from the filtered events. If
                                // SelectedDate is null, the comparison with a null date is always
                                // false and the list ends up empty.
                                Model.SelectedDateEvents = Model.CalendarEvents.Where(x => x.StartTime.Date == Model.SelectedDate?.Date).ToList();
                            }
                        }
                        catch (Exception ex)
                        {
                            SentrySdk.CaptureException(ex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing without a selected filter or when the meeting person configuration comes
        /// back null; in either case no popup opens.
        /// </summary>
        private async void OnAddMeeting()
        {
            if (SelectedFilter != null)
            {
                Shared.Models.MeetingConfigurationPersonData meetingConfigurationPerson = await ServiceHelper.GetService<ICalendarService>().GetMeetingConfigurationPersons();
                if (meetingConfigurationPerson != null)
                {
                    await PopupPageNavigation.NavigateAsync<CreateMeetingPopupPage>(new CreateMeetingPopupPage(new CreateMeetingViewModel(
                        async model =>
                        {
                            using (var _ = new BusyHelper(this, ResourceStrings.View_Loading))
                            {
                                // The server returns the created entry, which is then turned into
                                // an appointment and an event the same way RefreshData does it.
                                ExchangeResult<Shared.Models.CalendarModel>? response = await ServiceHelper.GetService<ICalendarService>().CreateMeeting(model);
                                if (response?.Content != null)
                                {
                                    Shared.Models.CalendarModel meeting = response.Content;
                                    List<SchedulerAppointment> meetings = new List<SchedulerAppointment>();
                                    // The appointments are copied into a new list before the new
                                    // one is added, so Events gets a fresh instance.
                                    foreach (var item in Model.Events)
                                    {
                                        meetings.Add(item);
                                    }

                                    meetings.Add(new SchedulerAppointment()
                                    {
                                        Subject = meeting.CalendarID.ToString(),
                                        Background = Color.FromArgb(meeting.Color),
                                        StartTime = new DateTime(meeting.Day.Year, meeting.Day.Month, meeting.Day.Day, 01, 00, 00),
                                        EndTime = new DateTime(meeting.Day.Year, meeting.Day.Month, meeting.Day.Day, 02, 00, 00)
                                    });

                                    Model.Events = meetings;

                                    // The events variable refers to the existing list, so the add
                                    // below changes it in place, and the following assignment
                                    // hands the same instance back.
                                    List<CalendarEvent> events = Model.CalendarEvents;
                                    events.Add(new CalendarEvent
                                    {
                                        ID = meeting.CalendarID,
                                        Color = Color.FromArgb(meeting.Color),
                                        Name = meeting.Name,
                                        Notes = meeting.Notes,
                                        MeetingName = meeting.MeetingName,
                                        MeetingTime = meeting.MeetingTime,
                                        StartTime = new DateTime(meeting.Day.Year, meeting.Day.Month, meeting.Day.Day, 01, 00, 00),
                                        IsOwnMeeting = (meeting.Type == CalendarType.Meeting),
                                    });

                                    Model.CalendarEvents = events;

                                    Model!.SelectedDateEvents = Model.CalendarEvents.Where(x => x.StartTime.Date == Model.SelectedDate?.Date).ToList();
                                }
                            }
                        },
                        meetingConfigurationPerson)));
                }
            }
        }

        /// <summary>
        /// With no statistics, or an Amount of zero or less, the popup still opens, but with an
        /// empty ratio and no days.
        /// </summary>
        private async void OnShowStopDaysStatistics()
        {
            string ratio;
            List<string> days;
            if (_StatisticsStopDaysData != null && _StatisticsStopDaysData.Amount > 0)
            {
                int used = _StatisticsStopDaysData.UsedDates?.Count ?? 0;
                // For example, Amount 5 with two used dates gives the Used text followed by "2/5".
                // A null UsedDates counts as zero used.
                ratio = $"{ResourceStrings.Used} {used}/{_StatisticsStopDaysData.Amount}";
                // Dates are formatted day.month.year, and a null UsedDates gives an empty list.
                days = _StatisticsStopDaysData.UsedDates?.Select(x => x.ToString("dd.MM.yyyy")).ToList() ?? new List<string>();
            }
            else
            {
                ratio = string.Empty;
                days = new List<string>();
            }

            await PopupPageNavigation.NavigateAsync(new StatisticsStopDaysPopupPage(
                new StatisticsStopDaysViewModel(ratio, days)));
        }

        #endregion
    }
}
