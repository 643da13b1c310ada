using SchoolApp.Services;

namespace SchoolApp.ViewModels.Admin;

/// <summary>
/// Day-wise collection summary — one row per EntryDate in the selected range.
/// Aggregated from the materialized <c>Voucher</c> table (using the ON* bank/fund columns).
/// </summary>
public class DailySummaryViewModel : AdminReportViewModel
{
    public DailySummaryViewModel(DatabaseService db, SessionService session) : base(db, session)
    {
        Title = "Daily Summary";
    }

    /// <summary>
    /// Names the aliased SUM(ReceiptAmt) column, not the raw Voucher column name.
    /// </summary>
    protected override string TotalsColumn => "Received";

    protected override Task<(string Sql, IDictionary<string, object?> Params)> BuildSqlAndParametersAsync()
    {
        // ByBank adds four ON* columns; if any is NULL for a row, that row's sum is NULL and SUM
        // skips it, so ByCash plus ByBank need not equal Received.
        const string sql = @"
            SELECT EntryDate as Date,
              CONVERT(decimal(10,2), SUM(TotalFees))            as TotalFees,
              CONVERT(decimal(10,2), SUM(LateFees))             as LateFees,
              CONVERT(decimal(10,2), SUM(OldBalance))           as OldBalance,
              CONVERT(decimal(10,2), SUM(MarginDiscountAmount)) as Discount,
              CONVERT(decimal(10,2), SUM(NetFees))              as NetFees,
              CONVERT(decimal(10,2), SUM(ReceiptAmt))           as Received,
              CONVERT(decimal(10,2), SUM(BalAmt))               as Balance,
              CONVERT(decimal(10,2), SUM(ON14))                 as ByCash,
              CONVERT(decimal(10,2), SUM(ON15+ON16+ON7+ON8))    as ByBank
            FROM Voucher
            WHERE EntryDate >= @fromDate AND EntryDate < @toDate
              AND TransactionType = 'Fees Receipt'
            GROUP BY EntryDate
            ORDER BY EntryDate";

        return Task.FromResult((sql, (IDictionary<string, object?>)new Dictionary<string, object?>
        {
            // The upper bound is the start of the day after ToDate, so every time on ToDate is
            // covered.
            ["fromDate"] = FromDate.Date,
            ["toDate"] = ToDate.Date.AddDays(1)
        }));
    }
}
