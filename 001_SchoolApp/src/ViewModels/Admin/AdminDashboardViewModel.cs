/*
 * Loads an admin dashboard: LoadAsync copies the signed-in name and initials from the session,
 * then, inside RunAsync, runs five database queries for headline counts, today's fee receipts and
 * a seven-day receipt trend, which it turns into a Microcharts bar chart. The navigation commands
 * only route through Shell. Logout asks for confirmation, then unregisters the device, clears the
 * session and navigates away, in that order.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microcharts;
using SchoolApp.Services;
using SkiaSharp;

namespace SchoolApp.ViewModels.Admin;

public partial class AdminDashboardViewModel : BaseViewModel
{
    private readonly DatabaseService _db;
    private readonly SessionService _session;
    private readonly DeviceRegistrationService _devices;

    [ObservableProperty] private string adminName = string.Empty;
    [ObservableProperty] private string today = DateTime.Today.ToString("dddd, dd MMM yyyy");
    [ObservableProperty] private string initials = "A";

    [ObservableProperty] private long totalStudents;
    [ObservableProperty] private long totalTeachers;
    [ObservableProperty] private long pendingDefaulters;
    [ObservableProperty] private decimal todaysCollection;
    public ObservableCollection<DailyCollection> Last7Days { get; } = new();
    [ObservableProperty] private Chart? collectionChart;

    public AdminDashboardViewModel(DatabaseService db, SessionService session, DeviceRegistrationService devices)
    {
        _db = db; _session = session; _devices = devices;
        Title = "Admin Panel";
    }

    [RelayCommand]
    public async Task LoadAsync()
    {
        AdminName = _session.AccountName;
        Initials = _session.Initials;

        await RunAsync(async () =>
        {
            var studentsScalar = await _db.ExecuteScalarAsync(
                "SELECT COUNT(*) FROM Account WHERE AccountsGroupID IN (97) AND (OT1 <> 'Discontinued' OR OT1 IS NULL)");
            // A null or DBNull scalar becomes 0 instead of reaching Convert, which would fail on
            // DBNull; the same guard repeats for each count and for the sum.
            TotalStudents = studentsScalar is null or DBNull ? 0 : Convert.ToInt64(studentsScalar);

            var teachersScalar = await _db.ExecuteScalarAsync(
                @"SELECT COUNT(*) FROM Account WHERE AccountsGroupID = 96");
            TotalTeachers = teachersScalar is null or DBNull ? 0 : Convert.ToInt64(teachersScalar);

            // COUNT(DISTINCT AccountID) counts an account once even if it has several FS rows
            // whose twelve month columns add up to more than zero.
            var pendingScalar = await _db.ExecuteScalarAsync(
                @"SELECT COUNT(DISTINCT AccountID) FROM FS WHERE AprB+MayB+JunB+JulB+AugB+SepB+OctB+NovB+DecB+JanB+FebB+MarB > 0");
            PendingDefaulters = pendingScalar is null or DBNull ? 0 : Convert.ToInt64(pendingScalar);

            var collScalar = await _db.ExecuteScalarAsync(@"
                SELECT ISNULL(SUM(ReceiptAmt),0) FROM Voucher
                WHERE TransactionType = 'Fees Receipt'
                  AND CAST(EntryDate as DATE) = CAST(GETDATE() as DATE)");
            TodaysCollection = collScalar is null or DBNull ? 0 : Convert.ToDecimal(collScalar);

            // Last 7 days collection chart
            var trend = await _db.QueryAsync(@"
                SELECT CAST(EntryDate as DATE) as Day, SUM(ReceiptAmt) as Total
                FROM Voucher
                WHERE TransactionType = 'Fees Receipt'
                  AND EntryDate >= DATEADD(day, -6, CAST(GETDATE() as DATE))
                GROUP BY CAST(EntryDate as DATE)
                ORDER BY Day");

            // Clearing first keeps repeated LoadAsync calls from appending a second week of
            // entries.
            Last7Days.Clear();
            // Days with no receipts are missing from the grouped query, so they are absent here
            // and get 0 in the loop below.
            var dict = new Dictionary<DateTime, decimal>();
            foreach (System.Data.DataRow r in trend.Rows)
                dict[r.Date("Day")] = r.Decimal("Total");

            var entries = new List<ChartEntry>();
            // Walks from six days ago down to today, so entries run oldest to newest and there are
            // always seven of them; if today is Wednesday, i = 6 gives the previous Thursday and i
            // = 0 gives Wednesday.
            for (int i = 6; i >= 0; i--)
            {
                var d = DateTime.Today.AddDays(-i);
                // The lookup matches only when the Day read from the row equals the midnight date
                // produced by DateTime.Today.AddDays.
                var amt = dict.TryGetValue(d, out var val) ? val : 0m;
                Last7Days.Add(new DailyCollection { Date = d, Amount = amt });
                // Days with zero receipts get an empty ValueLabel, so their bars show no "0".
                entries.Add(new ChartEntry((float)amt)
                {
                    Label = d.ToString("ddd"),
                    ValueLabel = amt > 0 ? amt.ToString("N0") : "",
                    Color = SKColor.Parse("#0B6E4F"),
                    TextColor = SKColor.Parse("#1A2E25"),
                    ValueLabelColor = SKColor.Parse("#0B6E4F"),
                });
            }
            // Each load assigns a new chart object, so the generated property sees a different
            // reference and raises its change notification for the view.
            CollectionChart = new BarChart
            {
                Entries = entries,
                LabelTextSize = 26,
                LabelOrientation = Orientation.Horizontal,
                ValueLabelOrientation = Orientation.Horizontal,
                BackgroundColor = SKColor.Parse("#FFFFFF"),
            };
        }, "Could not load dashboard.");
    }

    [RelayCommand]
    private Task GoToFeesRegisterAsync() => Shell.Current.GoToAsync("//fees/register");
    [RelayCommand]
    private Task GoToDefaultersAsync() => Shell.Current.GoToAsync("//reports/defaulters");
    [RelayCommand]
    private Task GoToStrengthAsync() => Shell.Current.GoToAsync("//reports/strength");
    [RelayCommand]
    private Task GoToDailyAsync() => Shell.Current.GoToAsync("//fees/daily");
    [RelayCommand]
    private async Task LogoutAsync()
    {
        // If the user declines, the method returns before anything is unregistered or cleared.
        if (!await Application.Current!.Windows[0].Page!.DisplayAlert("Logout", "Are you sure?", "Yes", "No")) return;
        await _devices.UnregisterAsync();
        _session.Logout();
        Navigation.GoToToken();
    }
}

/// <summary>
/// Holds one day of Last7Days; DayLabel shows the short weekday and the two-digit day of the month,
/// such as "Wed 05".
/// </summary>
public class DailyCollection : ObservableObject
{
    public DateTime Date { get; set; }
    public decimal Amount { get; set; }
    public string DayLabel => Date.ToString("ddd dd");
}
