using System.Collections.ObjectModel;
using System.Text;
using CommunityToolkit.Mvvm.ComponentModel;
using SchoolApp.Services;

namespace SchoolApp.ViewModels.Admin;

/// <summary>A single month the picker can scope to.</summary>
public class MonthOption : ObservableObject
{
    public string Code { get; set; } = string.Empty;
    public string Display { get; set; } = string.Empty;
    public override string ToString() => Display;
}

/// <summary>A column variant of the FS ledger (Due / Received / Structure).</summary>
public class DemandKindOption : ObservableObject
{
    public string Suffix { get; set; } = string.Empty;
    public string Display { get; set; } = string.Empty;
    public override string ToString() => Display;
}

/// <summary>
/// Class-wise fees **demand** for a chosen month (or all months) — reads the materialized
/// <c>FS</c> ledger. <c>Kind</c> picks which column the demand is read from: Due (B), Received (R),
/// or the raw fee structure (no suffix column).
/// </summary>
public partial class DemandRegisterViewModel : AdminReportViewModel
{
    /// <summary>
    /// Month ladder used by the FS table's per-month columns. Order matters because the
    /// "All months" view simply sums the twelve columns left-to-right.
    /// </summary>
    private static readonly string[] Months =
        { "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec", "Jan", "Feb", "Mar" };

    public ObservableCollection<MonthOption> MonthList { get; } = new();
    public ObservableCollection<DemandKindOption> Kinds { get; } = new();

    [ObservableProperty] private MonthOption? selectedMonth;
    [ObservableProperty] private DemandKindOption? selectedKind;
    /// <summary>'Active' — still-enrolled students. On by default.</summary>
    [ObservableProperty] private bool includeActive = true;
    /// <summary>'Discontinued' — students who left; off by default so the demand totals reflect
    /// what is still owed by current students.</summary>
    [ObservableProperty] private bool includeDiscontinued;

    public DemandRegisterViewModel(DatabaseService db, SessionService session) : base(db, session)
    {
        Title = "Demand Register";

        // "ALL" is a sentinel code; BuildSqlAndParametersAsync tests for it before treating a code
        // as a column prefix.
        MonthList.Add(new MonthOption { Code = "ALL", Display = "All Months" });
        foreach (var m in Months)
        {
            MonthList.Add(new MonthOption { Code = m, Display = m });
        }
        SelectedMonth = MonthList.First();

        // The suffix is appended to a month code to form a column name, e.g. "Apr" + "B" = AprB;
        // the empty suffix selects the bare Apr column.
        Kinds.Add(new DemandKindOption { Suffix = "B", Display = "Due Fees" });
        Kinds.Add(new DemandKindOption { Suffix = "R", Display = "Received Fees" });
        Kinds.Add(new DemandKindOption { Suffix = "", Display = "Fee Structure" });
        SelectedKind = Kinds.First();
    }

    protected override string TotalsColumn => "Total";

    protected override Task<(string Sql, IDictionary<string, object?> Params)> BuildSqlAndParametersAsync()
    {
        // Falls back to the due columns when no kind is picked.
        var suffix = SelectedKind?.Suffix ?? "B";

        // Build the month cast either for a single column or by summing all twelve
        // columns. The "Total" alias is what the DataGrid uses for the column-total
        // strip, so it must always be a single number — even in the All Months case.
        var monthExpr = new StringBuilder();
        // A null month is handled like "All Months", giving twelve month columns plus Total.
        if (SelectedMonth is null || SelectedMonth.Code == "ALL")
        {
            for (int i = 0; i < Months.Length; i++)
            {
                // The trailing comma is left off the last month so the following ", ... as Total"
                // fragment does not produce a double comma.
                monthExpr.Append($"CONVERT(decimal(10,2), SUM({Months[i]}{suffix})) as {Months[i]}{(i == Months.Length - 1 ? "" : ", ")}");
            }
            monthExpr.Append(", CONVERT(decimal(10,2), SUM(");
            for (int i = 0; i < Months.Length; i++)
            {
                // For suffix "R" this builds AprR+MayR+...+MarR, summed per group into Total.
                monthExpr.Append($"{Months[i]}{suffix}");
                if (i < Months.Length - 1) monthExpr.Append('+');
            }
            monthExpr.Append(")) as Total");
        }
        else
        {
            // A single month still gets a Total alias, equal to that month's sum, so the totals
            // strip finds its column.
            monthExpr.Append($"CONVERT(decimal(10,2), SUM({SelectedMonth.Code}{suffix})) as {SelectedMonth.Code}, ");
            monthExpr.Append($"CONVERT(decimal(10,2), SUM({SelectedMonth.Code}{suffix})) as Total");
        }

        // Month codes and suffixes come only from fixed lists set in the constructor and are
        // spliced in as column names, since parameters cannot name columns.
        var sql = $@"
            SELECT (ClassName + '-' + SectionName) as Class, FeesName, {monthExpr}
            FROM FS
            WHERE 1=1";

        var p = new Dictionary<string, object?>();
        AppendClassSectionFilter(ref sql, p);

        // Both flags on or both off adds no Discontinued condition; NULL counts as active.
        if (IncludeActive && !IncludeDiscontinued) sql += " AND (Discontinued = 0 OR Discontinued IS NULL)";
        else if (!IncludeActive && IncludeDiscontinued) sql += " AND Discontinued = 1";

        sql += " GROUP BY ClassName, SectionName, FeesName ORDER BY ClassName, SectionName, FeesName";

        return Task.FromResult((sql, (IDictionary<string, object?>)p));
    }
}
