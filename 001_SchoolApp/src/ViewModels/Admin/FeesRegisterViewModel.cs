/*
 * Lists every fee receipt in the Voucher table within a date range, one row per receipt, with an
 * optional class/section filter. Amounts go through TRY_CONVERT, so a value that cannot convert
 * shows as NULL instead of failing the whole query. TotalsColumn names the "Recd Amt" alias.
 */
using SchoolApp.Services;

namespace SchoolApp.ViewModels.Admin;

/// <summary>
/// Date-range register of all fee receipts (Voucher) with optional class/section filters.
/// </summary>
public class FeesRegisterViewModel : AdminReportViewModel
{
    public FeesRegisterViewModel(DatabaseService db, SessionService session) : base(db, session)
    {
        Title = "Fees Register";
    }

    protected override string TotalsColumn => "Recd Amt";

    protected override Task<(string Sql, IDictionary<string, object?> Params)> BuildSqlAndParametersAsync()
    {
        var sql = @"
            SELECT
              PrintDate as Dt, ReceiptNo as [Rec No], RegnNo as [Adm No], RollNo,
              FirstName as Student, (ClassName + '-' + SectionName) as Class,
              CategoryName as Category, RouteName as Route,
              MonthsSelected as Mnth,
              TRY_CONVERT(decimal(10,2), TotalFees) as Fees,
              TRY_CONVERT(decimal(10,2), LateFees) as [Late Fee],
              TRY_CONVERT(decimal(10,2), OldBalance) as [Ledger Amt],
              TRY_CONVERT(decimal(10,2), MarginDiscountAmount) as Discount,
              TRY_CONVERT(decimal(10,2), NetFees) as Total,
              TRY_CONVERT(decimal(10,2), ReceiptAmt) as [Recd Amt],
              TRY_CONVERT(decimal(10,2), BalAmt) as Balance,
              Reason
            FROM dbo.Voucher
            WHERE EntryDate >= @fromDate
              AND EntryDate < DATEADD(day, 1, @toDate)
              AND TransactionType = 'Fees Receipt'";

        // toDate is the bare date because the SQL adds the day itself. For example, ToDate of 10
        // March becomes an exclusive bound of 11 March 00:00, which covers every time on 10 March.
        var p = new Dictionary<string, object?> { ["fromDate"] = FromDate.Date, ["toDate"] = ToDate.Date };
        AppendClassSectionFilter(ref sql, p);

        // VoucherID breaks ties between receipts with the same date and receipt number, so their
        // order stays the same between runs.
        sql += " ORDER BY EntryDate, ReceiptNo, VoucherID";
        return Task.FromResult((sql, (IDictionary<string, object?>)p));
    }
}
