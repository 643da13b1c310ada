/*
 * Backs a popup for booking a meeting: the caller's person data is turned into people with their
 * configurations, and choosing a configuration fetches that person's available days from the
 * calendar service. Selecting a person picks its first configuration, which starts the fetch;
 * loaded days are shown a page at a time into Days. The select command passes the first ticked
 * time slot and notes to the caller's callback, and then closes the top popup.
 */
using Acr.UserDialogs;
using Microsoft.Maui.Controls;
using Mopups.Pages;
using Mopups.Services;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.RestService;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.RestService;
using SchoolApp.Shared;
using SchoolApp.Shared.Extensions;
using SchoolApp.Shared.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace SchoolApp.Base.Popups
{
    public class CreateMeetingViewModel : PropertyChangedBase
    {
        /// <summary>
        /// Number of days added to Days per LoadMoreDays call.
        /// </summary>
        private const int PageSize = 2;

        private string _Notes;
        List<CalendarPerson> _Persons;
        CalendarPerson _SelectedPerson;
        List<CalendarPersonConfiguration> _Configurations;
        CalendarPersonConfiguration _SelectedConfiguration;
        string _MeetingName;
        /// <summary>
        /// Id of the configuration whose days are currently loaded, so selecting the same
        /// configuration again does not fetch them again.
        /// </summary>
        int selectedID = default;

        /// <summary>
        /// Count of _allDays entries already handed to Days; it grows by PageSize even when the
        /// last page is short, so it can pass _allDays.Count.
        /// </summary>
        private int _loadedDaysCount = 0;
        private List<PersonAvailableDayModel> _allDays;

        /// <summary>
        /// Receives the built meeting; only OnSelect calls it.
        /// </summary>
        Action<MeetingCreateModel> _ApplyAction { get; set; }

        ObservableCollection<CreateMeetingDayModel> _Days;

        public CreateMeetingViewModel(Action<MeetingCreateModel> applyAction, MeetingConfigurationPersonData personData)
        {
            // Days must exist before SelectedPerson is set below, because that setter leads to
            // FilterSelectedPerson, which clears Days.
            Days = new ObservableCollection<CreateMeetingDayModel>();

            _ApplyAction = applyAction;

            // Null person data or a null person list gives an empty Persons, so nothing is
            // selected and no fetch runs; a null configuration list becomes empty.
            Persons = personData?.Persons?.Select(x => new CalendarPerson
            {
                Id = x.ID,
                Name = x.FullName,
                Configurations = x.Configurations?.Select(y => new CalendarPersonConfiguration
                {
                    Id = y.ID,
                    Name = y.Name,
                    Period = y.Period
                })?.ToList() ?? new List<CalendarPersonConfiguration>(),
            })?.ToList() ?? new List<CalendarPerson>();

            if (Persons.Any())
                SelectedPerson = Persons.First();
        }

        /// <summary>
        /// Each read of these properties builds a new Command.
        /// </summary>
        public ICommand CancelCommand => new Command(OnCancel);
        public ICommand SelectCommand => new Command(OnSelect);
        public ICommand LoadMoreDaysCommand => new Command(LoadMoreDays);

        public string Notes
        {
            get => _Notes;
            set => SetField(ref _Notes, value);
        }

        public List<CalendarPerson> Persons
        {
            get => _Persons;
            set => SetField(ref _Persons, value);
        }

        public CalendarPerson SelectedPerson
        {
            get => _SelectedPerson;
            set
            {
                SetField(ref _SelectedPerson, value);

                if (SelectedPerson.Configurations != null)
                {
                    // Copies the person's configurations into a new list; picking the first one
                    // triggers the fetch of its available days.
                    Configurations = SelectedPerson.Configurations.ToList();
                    if (Configurations.Any()) SelectedConfiguration = Configurations.First();
                    else SelectedConfiguration = null;
                }
                else
                {
                    if (Configurations == null) { Configurations = new List<CalendarPersonConfiguration>(); }
                    else { Configurations.Clear(); }

                    SelectedConfiguration = null;
                }
            }
        }

        public List<CalendarPersonConfiguration> Configurations
        {
            get => _Configurations;
            set => SetField(ref _Configurations, value);
        }

        public CalendarPersonConfiguration SelectedConfiguration
        {
            get => _SelectedConfiguration;
            set
            {
                SetField(ref _SelectedConfiguration, value);
                // Starts the day fetch for the new value without awaiting it, since
                // FilterSelectedPerson is async void.
                FilterSelectedPerson(value);
            }
        }

        public string MeetingName
        {
            get => _MeetingName;
            set => SetField(ref _MeetingName, value);
        }

        async void FilterSelectedPerson(CalendarPersonConfiguration selectedPerson)
        {
            // Clearing the configuration resets all paging state and empties Days.
            if (selectedPerson == null)
            {
                selectedID = default;
                _allDays = null;
                _loadedDaysCount = 0;
                Days.Clear();
                return;
            }

            if (selectedPerson != null && selectedID != selectedPerson.Id)
            {
                using (var vmHandler = new BusyViewModelHelper())
                {
                    // The id is stored before the await, so setting the same configuration again
                    // while the fetch runs does not start a second request.
                    selectedID = selectedPerson.Id;
                    MeetingName = selectedPerson.Name;

                    var result = await ServiceHelper.GetService<ICalendarService>().GetPersonAvailableTimes(selectedPerson.Id, ConnectionMissingAction.InternetConnectionPage);
                    // If the call returns no content, the previously loaded days stay in place.
                    if (result?.Content != null)
                    {
                        _allDays = result.Content.Days.ToList();
                        _loadedDaysCount = 0;

                        Days.Clear();
                        // Shows only the first page; later pages come from LoadMoreDaysCommand.
                        LoadMoreDays();
                    }
                }
            }
        }

        private void LoadMoreDays()
        {
            if (_allDays == null || _loadedDaysCount >= _allDays.Count)
                return;

            // With five days, calls add days 0–1, 2–3, then 4; the count becomes 2, 4, 6, and the
            // fourth call returns at the guard. Day is shown in the form "5 March, Tuesday", or is
            // null if the string cannot be parsed.
            var days = _allDays.Skip(_loadedDaysCount).Take(PageSize).Select(dayInfo => new CreateMeetingDayModel()
            {
                Day = dayInfo.Day.FromFormattedString()?.ToString("d MMMM, dddd"),
                Times = dayInfo.Times.Select(t => new CreateMeetingDayTimeModel
                {
                    Day = t.Day,
                    StartTime = t.StartTime,
                    EndTime = t.EndTime,
                    Time = t.Name,
                }).ToList()
            }).ToList();

            foreach (var dayvar in days)
            {
                Days.Add(dayvar);
            }

            _loadedDaysCount += PageSize;
        }

        public ObservableCollection<CreateMeetingDayModel> Days
        {
            get => _Days;
            set => SetField(ref _Days, value);
        }

        private async void OnCancel()
        {
            if (MopupService.Instance.PopupStack.Any())
                await MopupService.Instance.PopAsync();
        }

        private async void OnSelect()
        {
            // Looks only at days already loaded into Days and takes the first ticked slot in their
            // order.
            var time = Days?.SelectMany(x => x.Times).FirstOrDefault(x => x.IsSelected);

            // The callback runs only when a slot is ticked and a configuration is chosen;
            // otherwise the popup simply closes.
            if (time != null && SelectedConfiguration != null)
            {
                var dayAvailability = new MeetingCreateModel()
                {
                    ConfigurationID = SelectedConfiguration.Id,
                    Day = time.Day,
                    EndTime = time.EndTime,
                    StartTime = time.StartTime,
                    Notes = Notes,
                };

                _ApplyAction.Invoke(dayAvailability);

            }

            // The top popup is closed whether or not a meeting was passed on.
            if (MopupService.Instance.PopupStack.Any())
                await MopupService.Instance.PopAsync();
        }
    }

    /// <summary>
    /// One displayed day: a formatted date label and its selectable time slots.
    /// </summary>
    public class CreateMeetingDayModel : PropertyChangedBase
    {
        private string _Day;
        public List<CreateMeetingDayTimeModel> _Times;

        public string Day
        {
            get => _Day;
            set => SetField(ref _Day, value);
        }

        public List<CreateMeetingDayTimeModel> Times
        {
            get => _Times;
            set => SetField(ref _Times, value);
        }
    }

    public class CreateMeetingDayTimeModel : PropertyChangedBase
    {
        private string _Time;
        private bool _IsSelected;
        private TimeSpan _StartTime;
        private TimeSpan _EndTime;
        private string _Day;

        public string Time
        {
            get => _Time;
            set => SetField(ref _Time, value);
        }

        public bool IsSelected
        {
            get => _IsSelected;
            set => SetField(ref _IsSelected, value);
        }

        public TimeSpan StartTime
        {
            get => _StartTime;
            set => SetField(ref _StartTime, value);
        }

        public TimeSpan EndTime
        {
            get => _EndTime;
            set => SetField(ref _EndTime, value);
        }

        /// <summary>
        /// Holds the day string exactly as the service returned it, which OnSelect passes to
        /// MeetingCreateModel, unlike the formatted label on CreateMeetingDayModel.
        /// </summary>
        public string Day
        {
            get => _Day;
            set => SetField(ref _Day, value);
        }
    }
}
