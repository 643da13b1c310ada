/*
 * Builds the student home screen from two sources. A greeting and identity header come from the
 * session, and today's attendance, a pending fee total, the three newest circulars and the two
 * newest homework items are loaded from the database in parallel. After loading, it starts the
 * notification poller and triggers an immediate poll. LogoutAsync reverses this: after
 * confirmation it stops the poller, unregisters the device, clears the session and navigates away.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Graphics;
using SchoolApp.Models;
using SchoolApp.Services;

namespace SchoolApp.ViewModels.Student;

public partial class StudentDashboardViewModel : BaseViewModel
{
    private readonly DatabaseService _db;
    private readonly SessionService _session;
    private readonly NotificationPoller _poller;
    private readonly DeviceRegistrationService _devices;

    [ObservableProperty] private string greeting = string.Empty;
    [ObservableProperty] private string studentName = string.Empty;
    [ObservableProperty] private string classSection = string.Empty;
    [ObservableProperty] private string initials = "S";
    [ObservableProperty] private string attendanceStatus = "—";
    /// <summary>
    /// Starting color, which is also reused for the not-marked and unrecognized attendance cases.
    /// </summary>
    [ObservableProperty] private Color attendanceColor = Color.FromArgb("#4A7A63");
    [ObservableProperty] private decimal pendingFees;
    [ObservableProperty] private int circularCount;
    [ObservableProperty] private int homeworkCount;

    public ObservableCollection<CircularModel> RecentCirculars { get; } = new();
    public ObservableCollection<HomeworkModel> RecentHomework { get; } = new();

    public StudentDashboardViewModel(DatabaseService db, SessionService session,
                                     NotificationPoller poller, DeviceRegistrationService devices)
    {
        _db = db; _session = session; _poller = poller; _devices = devices;
        Title = "Home";
    }

    [RelayCommand]
    public async Task LoadAsync()
    {
        // The greeting bands are half-open: hour 11 gives morning, hours 12 through 16 give
        // afternoon, and hour 17 onwards gives evening.
        var h = DateTime.Now.Hour;
        Greeting = h < 12 ? "Good Morning," : h < 17 ? "Good Afternoon," : "Good Evening,";
        StudentName = _session.AccountName;
        // With no section name only the class name shows, which avoids a dangling separator.
        ClassSection = string.IsNullOrEmpty(_session.SectionName)
            ? _session.ClassName
            : $"{_session.ClassName} - {_session.SectionName}";
        Initials = _session.Initials;

        // The four loaders run concurrently, and each writes only its own properties or
        // collection, so the order in which they finish does not change the result.
        await RunAsync(async () =>
        {
            await Task.WhenAll(LoadAttendanceTodayAsync(), LoadFeesAsync(),
                               LoadCircularsAsync(), LoadHomeworkAsync());
        }, "Could not load your dashboard.");

        // Polling starts after the loads finish. PollNowAsync is not awaited, so LoadAsync returns
        // without waiting for the first poll.
        _poller.Start();
        _ = _poller.PollNowAsync();
    }

    private async Task LoadAttendanceTodayAsync()
    {
        var today = DateTime.Today;
        // Trimming RegnNo and casting EntryDate to a date lets stored values with padding or a
        // time part still match today's date.
        var dt = await _db.QueryAsync(
            "SELECT TOP 1 Entry FROM Attendance WHERE LTRIM(RTRIM(RegnNo)) = @regnNo AND CAST(EntryDate as DATE) = @date",
            new Dictionary<string, object?>
            {
                ["regnNo"] = _session.RegnNo,
                ["date"] = today
            });
        if (dt.Rows.Count == 0)
        {
            AttendanceStatus = "Not Marked";
            AttendanceColor = Color.FromArgb("#4A7A63");
            return;
        }
        // The entry is trimmed and upper-cased before matching, so " p " becomes "P" and shows
        // Present. Any other code is shown as it is, with the neutral color.
        var e = (dt.Rows[0]["Entry"]?.ToString() ?? "").Trim().ToUpperInvariant();
        switch (e)
        {
            case "P": AttendanceStatus = "Present"; AttendanceColor = Color.FromArgb("#2E7D32"); break;
            case "A": AttendanceStatus = "Absent"; AttendanceColor = Color.FromArgb("#E53935"); break;
            case "L": AttendanceStatus = "Leave"; AttendanceColor = Color.FromArgb("#F5A623"); break;
            default: AttendanceStatus = e; AttendanceColor = Color.FromArgb("#4A7A63"); break;
        }
    }

    private async Task LoadFeesAsync()
    {
        // Adds twelve columns in each FS row for the account and sums the rows. ISNULL turns the
        // NULL that SUM returns when there are no rows into 0. A row with any NULL column adds up
        // to NULL and is left out of the SUM.
        var sumResult = await _db.ExecuteScalarAsync(
            @"SELECT ISNULL(SUM(AprB+MayB+JunB+JulB+AugB+SepB+OctB+NovB+DecB+JanB+FebB+MarB),0)
              FROM FS WHERE AccountID = @accountId",
            new Dictionary<string, object?> { ["accountId"] = _session.AccountId });
        // A null or DBNull scalar still yields 0.
        PendingFees = sumResult is null or DBNull ? 0 : Convert.ToDecimal(sumResult);
    }

    private async Task LoadCircularsAsync()
    {
        // The DISTINCT subquery removes duplicate link matches before TOP 3 picks the three newest
        // rows by CreatedOn.
        var dt = await _db.QueryAsync(@"
            SELECT TOP 3 * FROM (
                SELECT DISTINCT c.CircularId, c.Title, c.Description, c.FilePath, c.CreatedOn, c.CreatedBy
                FROM Circulars c
                INNER JOIN CircularClasses cc ON c.CircularId = cc.CircularId
                WHERE cc.ClassID = @classId
                  AND (cc.SectionID IS NULL OR cc.SectionID = @sectionId)
            ) t ORDER BY t.CreatedOn DESC",
            new Dictionary<string, object?>
            {
                ["classId"] = _session.ClassId,
                ["sectionId"] = _session.SectionId
            });
        RecentCirculars.Clear();
        foreach (System.Data.DataRow r in dt.Rows)
            RecentCirculars.Add(new CircularModel
            {
                CircularId  = r.Long("CircularId"),
                Title       = r.Str("Title"),
                Description = r.Str("Description"),
                FilePath    = r.Str("FilePath"),
                CreatedOn   = r.Date("CreatedOn"),
                CreatedBy   = r.Str("CreatedBy")
            });
        // CircularCount counts only the loaded rows, so it is at most 3 and is not the total for
        // the class.
        CircularCount = RecentCirculars.Count;
    }

    private async Task LoadHomeworkAsync()
    {
        var dt = await _db.QueryAsync(@"
            SELECT TOP 2 * FROM (
                SELECT DISTINCT h.HomeworkId, h.Subject, h.Description, h.DueDate, h.FilePath, h.CreatedBy, h.CreatedOn
                FROM Homework h
                INNER JOIN HomeworkClasses hc ON h.HomeworkId = hc.HomeworkId
                WHERE hc.ClassId = @classId
                  AND (hc.SectionID IS NULL OR hc.SectionID = @sectionId)
            ) t ORDER BY t.CreatedOn DESC",
            new Dictionary<string, object?>
            {
                ["classId"] = _session.ClassId,
                ["sectionId"] = _session.SectionId
            });
        RecentHomework.Clear();
        foreach (System.Data.DataRow r in dt.Rows)
            RecentHomework.Add(new HomeworkModel
            {
                HomeworkId  = r.Long("HomeworkId"),
                Subject     = r.Str("Subject"),
                Description = r.Str("Description"),
                DueDate     = r.Date("DueDate"),
                FilePath    = r.Str("FilePath"),
                CreatedBy   = r.Str("CreatedBy"),
                CreatedOn   = r.Date("CreatedOn")
            });
        // HomeworkCount is likewise capped, at 2.
        HomeworkCount = RecentHomework.Count;
    }

    [RelayCommand]
    private async Task LogoutAsync()
    {
        // Assumes that a first window with a page exists; the null-forgiving operators let a
        // missing one throw.
        var confirm = await Application.Current!.Windows[0].Page!
            .DisplayAlert("Logout", "Are you sure you want to log out?", "Yes", "No");
        if (!confirm) return;

        // The teardown runs in this order: stop polling, remove the device registration, clear the
        // session, then navigate.
        _poller.Stop();
        await _devices.UnregisterAsync();
        _session.Logout();
        Navigation.GoToToken();
    }
}
