/*
 * Backs the teacher home screen by building a time-of-day greeting and the teacher's name and
 * initials from the session. It also fills RecentActivity with the newest circulars and homework
 * created under the session's mobile number. Apart from Title and the date, the screen's values
 * are filled only when LoadAsync runs. The navigation commands jump to Shell routes. Logout asks
 * for confirmation, unregisters the device, ends the session and moves to the token screen.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SchoolApp.Models;
using SchoolApp.Services;

namespace SchoolApp.ViewModels.Teacher;

/// <summary>Teacher dashboard.</summary>
public partial class TeacherDashboardViewModel : BaseViewModel
{
    private readonly DatabaseService _db;
    private readonly SessionService _session;
    private readonly DeviceRegistrationService _devices;

    public ObservableCollection<TeacherActivity> RecentActivity { get; } = [];

    [ObservableProperty] private string greeting = string.Empty;
    [ObservableProperty] private string teacherName = string.Empty;
    /// <summary>
    /// Formatted once when the view model is built, so it does not change if the screen stays open
    /// past midnight.
    /// </summary>
    [ObservableProperty] private string today = System.DateTime.Today.ToString("dddd, dd MMM yyyy");
    [ObservableProperty] private string initials = "T";

    public TeacherDashboardViewModel(DatabaseService db, SessionService session, DeviceRegistrationService devices)
    {
        _db = db;
        _session = session;
        _devices = devices;
        Title = "Home";
    }

    [RelayCommand]
    public async Task LoadAsync()
    {
        var hour = System.DateTime.Now.Hour;
        // Hours 0–11 give "Hello,", 12–16 give "Good Afternoon,", and 17 onward gives "Good
        // Evening,"; for example, 16:59 has hour 16 and still reads afternoon.
        Greeting = hour < 12 ? "Hello," : hour < 17 ? "Good Afternoon," : "Good Evening,";
        TeacherName = _session.AccountName;
        Initials = _session.Initials;

        // The inner TOP 5 clauses each take the five newest rows of one table, and the outer ORDER BY picks
        // the five newest of those ten. The same mobile number goes in twice under two names, one
        // for each branch of the union.
        await RunAsync(async () =>
        {
            // Live data: recent circulars/homework created by this teacher.
            var dt = await _db.QueryAsync(@"
                SELECT TOP 5 * FROM (
                    SELECT * FROM (SELECT TOP 5 'Circular' as Type, Title as Title, CreatedOn FROM Circulars WHERE CreatedBy = @mobile1 ORDER BY CreatedOn DESC) c
                    UNION ALL
                    SELECT * FROM (SELECT TOP 5 'Homework' as Type, Subject as Title, CreatedOn FROM Homework WHERE CreatedBy = @mobile2 ORDER BY CreatedOn DESC) h
                ) t ORDER BY CreatedOn DESC",
                new Dictionary<string, object?>
                {
                    ["mobile1"] = _session.Mobile,
                    ["mobile2"] = _session.Mobile,
                });
            
            // Clearing happens only after the query returns, so a failed query leaves the previous
            // list in place, and a reload replaces the list rather than appending to it.
            RecentActivity.Clear();
            foreach (System.Data.DataRow r in dt.Rows)
            {
                RecentActivity.Add(new TeacherActivity
                {
                    Type = r.Str("Type"),
                    Title = r.Str("Title"),
                    CreatedOn = r.Date("CreatedOn")
                });
            }
        }, "Could not load recent activity.");
    }

    [RelayCommand] private Task GoToCircularAsync() => Shell.Current.GoToAsync("//create/circular");
    [RelayCommand] private Task GoToHomeworkAsync() => Shell.Current.GoToAsync("//create/homework");
    [RelayCommand] private Task GoToResourceAsync() => Shell.Current.GoToAsync("//create/resource");
    [RelayCommand] private Task GoToAttendanceAsync() => Shell.Current.GoToAsync("//attendance");

    [RelayCommand]
    private async Task LogoutAsync()
    {
        // Choosing "No" returns before anything changes, so the device stays registered and the
        // session stays active.
        if (!await Application.Current!.Windows[0].Page!.DisplayAlert("Logout", "Are you sure?", "Yes", "No")) return;
        await _devices.UnregisterAsync();
        _session.Logout();
        Navigation.GoToToken();
    }
}
