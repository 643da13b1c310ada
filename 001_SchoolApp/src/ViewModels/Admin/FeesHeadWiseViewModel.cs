/*
 * Lists each fee line received in a date range from FeesGrid, one row per receipt and head,
 * optionally narrowed to one fee head and to a class/section. LoadHeadsAsync fills the head picker
 * from the Fees table and selects an "All Heads" entry with id 0. BuildSqlAndParametersAsync then
 * adds a FeesID condition only when the selected head has a positive id. TotalsColumn names the
 * query's "Total" alias, which holds each line's received amount.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SchoolApp.Services;

namespace SchoolApp.ViewModels.Admin;

/// <summary>A row in the fees-head picker; non-empty FeesId narrows the result.</summary>
public class FeesHead : CommunityToolkit.Mvvm.ComponentModel.ObservableObject
{
    public long FeesId { get; set; }
    public string FeesName { get; set; } = string.Empty;
    public override string ToString() => FeesName;
}

/// <summary>Per-head fee-collected list. Picking an empty head ("All Heads") skips the filter.</summary>
public partial class FeesHeadWiseViewModel : AdminReportViewModel
{
    public ObservableCollection<FeesHead> Heads { get; } = new();

    [ObservableProperty] private FeesHead? selectedHead;

    public FeesHeadWiseViewModel(DatabaseService db, SessionService session) : base(db, session)
    {
        Title = "Fees Head Wise";
    }

    protected override string TotalsColumn => "Total";

    /// <summary>Loads the fees-head master once; subsequent calls are no-ops.</summary>
    [RelayCommand]
    public async Task LoadHeadsAsync()
    {
        // Heads is filled only below, so any entries mean an earlier call already got past the
        // query; an empty list lets a later call try again.
        if (Heads.Count > 0) return;

        await RunAsync(async () =>
        {
            var dt = await Db.QueryAsync("SELECT FeesID, FeesName FROM Fees ORDER BY FeesName");
            Heads.Clear();
            Heads.Add(new FeesHead { FeesId = 0, FeesName = "All Heads" });
            foreach (System.Data.DataRow r in dt.Rows)
            {
                Heads.Add(new FeesHead
                {
                    FeesId = DataTableExtensions.Long(r, "FeesID"),
                    FeesName = DataTableExtensions.Str(r, "FeesName")
                });
            }
            // Selecting the first entry makes the report start unfiltered by head.
            SelectedHead = Heads.First();
        }, "Could not load fees heads.");
    }

    protected override Task<(string Sql, IDictionary<string, object?> Params)> BuildSqlAndParametersAsync()
    {
        var sql = @"
            SELECT VoucherID, FeesName as [Fees Head], PrintDate as Dt, ReceiptNo as [Rec No],
              RegnNo as [Adm No], FirstName as Student,
              (ClassName + '-' + SectionName) as Class, RollNo, RouteName as Route,
              CategoryName as Catg, BusNo, FName as Father, Mobile, FeeMonth as Mnth,
              CONVERT(decimal(10,2), Received) as Total
            FROM FeesGrid
            WHERE TransactionType = 'Fees Receipt' AND Received <> 0
              AND EntryDate >= @fromDate AND EntryDate < @toDate";

        // The upper bound is the start of the day after ToDate, so every time on ToDate is covered.
        var p = new Dictionary<string, object?> { ["fromDate"] = FromDate.Date, ["toDate"] = ToDate.Date.AddDays(1) };
        // Class/section conditions are appended here, before the head condition and ORDER BY,
        // because every appended condition must come before ORDER BY.
        AppendClassSectionFilter(ref sql, p);

        // A null head or an id of 0 or less adds no condition. For example, "All Heads" (0) leaves
        // the query as is, while a head with id 7 appends "AND FeesID = @fid" with fid = 7.
        if (SelectedHead is not null && SelectedHead.FeesId > 0)
        {
            sql += " AND FeesID = @fid";
            p["fid"] = SelectedHead.FeesId;
        }

        sql += " ORDER BY FeesName, EntryDate, ReceiptNo";
        return Task.FromResult((sql, (IDictionary<string, object?>)p));
    }
}
