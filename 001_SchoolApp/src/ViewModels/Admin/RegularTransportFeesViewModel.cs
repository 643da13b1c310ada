/*
 * Builds a per-student summary from FS that sums regular and transport fees charged, received and
 * outstanding, with the Reg_Bal column totalled. Class filtering is applied only when a specific
 * class is chosen.
 */
using SchoolApp.Services;

namespace SchoolApp.ViewModels.Admin;

public partial class RegularTransportFeesViewModel : AdminReportViewModel
{
    public RegularTransportFeesViewModel(DatabaseService db, SessionService session) : base(db, session)
    {
        Title = "Regular & Transport";
    }

    /// <summary>
    /// Totals the regular-fees balance column rather than the transport one.
    /// </summary>
    protected override string TotalsColumn => "Reg_Bal";

    protected override Task<(string Sql, IDictionary<string, object?> Params)> BuildSqlAndParametersAsync()
    {
        var sql = @"
            SELECT AccountID, RegnNo, FirstName as Student,
              (ClassName + '-' + SectionName) as Class,
              CategoryName as Category,
              CONVERT(decimal(10,2), ROUND(SUM(Reg),2))  as Regular,
              CONVERT(decimal(10,2), ROUND(SUM(RegR),2)) as Reg_Recd,
              CONVERT(decimal(10,2), ROUND(SUM(RegB),2)) as Reg_Bal,
              CONVERT(decimal(10,2), ROUND(SUM(Trp),2))  as Transport,
              CONVERT(decimal(10,2), ROUND(SUM(TrpR),2)) as Trp_Recd,
              CONVERT(decimal(10,2), ROUND(SUM(TrpB),2)) as Trp_Bal
            FROM FS";
        var p = new Dictionary<string, object?>();
        // With no class selected, or a ClassId of 0 or less, the query stays unfiltered and every
        // student in FS is listed; the class-section filter is not called in that case.
        if (SelectedClass is not null && SelectedClass.ClassId > 0)
        {
            sql += " WHERE 1=1"; // ensure WHERE exists before AND
            AppendClassSectionFilter(ref sql, p, " AND ");
        }
        // Grouping by AccountID keeps students who share a name apart, and ordering ends with
        // AccountID to fix the order of ties.
        sql += @" GROUP BY AccountID, RegnNo, FirstName, ClassName, SectionName, CategoryName
                  ORDER BY ClassName, SectionName, RegnNo, AccountID";
        return Task.FromResult<(string, IDictionary<string, object?>)>((sql, p));
    }
}
