/*
 * Shows a text badge whose colour follows a status word. Text and Status share one change
 * callback, which takes Status when it is non-empty and Text otherwise, and maps the trimmed,
 * lower-cased word to green, orange, red or the default brand green. When Text is empty it is
 * filled from Status. BadgeColor has no callback, so a value set directly is overwritten by the
 * next Text or Status change.
 */
using Microsoft.Maui.Graphics;

namespace SchoolApp.Controls;

public partial class StatusBadge : ContentView
{
    public static readonly BindableProperty TextProperty =
        BindableProperty.Create(
            nameof(Text), typeof(string), typeof(StatusBadge),
            string.Empty,
            BindingMode.OneWay,
            propertyChanged: OnStatusChanged);

    public static readonly BindableProperty StatusProperty =
        BindableProperty.Create(
            nameof(Status), typeof(string), typeof(StatusBadge),
            string.Empty,
            BindingMode.OneWay,
            propertyChanged: OnStatusChanged);

    public static readonly BindableProperty BadgeColorProperty =
        BindableProperty.Create(
            nameof(BadgeColor), typeof(Color), typeof(StatusBadge),
            Color.FromArgb("#0B6E4F"),
            BindingMode.OneWay);

    public string Text
    {
        get => (string)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    public string Status
    {
        get => (string)GetValue(StatusProperty);
        set => SetValue(StatusProperty, value);
    }

    public Color BadgeColor
    {
        get => (Color)GetValue(BadgeColorProperty);
        set => SetValue(BadgeColorProperty, value);
    }

    public StatusBadge()
    {
        InitializeComponent();
    }

    private static void OnStatusChanged(
        BindableObject bindable,
        object oldValue,
        object newValue)
    {
        if (bindable is not StatusBadge badge) return;

        // Null or blank input falls through to the default arm; for example, Status empty and Text
        // " Present " gives the key "present", which is green.
        var key = ((string.IsNullOrEmpty(badge.Status) ? badge.Text : badge.Status) ?? string.Empty).Trim().ToLowerInvariant();

        badge.BadgeColor = key switch
        {
            // Green — positive outcomes
            "approved" or "present" or "success" or "paid" or "p" =>
                Color.FromArgb("#2E7D32"),

            // Orange — in-progress
            "pending" or "warning" or "leave" or "due" or "l" =>
                Color.FromArgb("#F5A623"),

            // Red — negative outcomes
            "rejected" or "fail" or "absent" or "danger" or "a" =>
                Color.FromArgb("#E53935"),

            // Brand green — neutral / informational
            _ => Color.FromArgb("#0B6E4F"),
        };

        // Setting Text here runs this callback again, but Status is still non-empty, so the same
        // key and colour come out.
        if (string.IsNullOrEmpty(badge.Text) && !string.IsNullOrEmpty(badge.Status))
            badge.Text = badge.Status;
    }
}
