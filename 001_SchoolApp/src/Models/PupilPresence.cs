/*
 * Describes one day's attendance of a pupil, with IPresent as the shared contract for presence,
 * online state, lateness and comment.
 */
using SchoolApp.Base.ViewModels;
using System.Collections.Generic;

namespace SchoolApp.Models;

/// <summary>
/// IsPresent and IsOnline are nullable, so each can be left unset as well as true or false.
/// </summary>
public interface IPresent
{
    bool? IsPresent { get; set; }

    bool? IsOnline { get; set; }

    /// <summary>
    /// A plain int with no bound set by the interface.
    /// </summary>
    int LatenessTime { get; set; }

    string Comment { get; set; }
}

/// <summary>
/// Adds the day, an absence reason and a list of attendance times, all kept as strings.
/// </summary>
public class PupilPresence : BaseEntityModel, IPresent
{
    private string _Day;
    public string Day
    {
        get => _Day;
        set => SetField(ref _Day, value);
    }

    private bool? _IsPresent;
    public bool? IsPresent
    {
        get => _IsPresent;
        set => SetField(ref _IsPresent, value);
    }

    private bool? _IsOnline;
    public bool? IsOnline
    {
        get => _IsOnline;
        set => SetField(ref _IsOnline, value);
    }

    private int _LatenessTime;
    public int LatenessTime
    {
        get => _LatenessTime;
        set => SetField(ref _LatenessTime, value);
    }

    private string _Comment;
    public string Comment
    {
        get => _Comment;
        set => SetField(ref _Comment, value);
    }

    private string _AbsenceReason;
    public string AbsenceReason
    {
        get => _AbsenceReason;
        set => SetField(ref _AbsenceReason, value);
    }

    private List<string> _AttendanceTimes;
    public List<string> AttendanceTimes
    {
        get => _AttendanceTimes;
        set => SetField(ref _AttendanceTimes, value);
    }
}
