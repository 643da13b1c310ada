using CommunityToolkit.Mvvm.ComponentModel;
using SchoolApp.Services;

namespace SchoolApp.ViewModels.Admin;

/// <summary>
/// Defaulter / “Due Report” — students with a still-outstanding balance, pre-aggregated
/// from the materialized <c>FS</c> table. We sum every month's
/// <c>{Month}B</c> (due) and <c>{Month}R</c> (received) column inline.
/// </summary>
public partial class DefaultersViewModel : AdminReportViewModel
{
    public DefaultersViewModel(DatabaseService db, SessionService session) : base(db, session)
    {
        Title = "Defaulters";
    }

    /// <summary>'Active' filter — students still enrolled and currently billed. Defaults on.</summary>
    [ObservableProperty] private bool includeActive = true;
    /// <summary>'Discontinued' filter — students who left. Defaults off so the totals
    /// reflect what is *currently* outstanding.</summary>
    [ObservableProperty] private bool includeDiscontinued;

    /// <summary>
    /// Names the Balance alias, which is the summed B (due) columns, the same expression as
    /// TotalDue.
    /// </summary>
    protected override string TotalsColumn => "Balance";

    protected override Task<(string Sql, IDictionary<string, object?> Params)> BuildSqlAndParametersAsync()
    {
        var sql = @"
            SELECT AccountId, RegnNo as Adm_No, RollNo, FirstName as Student,
                   FName as Father, City1 as City, RouteName as Route, BusNo,
                   (ClassName + ' - ' + SectionName) as Class, Phone1 as Contact,
                   FMobile as F_Mob, MMobile as M_Mob, CategoryName as Catg, HouseName as House,
                   CONVERT(decimal(10,2), SUM(AprB+MayB+JunB+JulB+AugB+SepB+OctB+NovB+DecB+JanB+FebB+MarB)) as TotalDue,
                   CONVERT(decimal(10,2), SUM(AprR+MayR+JunR+JulR+AugR+SepR+OctR+NovR+DecR+JanR+FebR+MarR)) as Received,
                   CONVERT(decimal(10,2), SUM(AprB+MayB+JunB+JulB+AugB+SepB+OctB+NovB+DecB+JanB+FebB+MarB)) as Balance
            FROM FS
            WHERE 1=1";

        var p = new Dictionary<string, object?>();
        // Must run before the Discontinued condition and the GROUP BY so every condition lands in
        // the WHERE clause.
        AppendClassSectionFilter(ref sql, p);

        // With both flags on or both off, no Discontinued condition is added and every student is
        // listed.
        if (IncludeActive && !IncludeDiscontinued)
        {
            // NULL counts as active, so rows never marked discontinued still appear.
            sql += " AND (Discontinued = 0 OR Discontinued IS NULL)";
        }
        else if (!IncludeActive && IncludeDiscontinued)
        {
            sql += " AND Discontinued = 1";
        }

        // HAVING drops students whose summed due is zero or negative; every non-aggregated column
        // must also be listed in GROUP BY.
        sql += @"
            GROUP BY AccountId, RegnNo, RollNo, FirstName, FName, City1, RouteName, BusNo,
                     ClassName, SectionName, Phone1, FMobile, MMobile, CategoryName, HouseName
            HAVING SUM(AprB+MayB+JunB+JulB+AugB+SepB+OctB+NovB+DecB+JanB+FebB+MarB) > 0
            ORDER BY ClassName, SectionName, RollNo";

        return Task.FromResult((sql, (IDictionary<string, object?>)p));
    }
}
