namespace SchoolApp.Base.Controls.CalendarView;

/// <summary>
/// Month grid of the calendar view: six week rows of seven days, Monday first. Days of the
/// neighbouring months fill the first and last rows and cannot be picked.
/// </summary>
public class MonthView : ContentView
{
    private const int WeekCount = 6;
    private readonly Grid _DaysGrid;

    public event EventHandler<DateEventArgs> SelectedDateChanged;

    /// <summary>
    /// Height of one week row; the calendar view sizes its expander in multiples of it.
    /// </summary>
    public double WeekHeight => 40d;

    public int CurrentYear { get; private set; }

    public int CurrentMonth { get; private set; }

    public DateTime SelectedDate { get; private set; }

    /// <summary>
    /// Row index (0-5) of the selected date in the shown month, 0 when it is not shown.
    /// </summary>
    public int SelectedWeek
    {
        get
        {
            int index = (SelectedDate.Date - FirstShownDate).Days;
            return index >= 0 && index < WeekCount * 7 ? index / 7 : 0;
        }
    }

    private DateTime FirstShownDate
    {
        get
        {
            var firstOfMonth = new DateTime(CurrentYear, CurrentMonth, 1);
            // Monday = 0 ... Sunday = 6
            int offset = ((int)firstOfMonth.DayOfWeek + 6) % 7;
            return firstOfMonth.AddDays(-offset);
        }
    }

    public MonthView()
    {
        _DaysGrid = new Grid
        {
            Padding = new Thickness(16, 0, 16, 0),
            RowSpacing = 0,
            ColumnSpacing = 0
        };
        for (int i = 0; i < 7; i++)
        {
            _DaysGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
        }
        for (int i = 0; i < WeekCount; i++)
        {
            _DaysGrid.RowDefinitions.Add(new RowDefinition(new GridLength(WeekHeight)));
        }
        Content = _DaysGrid;

        var today = DateTime.Today;
        SelectedDate = today;
        SetPeriod(today.Year, today.Month);
    }

    /// <summary>
    /// Shows the given month.
    /// </summary>
    public void SetPeriod(int year, int month)
    {
        CurrentYear = year;
        CurrentMonth = month;
        BuildDays();
    }

    /// <summary>
    /// Selects the given date and raises SelectedDateChanged.
    /// </summary>
    public void SetDate(DateTime date)
    {
        SelectedDate = date.Date;
        BuildDays();
        SelectedDateChanged?.Invoke(this, new DateEventArgs(SelectedDate));
    }

    private void BuildDays()
    {
        _DaysGrid.Children.Clear();
        var date = FirstShownDate;
        for (int week = 0; week < WeekCount; week++)
        {
            for (int day = 0; day < 7; day++)
            {
                _DaysGrid.Add(CreateDayView(date), day, week);
                date = date.AddDays(1);
            }
        }
    }

    private View CreateDayView(DateTime date)
    {
        bool isCurrentMonth = date.Month == CurrentMonth && date.Year == CurrentYear;
        var label = new Label
        {
            Text = date.Day.ToString(),
            VerticalOptions = LayoutOptions.Center
        };
        label.SetDynamicResource(StyleProperty, isCurrentMonth ? "DayLabel" : "DisabledDayLabel");

        var border = new Border
        {
            StrokeThickness = 0,
            BackgroundColor = Colors.Transparent,
            HeightRequest = WeekHeight - 8,
            WidthRequest = WeekHeight - 8,
            StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle { CornerRadius = (WeekHeight - 8) / 2 },
            Content = label
        };

        if (date == SelectedDate)
        {
            border.SetDynamicResource(BackgroundColorProperty, "Primary300Color");
            label.FontAttributes = FontAttributes.Bold;
        }

        if (isCurrentMonth)
        {
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => SetDate(date);
            border.GestureRecognizers.Add(tap);
        }

        return border;
    }
}
