using SchoolApp.Services;

namespace SchoolApp.ViewModels.Admin;

/// <summary>Materialized FeesGrid totals grouped by Fees head, optional class/section.</summary>
public class ConsolidatedFeesViewModel : AdminReportViewModel
{
    public ConsolidatedFeesViewModel(DatabaseService db, SessionService session) : base(db, session)
    {
        Title = "Consolidated Fees";
    }

    /// <summary>
    /// Must match an alias in the SELECT below; Recd_Fees is the summed Received column.
    /// </summary>
    protected override string TotalsColumn => "Recd_Fees";

    protected override Task<(string Sql, IDictionary<string, object?> Params)> BuildSqlAndParametersAsync()
    {
        var sql = @"
            SELECT FeesID, FeesName as [Fees Head],
              CONVERT(decimal(10,2), SUM(Total))    as Total_Fees,
              CONVERT(decimal(10,2), SUM(Received)) as Recd_Fees,
              CONVERT(decimal(10,2), SUM(Balance))  as Bal
            FROM FeesGrid
            WHERE TransactionType = 'Fees Receipt' AND Received <> 0
              AND EntryDate >= @fromDate AND EntryDate < @toDate";

        // The upper bound is the start of the day after ToDate, so every time on ToDate is covered.
        var p = new Dictionary<string, object?> { ["fromDate"] = FromDate.Date, ["toDate"] = ToDate.Date.AddDays(1) };
        AppendClassSectionFilter(ref sql, p);
        // GROUP BY is appended after the class/section filter so those conditions stay inside the
        // WHERE clause.
        sql += " GROUP BY FeesID, FeesName ORDER BY FeesName";

        return Task.FromResult((sql, (IDictionary<string, object?>)p));
    }
}
