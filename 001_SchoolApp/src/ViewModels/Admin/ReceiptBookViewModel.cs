/*
 * Builds the receipt book query: fee receipt vouchers whose entry date falls in the From to To
 * range, one row per voucher, with the amount split into cash and bank portions.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SchoolApp.Services;

namespace SchoolApp.ViewModels.Admin;

public partial class ReceiptBookViewModel : AdminReportViewModel
{
    [ObservableProperty] private bool includeBankDetails;

    public ReceiptBookViewModel(DatabaseService db, SessionService session) : base(db, session)
    {
        Title = "Receipt Book";
    }

    /// <summary>
    /// Names the Receipt Amt alias from the SELECT as the column to total.
    /// </summary>
    protected override string TotalsColumn => "Receipt Amt";

    protected override Task<(string Sql, IDictionary<string, object?> Params)> BuildSqlAndParametersAsync()
    {
        // Adds four bank columns to the end of the select list only when bank details are
        // requested; the leading comma joins them after Mode.
        string bankCols = IncludeBankDetails
            ? ", BankName, ChequeNo, ChequeDate, OT6 as UTRNo1"
            : "";
        // By Bank is the sum of ON15, ON16, ON7 and ON8, converted to two decimals like the other
        // amounts.
        var sql = $@"
            SELECT VoucherID, PrintDate as Dt, ReceiptNo, FirstName as Student, FName as Father,
              ClassName as Class, SectionName as Sec, RegnNo as [Adm No], RollNo as [Roll No],
              CONVERT(decimal(10,2), ReceiptAmt) as [Receipt Amt],
              CONVERT(decimal(10,2), ON14) as [By Cash],
              CONVERT(decimal(10,2), ON15+ON16+ON7+ON8) as [By Bank],
              PaymentMode as Mode{bankCols}
            FROM Voucher
            WHERE EntryDate >= @fromDate AND EntryDate < @toDate
              AND TransactionType = 'Fees Receipt'";
        // Only the date part of each bound is passed; the upper bound is the day after To and is
        // exclusive, so an EntryDate carrying any time on the To day is kept.
        var p = new Dictionary<string, object?>
        {
            ["fromDate"] = FromDate.Date,
            ["toDate"] = ToDate.Date.AddDays(1)
        };
        AppendClassSectionFilter(ref sql, p, " AND ");
        // VoucherID comes last so receipts that match on every other key still sort in a fixed
        // order.
        sql += " ORDER BY EntryDate, ReceiptNo, ClassName, SectionName, RegnNo, VoucherID";
        return Task.FromResult<(string, IDictionary<string, object?>)>((sql, p));
    }
}
