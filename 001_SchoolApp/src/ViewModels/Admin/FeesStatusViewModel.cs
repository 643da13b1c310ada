/*
 * Builds the fees status report for the admin screens. It fills the head, section, route and bus
 * pick lists from the database, then turns the current picks into a parameterised query over FS
 * that sums each student's fees month by month. Each selection starts null, and the query builder
 * treats null like the "All" entry, so the report can be built before LoadFiltersAsync has filled
 * the lists. ShowFeeStructure and ShowStatus are two views of one flag that chooses which set of
 * monthly columns is summed.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SchoolApp.Services;

namespace SchoolApp.ViewModels.Admin;

public partial class FeesStatusViewModel : AdminReportViewModel
{
    [ObservableProperty] private FeesHead? selectedHead;
    [ObservableProperty] private string? selectedSection;
    [ObservableProperty] private string? selectedRoute;
    [ObservableProperty] private string? selectedBus;
    [ObservableProperty] private bool showFeeStructure;

    /// <summary>
    /// Stores nothing itself: it reads and writes ShowFeeStructure inverted. It returns early when
    /// the flag already holds the requested value, so no change notice is raised then.
    /// </summary>
    public bool ShowStatus
    {
        get => !ShowFeeStructure;
        set
        {
            if (ShowFeeStructure == !value) return;
            ShowFeeStructure = !value;
            OnPropertyChanged(nameof(ShowStatus));
        }
    }

    public ObservableCollection<FeesHead> Heads { get; } = new();
    public ObservableCollection<string> Sections { get; } = new();
    public ObservableCollection<string> Routes { get; } = new();
    public ObservableCollection<string> Buses { get; } = new();

    public FeesStatusViewModel(DatabaseService db, SessionService session) : base(db, session)
    {
        Title = "Fees Status";
    }

    /// <summary>
    /// Raises ShowStatus whenever ShowFeeStructure changes, including when ShowFeeStructure is set
    /// directly, so controls bound to either property stay in step.
    /// </summary>
    partial void OnShowFeeStructureChanged(bool value) => OnPropertyChanged(nameof(ShowStatus));

    [RelayCommand]
    public async Task LoadFiltersAsync()
    {
        await RunAsync(async () =>
        {
            // Each list is queried only while it is empty, so later calls reuse what was loaded
            // and keep the user's current picks. The first entry of each list is an "All"
            // placeholder, and it is also the initial selection.
            if (Heads.Count == 0)
            {
                var t = await Db.QueryAsync("SELECT FeesID, FeesName FROM Fees ORDER BY FeesName");
                Heads.Clear();
                // FeesId 0 marks the placeholder; the query builder adds no head filter for ids of
                // 0 or less.
                Heads.Add(new FeesHead { FeesId = 0, FeesName = "All Heads" });
                foreach (System.Data.DataRow r in t.Rows)
                    Heads.Add(new FeesHead { FeesId = r.Long("FeesID"), FeesName = r.Str("FeesName") });
                SelectedHead = Heads.First();
            }

            if (Sections.Count == 0)
            {
                // Sections come only from student accounts, with the group named either Student or
                // Students, excluding NULL section names.
                var t = await Db.QueryAsync("SELECT DISTINCT SectionName FROM Account WHERE AccountsGroupName IN ('Student','Students') AND SectionName IS NOT NULL ORDER BY SectionName");
                Sections.Clear();
                Sections.Add("All Sections");
                foreach (System.Data.DataRow r in t.Rows) Sections.Add(r.Str("SectionName"));
                SelectedSection = Sections.First();
            }

            if (Routes.Count == 0)
            {
                var t = await Db.QueryAsync("SELECT DISTINCT RouteName FROM Account WHERE AccountsGroupName IN ('Student','Students') AND RouteName IS NOT NULL AND RouteName <> '' ORDER BY RouteName");
                Routes.Clear();
                Routes.Add("All Routes");
                foreach (System.Data.DataRow r in t.Rows) Routes.Add(r.Str("RouteName"));
                SelectedRoute = Routes.First();
            }

            if (Buses.Count == 0)
            {
                var t = await Db.QueryAsync("SELECT DISTINCT BusNo FROM Account WHERE AccountsGroupName IN ('Student','Students') AND BusNo IS NOT NULL AND BusNo <> '' ORDER BY BusNo");
                Buses.Clear();
                Buses.Add("All Buses");
                foreach (System.Data.DataRow r in t.Rows) Buses.Add(r.Str("BusNo"));
                SelectedBus = Buses.First();
            }
        }, "Could not load filters.");
    }

    protected override Task<(string Sql, IDictionary<string, object?> Params)> BuildSqlAndParametersAsync()
    {
        // Picks which monthly column set is summed: with ShowFeeStructure the plain month columns
        // such as Apr, otherwise the columns ending in R such as AprR. The aliases stay Apr to Mar
        // either way; for example, false gives ROUND(SUM(AprR),2) as Apr.
        var suffix = ShowFeeStructure ? "" : "R";
        // The OT1 test keeps rows where OT1 is NULL, which a plain <> would drop because
        // comparisons with NULL are not true in SQL; only rows marked Discontinued are removed.
        var sql = $@"
            SELECT AccountID, RegnNo as [Adm No], FirstName as Student,
                   (ClassName + '-' + SectionName) as Class,
                   FeesName as [Fees Head], CategoryName as Catg,
                   RouteName as Route, BusNo,
                   ROUND(SUM(Apr{suffix}),2) as Apr, ROUND(SUM(May{suffix}),2) as May,
                   ROUND(SUM(Jun{suffix}),2) as Jun, ROUND(SUM(Jul{suffix}),2) as Jul,
                   ROUND(SUM(Aug{suffix}),2) as Aug, ROUND(SUM(Sep{suffix}),2) as Sep,
                   ROUND(SUM(Oct{suffix}),2) as Oct, ROUND(SUM(Nov{suffix}),2) as Nov,
                   ROUND(SUM(Dec{suffix}),2) as [Dec], ROUND(SUM(Jan{suffix}),2) as Jan,
                   ROUND(SUM(Feb{suffix}),2) as Feb, ROUND(SUM(Mar{suffix}),2) as Mar
            FROM FS
            WHERE (OT1 <> 'Discontinued' OR OT1 IS NULL)";

        var p = new Dictionary<string, object?>();
        if (SelectedHead is not null && SelectedHead.FeesId > 0)
        {
            sql += " AND FeesID = @fid";
            p["fid"] = SelectedHead.FeesId;
        }

        // The joiner is " AND " because the WHERE clause already exists at this point.
        AppendClassSectionFilter(ref sql, p, " AND ");

        // Picks whose text begins with "All", matched without regard to case, are the placeholders
        // and add no condition. Real values are bound as parameters rather than spliced into the
        // SQL.
        if (!string.IsNullOrWhiteSpace(SelectedSection) && !SelectedSection.StartsWith("All", StringComparison.OrdinalIgnoreCase))
        {
            sql += " AND SectionName = @sn";
            p["sn"] = SelectedSection;
        }
        if (!string.IsNullOrWhiteSpace(SelectedRoute) && !SelectedRoute.StartsWith("All", StringComparison.OrdinalIgnoreCase))
        {
            sql += " AND RouteName = @rn";
            p["rn"] = SelectedRoute;
        }
        if (!string.IsNullOrWhiteSpace(SelectedBus) && !SelectedBus.StartsWith("All", StringComparison.OrdinalIgnoreCase))
        {
            sql += " AND BusNo = @bn";
            p["bn"] = SelectedBus;
        }

        // Every non-aggregate selected column is grouped, with ClassName and SectionName listed
        // separately because the Class column is built from both.
        sql += @" GROUP BY AccountID, RegnNo, FirstName, ClassName, SectionName,
                          FeesName, CategoryName, RouteName, BusNo
                  ORDER BY ClassName, SectionName, FirstName";
        // Nothing here is awaited, so the result is wrapped in a completed task.
        return Task.FromResult<(string, IDictionary<string, object?>)>((sql, p));
    }
}
