using System;
using System.Globalization;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Controls;

namespace SchoolApp.Converters;

/// <summary>
/// Converts textual status / attendance tags coming from the backend into a colour.
/// Unknown values fall back to a muted green.
/// </summary>
public sealed class StatusToColorConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Null becomes an empty string and falls to the muted-green fallback. Trimming and
        // invariant lowercasing make matching ignore surrounding spaces and case, so " Present "
        // and "PRESENT" both map to green.
        var key = (value?.ToString() ?? "").Trim().ToLowerInvariant();

        // Each arm is an exact match on the whole normalised key, so partial words such as "paid
        // late" fall through to the fallback.
        return key switch
        {
            // positive / paid / present  -> green
            "present" or "p" or "paid" or "approved" or "success"
                                            => Color.FromArgb("#2E7D32"),
            // negative / absent / failed   -> red
            "absent" or "a" or "overdue" or "rejected" or "fail" or "failed" or "danger" or "error"
                                            => Color.FromArgb("#E53935"),
            // neutral / leave / pending  -> amber
            "leave" or "l" or "pending" or "warning"
                                            => Color.FromArgb("#F5A623"),
            // informational  -> blue
            "info"                          => Color.FromArgb("#1976D2"),
            // fallback  -> muted green
            _                               => Color.FromArgb("#4A7A63"),
        };
    }

    /// <summary>
    /// Colours never map back to statuses, so this converter is one-way only.
    /// </summary>
    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
