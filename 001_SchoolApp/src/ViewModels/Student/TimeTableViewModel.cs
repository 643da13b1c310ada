/*
 * Loads every timetable period for the student's class and section into Slots, ordered by weekday
 * and then by period. It also exposes the current weekday name as Today.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SchoolApp.Models;
using SchoolApp.Services;

namespace SchoolApp.ViewModels.Student;

public partial class TimeTableViewModel : BaseViewModel
{
    private readonly DatabaseService _db;
    private readonly SessionService _session;

    public ObservableCollection<TimeTableSlot> Slots { get; } = new();

    [ObservableProperty] private string today = string.Empty;

    public TimeTableViewModel(DatabaseService db, SessionService session)
    {
        _db = db; _session = session;
        Title = "Time Table";
        // Today is the day name, computed once at construction in the current culture's format.
        Today = DateTime.Today.ToString("dddd");
    }

    [RelayCommand]
    public async Task LoadAsync()
    {
        await RunAsync(async () =>
        {
            // Unlike homework and resources, there is no NULL-section fallback here. Rows must
            // match the section exactly, and a null session section matches nothing, because SQL
            // equality with NULL is never true. AccountName is aliased to Teacher, which is the
            // name read below.
            var dt = await _db.QueryAsync(@"
                SELECT WeekDayName, WeekDayID, PeriodNo, SubjectName, ClassName, SectionName,
                       AccountName as Teacher
                FROM TeacherPeriods
                WHERE ClassID = @classId AND SectionID = @sectionId
                ORDER BY WeekDayID, PeriodNo",
                new Dictionary<string, object?>
                {
                    ["classId"] = _session.ClassId,
                    ["sectionId"] = _session.SectionId
                });
            Slots.Clear();
            foreach (System.Data.DataRow r in dt.Rows)
                Slots.Add(new TimeTableSlot
                {
                    WeekDay     = r.Str("WeekDayName"),
                    WeekDayId   = r.Integer("WeekDayID"),
                    PeriodNo    = r.Integer("PeriodNo"),
                    Subject     = r.Str("SubjectName"),
                    Teacher     = r.Str("Teacher")
                });
            IsEmpty = Slots.Count == 0;
        }, "Could not load time table.");
    }
}
