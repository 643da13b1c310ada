/*
 * Turns calendar widget data into a day-ordered, optionally capped list of EventModel rows, and
 * exposes whether any rows exist plus a message for the empty case. WidgetDataUpdated is the entry
 * point. It rebuilds the list only for the Calendar fetch type, but recomputes HasItems on every
 * call. Items is created on first use and afterwards cleared and refilled in place, so anything
 * bound to that collection instance sees the new rows. SeeAllCommand opens the full calendar page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using SchoolApp.Base.Page;
using SchoolApp.Base.ViewModels;
using SchoolApp.Pages.AppCalendarWidget;
using SchoolApp.Pages.Calendar;
using SchoolApp.Resx;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;
using SchoolApp.ViewModels.Calendar;
using Command = Microsoft.Maui.Controls.Command;

namespace SchoolApp.Pages.AppWidgets;

public class EventWidgetViewModel : PropertyChangedBase, ICalendarWidgetView
{
    /// <summary>
    /// Zero or negative means no cap. A positive value limits how many events are kept.
    /// </summary>
    public int VisibleAmount { get; set; }
    public Action DataUpdated { get; set; }
    private ObservableCollection<EventModel> _Items;
    public ObservableCollection<EventModel> Items
    {
        get => _Items;
        set => SetField(ref _Items, value);
    }

    private bool _HasItems;
    public bool HasItems
    {
        get => _HasItems;
        set => SetField(ref _HasItems, value);
    }
    
    private string _NoItemsText;
    public string NoItemsText
    {
        get => _NoItemsText;
        set => SetField(ref _NoItemsText, value);
    }
    
    public ICommand SeeAllCommand => new Command(async void () => await PageNavigation.NavigateAsync<CalendarViewModel, CalendarPage>(null, null));

    public bool WidgetDataUpdated(CalendarWidgetFetchType type, CalendarWidgetData widgetData, SelectedFilter filter, DateTime date)
    {
        if (type == CalendarWidgetFetchType.Calendar)
        {
            List<EventModel> events = widgetData.CalendarItems
                .OrderBy(x => x.Day)
                .Select(x => new EventModel {
                    MeetingName = x.MeetingName,
                    Name = x.Name,
                    Notes = x.Notes,
                    Type = x.Type
                })
                .ToList();

            // With VisibleAmount 3 and 5 events, only the first 3 after sorting by Day remain.
            if (VisibleAmount > 0 && events.Count > VisibleAmount)
            {
                events = events.Take(VisibleAmount).ToList();
            }
            
            if (Items == null)
            {
                Items = new ObservableCollection<EventModel>(events);
            }
            else
            {
                Items.Clear();
                foreach (EventModel item in events)
                    Items.Add(item);
            }
            
            // Fires after Items is refilled but before NoItemsText and HasItems are updated.
            DataUpdated?.Invoke();

            // Uses the lowercased "today" string when the date is today, and otherwise the day and
            // month in dd.MM form.
            NoItemsText = string.Format(ResourceStrings.NoEventsOnDay,
                date.Date == DateTime.Today ? ResourceStrings.Today.ToLower() : date.ToString("dd.MM"));

        }

        // For non-Calendar fetch types, Items is left unchanged, so this reflects the previous
        // list. A null Items gives false.
        HasItems = Items?.Any() == true;
        return HasItems;
    }
}
