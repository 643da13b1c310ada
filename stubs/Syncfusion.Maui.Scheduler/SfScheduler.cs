// Stand-in for Syncfusion.Maui.Scheduler's SfScheduler, SchedulerAppointment and the view settings the app
// sets: a month grid starting on FirstDayOfWeek; days with appointments carry a mark, a tapped day becomes
// SelectedDate, and the header steps between months within MinimumDateTime and MaximumDateTime.
using System.Collections;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.Scheduler
{
    public enum SchedulerView
    {
        Day,
        Week,
        Month,
    }

    public enum SchedulerMonthAppointmentDisplayMode
    {
        None,
        Indicator,
        Appointment,
    }

    public class SchedulerAppointment
    {
        public string Subject { get; set; }

        public Brush Background { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }
    }

    public class SchedulerTextStyle
    {
        public Color TextColor { get; set; }

        public string FontFamily { get; set; }

        public double FontSize { get; set; } = 14;
    }

    public class SchedulerCellSelectionView
    {
        public Brush Stroke { get; set; }

        public CornerRadius CornerRadius { get; set; }

        public double StrokeWidth { get; set; }
    }

    public class SchedulerMonthCellStyle
    {
        public SchedulerTextStyle TextStyle { get; set; }
    }

    public class SchedulerMonthView
    {
        public SchedulerMonthAppointmentDisplayMode AppointmentDisplayMode { get; set; }

        public SchedulerMonthCellStyle CellStyle { get; set; }
    }

    public class SchedulerHeaderView
    {
        public SchedulerTextStyle TextStyle { get; set; }

        public Brush Background { get; set; }

        public double Height { get; set; } = 50;
    }

    public class SfScheduler : ContentView
    {
        /// <summary>
        /// View is stored but Refresh never reads it, so this stub always draws a month grid, even
        /// with the default Day; Syncfusion's scheduler lays out a day, week or month view to match
        /// this value.
        /// </summary>
        public static readonly BindableProperty ViewProperty =
            BindableProperty.Create(nameof(View), typeof(SchedulerView), typeof(SfScheduler), SchedulerView.Day, propertyChanged: Refresh);

        public static readonly BindableProperty AppointmentsSourceProperty =
            BindableProperty.Create(nameof(AppointmentsSource), typeof(IEnumerable), typeof(SfScheduler), null, propertyChanged: Refresh);

        public static readonly BindableProperty SelectedDateProperty =
            BindableProperty.Create(nameof(SelectedDate), typeof(DateTime?), typeof(SfScheduler), null, BindingMode.TwoWay,
                propertyChanged: (b, o, n) =>
                {
                    var scheduler = (SfScheduler)b;
                    if (n is DateTime date)
                        scheduler.DisplayDate = date;
                    scheduler.Refresh();
                });

        public static readonly BindableProperty DisplayDateProperty =
            BindableProperty.Create(nameof(DisplayDate), typeof(DateTime), typeof(SfScheduler), DateTime.Today, propertyChanged: Refresh);

        public static readonly BindableProperty MinimumDateTimeProperty =
            BindableProperty.Create(nameof(MinimumDateTime), typeof(DateTime), typeof(SfScheduler), DateTime.MinValue, propertyChanged: Refresh);

        public static readonly BindableProperty MaximumDateTimeProperty =
            BindableProperty.Create(nameof(MaximumDateTime), typeof(DateTime), typeof(SfScheduler), DateTime.MaxValue, propertyChanged: Refresh);

        public static readonly BindableProperty FirstDayOfWeekProperty =
            BindableProperty.Create(nameof(FirstDayOfWeek), typeof(DayOfWeek), typeof(SfScheduler), DayOfWeek.Sunday, propertyChanged: Refresh);

        /// <summary>
        /// AllowViewNavigation is stored only; tapping a day here just sets SelectedDate, whereas
        /// Syncfusion's scheduler with this on moves from the month cell or header to the day view.
        /// </summary>
        public static readonly BindableProperty AllowViewNavigationProperty =
            BindableProperty.Create(nameof(AllowViewNavigation), typeof(bool), typeof(SfScheduler), false);

        public static readonly BindableProperty TodayHighlightBrushProperty =
            BindableProperty.Create(nameof(TodayHighlightBrush), typeof(Brush), typeof(SfScheduler), null, propertyChanged: Refresh);

        public static readonly BindableProperty CellSelectionViewProperty =
            BindableProperty.Create(nameof(CellSelectionView), typeof(SchedulerCellSelectionView), typeof(SfScheduler), null, propertyChanged: Refresh);

        public static readonly BindableProperty MonthViewProperty =
            BindableProperty.Create(nameof(MonthView), typeof(SchedulerMonthView), typeof(SfScheduler), null, propertyChanged: Refresh);

        public static readonly BindableProperty HeaderViewProperty =
            BindableProperty.Create(nameof(HeaderView), typeof(SchedulerHeaderView), typeof(SfScheduler), null, propertyChanged: Refresh);

        public SfScheduler()
        {
            Refresh();
        }

        public SchedulerView View { get => (SchedulerView)GetValue(ViewProperty); set => SetValue(ViewProperty, value); }

        public IEnumerable AppointmentsSource { get => (IEnumerable)GetValue(AppointmentsSourceProperty); set => SetValue(AppointmentsSourceProperty, value); }

        public DateTime? SelectedDate { get => (DateTime?)GetValue(SelectedDateProperty); set => SetValue(SelectedDateProperty, value); }

        public DateTime DisplayDate { get => (DateTime)GetValue(DisplayDateProperty); set => SetValue(DisplayDateProperty, value); }

        public DateTime MinimumDateTime { get => (DateTime)GetValue(MinimumDateTimeProperty); set => SetValue(MinimumDateTimeProperty, value); }

        public DateTime MaximumDateTime { get => (DateTime)GetValue(MaximumDateTimeProperty); set => SetValue(MaximumDateTimeProperty, value); }

        public DayOfWeek FirstDayOfWeek { get => (DayOfWeek)GetValue(FirstDayOfWeekProperty); set => SetValue(FirstDayOfWeekProperty, value); }

        public bool AllowViewNavigation { get => (bool)GetValue(AllowViewNavigationProperty); set => SetValue(AllowViewNavigationProperty, value); }

        public Brush TodayHighlightBrush { get => (Brush)GetValue(TodayHighlightBrushProperty); set => SetValue(TodayHighlightBrushProperty, value); }

        public SchedulerCellSelectionView CellSelectionView { get => (SchedulerCellSelectionView)GetValue(CellSelectionViewProperty); set => SetValue(CellSelectionViewProperty, value); }

        public SchedulerMonthView MonthView { get => (SchedulerMonthView)GetValue(MonthViewProperty); set => SetValue(MonthViewProperty, value); }

        public SchedulerHeaderView HeaderView { get => (SchedulerHeaderView)GetValue(HeaderViewProperty); set => SetValue(HeaderViewProperty, value); }

        static void Refresh(BindableObject bindable, object oldValue, object newValue) => ((SfScheduler)bindable).Refresh();

        void Refresh()
        {
            var month = new DateTime(DisplayDate.Year, DisplayDate.Month, 1);
            var headerStyle = HeaderView?.TextStyle;
            var cellStyle = MonthView?.CellStyle?.TextStyle;
            var appointments = AppointmentsSource?.OfType<SchedulerAppointment>().ToList() ?? new List<SchedulerAppointment>();

            var previous = new Button { Text = "<", IsEnabled = month > MinimumDateTime };
            previous.Clicked += (s, e) => DisplayDate = month.AddMonths(-1);
            var next = new Button { Text = ">", IsEnabled = month.AddMonths(1) <= MaximumDateTime };
            next.Clicked += (s, e) => DisplayDate = month.AddMonths(1);
            var title = new Label
            {
                Text = month.ToString("MMMM yyyy"),
                TextColor = headerStyle?.TextColor,
                FontFamily = headerStyle?.FontFamily,
                FontSize = headerStyle?.FontSize ?? 20,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
            };
            var header = new Grid
            {
                Background = HeaderView?.Background,
                HeightRequest = HeaderView?.Height ?? 50,
                ColumnDefinitions = { new ColumnDefinition(GridLength.Auto), new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto) },
            };
            header.Add(previous, 0, 0);
            header.Add(title, 1, 0);
            header.Add(next, 2, 0);

            var days = new Grid();
            for (int c = 0; c < 7; c++)
                days.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
            for (int c = 0; c < 7; c++)
            {
                var dayOfWeek = (DayOfWeek)(((int)FirstDayOfWeek + c) % 7);
                days.Add(new Label { Text = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedDayName(dayOfWeek), HorizontalTextAlignment = TextAlignment.Center }, c, 0);
            }

            // Cells before the first and after the last day of the month stay empty here;
            // Syncfusion's month view fills them with the leading and trailing days of the
            // neighbouring months.
            int offset = ((int)month.DayOfWeek - (int)FirstDayOfWeek + 7) % 7;
            int count = DateTime.DaysInMonth(month.Year, month.Month);
            for (int d = 0; d < count; d++)
            {
                var date = month.AddDays(d);
                int cell = offset + d;
                var marks = appointments.Where(a => a.StartTime.Date <= date && a.EndTime.Date >= date).ToList();
                var text = new Label
                {
                    Text = date.Day.ToString(),
                    TextColor = cellStyle?.TextColor,
                    FontFamily = cellStyle?.FontFamily,
                    FontSize = cellStyle?.FontSize ?? 14,
                    HorizontalTextAlignment = TextAlignment.Center,
                };
                var dayCell = new VerticalStackLayout { Children = { text } };
                // Indicator and Appointment give the same 4-pixel dot in this stub, coloured only
                // when the first matching appointment has a SolidColorBrush; Syncfusion's
                // Appointment mode draws the appointments' subjects inside the cell instead.
                if (marks.Any() && MonthView?.AppointmentDisplayMode != SchedulerMonthAppointmentDisplayMode.None)
                    dayCell.Children.Add(new BoxView { HeightRequest = 4, WidthRequest = 4, CornerRadius = 2, Color = (marks[0].Background as SolidColorBrush)?.Color, HorizontalOptions = LayoutOptions.Center });
                // The selection brush fills the whole cell here and StrokeWidth and CornerRadius
                // are ignored; Syncfusion's scheduler draws CellSelectionView as an outline of
                // that width and radius.
                if (SelectedDate?.Date == date)
                    dayCell.Background = CellSelectionView?.Stroke;
                else if (date == DateTime.Today)
                    dayCell.Background = TodayHighlightBrush;
                bool inRange = date >= MinimumDateTime.Date && date <= MaximumDateTime.Date;
                if (inRange)
                    dayCell.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => SelectedDate = date) });
                days.Add(dayCell, cell % 7, cell / 7 + 1);
            }

            Content = new VerticalStackLayout { Children = { header, days } };
        }
    }
}
