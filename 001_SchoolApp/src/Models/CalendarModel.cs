using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Scheduler;
using SchoolApp.Base.ViewModels;

namespace SchoolApp.Models
{
    /// <summary>
    /// What the calendar page shows: the scheduler marks (Events), the events of every day and the
    /// events of the selected day. Choosing another day refills SelectedDateEvents.
    /// </summary>
    public class CalendarModel : BaseEntityModel
    {
        private List<SchedulerAppointment> _Events;
        public List<SchedulerAppointment> Events
        {
            get { return _Events; }
            set { SetField(ref _Events, value); }
        }

        private DateTime _MinDate;
        public DateTime MinDate
        {
            get { return _MinDate; }
            set { SetField(ref _MinDate, value); }
        }

        private DateTime _MaxDate;
        public DateTime MaxDate
        {
            get { return _MaxDate; }
            set { SetField(ref _MaxDate, value); }
        }

        private List<CalendarEvent> _CalendarEvents;
        public List<CalendarEvent> CalendarEvents
        {
            get { return _CalendarEvents; }
            set { SetField(ref _CalendarEvents, value); }
        }

        private DateTime? _SelectedDate;
        public DateTime? SelectedDate
        {
            get { return _SelectedDate; }
            set
            {
                SetField(ref _SelectedDate, value);
                // Dates only are compared, since every event starts at 01:00.
                SelectedDateEvents = CalendarEvents?.Where(x => x.StartTime.Date == value?.Date).ToList();
            }
        }

        private List<CalendarEvent> _SelectedDateEvents;
        public List<CalendarEvent> SelectedDateEvents
        {
            get { return _SelectedDateEvents; }
            set { SetField(ref _SelectedDateEvents, value); }
        }
    }

    /// <summary>
    /// One calendar entry of a day; IsOwnMeeting marks a meeting the user may edit or delete.
    /// </summary>
    public class CalendarEvent : BaseEntityModel
    {
        public int ID { get; set; }

        public Color Color { get; set; }

        public string Name { get; set; }

        private string _Notes;
        public string Notes
        {
            get { return _Notes; }
            set { SetField(ref _Notes, value); }
        }

        public string VideoConferenceLink { get; set; }

        public string MeetingName { get; set; }

        public string MeetingTime { get; set; }

        public DateTime StartTime { get; set; }

        public bool IsOwnMeeting { get; set; }

        public ICommand VideoConferenceLinkCommand => new Command(async () => await Base.RestService.RestServiceClient.OpenUrlAsync(VideoConferenceLink));
    }
}
