using System.Text;
using SchoolApp.Services;

namespace SchoolApp.ViewModels.Admin;

/// <summary>
/// Month-by-month fee summary — one row per fee head, one column per April→March month.
/// </summary>
public class FeesMonthlySummaryAdminViewModel : AdminReportViewModel
{
    private static readonly string[] Months =
        { "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec", "Jan", "Feb", "Mar" };

    public FeesMonthlySummaryAdminViewModel(DatabaseService db, SessionService session) : base(db, session)
    {
        Title = "Fees Monthly Summary";
    }

    /// <summary>
    /// No TotalsColumn override here, and no class/section filter: the report always covers every
    /// head across all classes.
    /// </summary>
    protected override Task<(string Sql, IDictionary<string, object?> Params)> BuildSqlAndParametersAsync()
    {
        var monthSum = new StringBuilder();
        for (int i = 0; i < Months.Length; i++)
        {
            // Rows whose FeesValue cannot be converted become NULL and drop out of the SUM; ISNULL
            // turns a month with no rows into 0.
            monthSum.Append($"ISNULL(SUM(CASE WHEN ft.Month1='{Months[i]}' THEN TRY_CONVERT(decimal(18,2), ft.FeesValue) END), 0) as {Months[i]}");
            if (i < Months.Length - 1) monthSum.Append(", ");
        }

        // LEFT JOIN keeps a row even for heads with no transactions in the window
        // (so the admin still sees the head and can tell collection is zero, not missing).
        var sql = $@"
            SELECT f.FeesID, f.FeesName, {monthSum}
            FROM Fees f
            LEFT JOIN FeesTransaction ft
              ON ft.FeesID = f.FeesID
             AND ft.EntryDate >= @fromDate
             AND ft.EntryDate < DATEADD(day, 1, @toDate)
            GROUP BY f.FeesID, f.FeesName
            ORDER BY f.FeesName";

        var p = new Dictionary<string, object?> { ["fromDate"] = FromDate.Date, ["toDate"] = ToDate.Date };
        return Task.FromResult((sql, (IDictionary<string, object?>)p));
    }
}
