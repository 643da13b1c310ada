using System.Collections.ObjectModel;
using System.Data;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SchoolApp.Models;
using SchoolApp.Services;

namespace SchoolApp.ViewModels.Admin;

/// <summary>
/// Base of the admin reports: a date range and an optional class (and section), the SQL each
/// report builds, its rows in Results and the sum of its TotalsColumn in TotalsLine.
/// </summary>
public abstract partial class AdminReportViewModel : BaseViewModel
{
    protected readonly DatabaseService Db;
    protected readonly SessionService Session;

    [ObservableProperty] private DateTime fromDate = DateTime.Today;
    [ObservableProperty] private DateTime toDate = DateTime.Today;
    [ObservableProperty] private DataTable? results;
    [ObservableProperty] private bool showTotals;
    [ObservableProperty] private string totalsLine = string.Empty;
    [ObservableProperty] private ClassItem? selectedClass;

    public ObservableCollection<ClassItem> Classes { get; } = new();

    protected AdminReportViewModel(DatabaseService db, SessionService session)
    {
        Db = db;
        Session = session;
    }

    /// <summary>The column summed into TotalsLine; none unless a report names one.</summary>
    protected virtual string? TotalsColumn => null;

    protected abstract Task<(string Sql, IDictionary<string, object?> Params)> BuildSqlAndParametersAsync();

    /// <summary>Adds the picked class, and its section when it has one, to the WHERE clause.</summary>
    protected void AppendClassSectionFilter(ref string sql, IDictionary<string, object?> p, string joiner = " AND ")
    {
        if (SelectedClass is null || SelectedClass.ClassId <= 0)
            return;
        sql += joiner + "ClassID = @classId";
        p["classId"] = SelectedClass.ClassId;
        if (SelectedClass.SectionId > 0)
        {
            sql += " AND SectionID = @sectionId";
            p["sectionId"] = SelectedClass.SectionId;
        }
    }

    [RelayCommand]
    private Task Run() => RunAsync(async () =>
    {
        var (sql, p) = await BuildSqlAndParametersAsync();
        Results = await Db.QueryAsync(sql, p);
        ShowTotals = TotalsColumn is not null && Results.Columns.Contains(TotalsColumn);
        TotalsLine = ShowTotals
            ? $"{Results.Rows.Count} rows · {TotalsColumn}: {Results.Rows.Cast<DataRow>().Sum(r => r.Decimal(TotalsColumn!)):N2}"
            : string.Empty;
    }, "Could not run the report.");

    [RelayCommand]
    private async Task LoadClasses()
    {
        var rows = await Db.QueryAsync(ClassSectionLoader.CombinedSql);
        Classes.Clear();
        foreach (DataRow r in rows.Rows)
            Classes.Add(new ClassItem(r.Long("ClassID"), r.Str("ClassName"), r.Long("SectionID"), r.Str("SectionName")));
    }
}
