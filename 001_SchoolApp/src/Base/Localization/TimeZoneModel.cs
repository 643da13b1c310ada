/*
 * Holds one selectable time zone, with a fixed offset, a mobile and a server zone id, and display
 * text built from the offset; for example, an Offset of -3:30 gives "(GMT-03:30) Newfoundland".
 */
namespace SchoolApp.Base.Localization;

public class TimeZoneModel
{
    public string? Id { get; set; }

    public string? Name { get; set; }

    public string ShortName =>
        Offset.HasValue
            ? $"GMT{(Offset.Value >= TimeSpan.Zero ? "+" : "-")}{Offset.Value:hh\\:mm}"
            : string.Empty;

    public string DisplayName =>
        $"{(!string.IsNullOrEmpty(ShortName) ? $"({ShortName}) " : string.Empty)}{Name}";

    public TimeSpan? Offset { get; set; }

    public string? MobileTimeZoneId { get; set; }

    public string? ServerTimeZoneId { get; set; }
}
