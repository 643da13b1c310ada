/*
 * Holds the display fields of one calendar event (name, notes, meeting name and calendar type) for
 * a widget list, with each property assignment going through the base class's SetField.
 */
using SchoolApp.Base.ViewModels;
using SchoolApp.Shared.Models;

namespace SchoolApp.Pages.AppWidgets;

public class EventModel : PropertyChangedBase
{
    private string _Name;
    public string Name
    {
        get => _Name;
        set => SetField(ref _Name, value);
    }
    
    private string _Notes;
    public string Notes
    {
        get => _Notes;
        set => SetField(ref _Notes, value);
    }

    private string _MeetingName;
    public string MeetingName
    {
        get => _MeetingName;
        set => SetField(ref _MeetingName, value);
    }
    
    private CalendarType _Type;
    public CalendarType Type
    {
        get => _Type;
        set => SetField(ref _Type, value);
    }
}
