using System.Data;
using System.Globalization;
using SchoolApp.Services;

namespace SchoolApp.ViewModels;

/// <summary>
/// Typed reads of a relay row (DatabaseService.QueryAsync gives every cell as text); a missing
/// column or a value that does not parse reads as the type's default.
/// </summary>
public static class DataTableExtensions
{
    public static string Str(this DataRow row, string column) => row.GetString(column);

    public static long Long(this DataRow row, string column)
        => long.TryParse(row.GetString(column), NumberStyles.Any, CultureInfo.InvariantCulture, out var v) ? v : 0;

    public static int Integer(this DataRow row, string column)
        => int.TryParse(row.GetString(column), NumberStyles.Any, CultureInfo.InvariantCulture, out var v) ? v : 0;

    public static decimal Decimal(this DataRow row, string column)
        => decimal.TryParse(row.GetString(column), NumberStyles.Any, CultureInfo.InvariantCulture, out var v) ? v : 0;

    public static DateTime Date(this DataRow row, string column)
        => DateTime.TryParse(row.GetString(column), CultureInfo.InvariantCulture, DateTimeStyles.None, out var v) ? v : default;
}
