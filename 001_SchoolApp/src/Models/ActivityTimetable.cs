/*
 * Describes one recurring timetable entry: a time-of-day range on a numbered weekday, valid
 * between StartPeriod and EndPeriod. Each entry belongs to a class and an activity type, and may
 * have a classroom. Every property writes to its backing field through the inherited SetField, so
 * all changes take the same path.
 */
using System;
using SchoolApp.Base.ViewModels;
namespace SchoolApp.Models;

public class ActivityTimetable : BaseEntityModel
{
    private int _Id;
    private string _Name;
    private TimeSpan _StartTime;
    private TimeSpan _EndTime;
    /// <summary>
    /// Plain int, not the DayOfWeek enum, and nothing here checks its range or fixes its numbering.
    /// </summary>
    private int _DayOfWeek;
    private DateTime _StartPeriod;
    private DateTime _EndPeriod;
    private int _ClassId;
    /// <summary>
    /// Nullable, so an entry can exist with no classroom.
    /// </summary>
    private int? _ClassRoomId;
    private int _ActivityTypeId;
    /// <summary>
    /// The related objects sit beside their ids, and nothing here keeps ClassRoom matched to
    /// ClassRoomId or ActivityType matched to ActivityTypeId.
    /// </summary>
    private ClassRoom _ClassRoom;
    private ActivityType _ActivityType;
    
    public int Id
    {
        get => _Id;
        set => SetField(ref _Id, value);
    }

    public string Name
    {
        get => _Name;
        set => SetField(ref _Name, value);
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

    public int DayOfWeek
    {
        get => _DayOfWeek;
        set => SetField(ref _DayOfWeek, value);
    }

    public DateTime StartPeriod
    {
        get => _StartPeriod;
        set => SetField(ref _StartPeriod, value);
    }

    public DateTime EndPeriod
    {
        get => _EndPeriod;
        set => SetField(ref _EndPeriod, value);
    }

    public int ClassId
    {
        get => _ClassId;
        set => SetField(ref _ClassId, value);
    }

    public int? ClassRoomId
    {
        get => _ClassRoomId;
        set => SetField(ref _ClassRoomId, value);
    }

    public int ActivityTypeId
    {
        get => _ActivityTypeId;
        set => SetField(ref _ActivityTypeId, value);
    }

    public ClassRoom ClassRoom
    {
        get => _ClassRoom;
        set => SetField(ref _ClassRoom, value);
    }
    
    public ActivityType ActivityType
    {
        get => _ActivityType;
        set => SetField(ref _ActivityType, value);
    }
}
