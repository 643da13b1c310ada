/*
 * A bindable IsBusy flag drives an animated progress bar: each change runs ToggleBarTimer, which
 * drops any running timer and, when busy, starts a dispatcher timer that swings the bar's progress
 * between 0 and 1.
 */
using Microsoft.Maui.Dispatching;

namespace SchoolApp.Controls;

public partial class LoadingOverlay : ContentView
{
    private IDispatcherTimer? _barTimer;
    private double _phase;

    public static readonly BindableProperty IsBusyProperty =
        BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(LoadingOverlay), false,
            BindingMode.OneWay, propertyChanged: (b, _, n) =>
            {
                if (b is LoadingOverlay ov)
                    ov.ToggleBarTimer(n is bool on && on);
            });

    public static readonly BindableProperty MessageProperty =
        BindableProperty.Create(nameof(Message), typeof(string), typeof(LoadingOverlay), "Loading…");

    public bool IsBusy
    {
        get => (bool)GetValue(IsBusyProperty);
        set => SetValue(IsBusyProperty, value);
    }

    public string Message
    {
        get => (string)GetValue(MessageProperty);
        set => SetValue(MessageProperty, value);
    }

    public LoadingOverlay()
    {
        InitializeComponent();
    }

    private void ToggleBarTimer(bool on)
    {
        // Stopping the old timer first keeps a repeated true from leaving two timers ticking.
        _barTimer?.Stop();
        _barTimer = null;

        if (!on)
        {
            if (IndeterminateBar != null)
                IndeterminateBar.Progress = 0;
            return;
        }

        _phase = 0;
        _barTimer = Dispatcher.CreateTimer();
        _barTimer.Interval = TimeSpan.FromMilliseconds(45);
        _barTimer.Tick += (_, _) =>
        {
            _phase += 0.1;

            // The sine is shifted into the 0 to 1 range; at 0.1 per 45 ms tick, a full cycle takes
            // about 63 ticks, roughly 2.8 s.
            IndeterminateBar.Progress = 0.5 + 0.5 * Math.Sin(_phase);
        };
        _barTimer.Start();
    }
}
