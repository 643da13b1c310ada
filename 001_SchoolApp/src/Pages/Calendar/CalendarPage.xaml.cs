/*
 * Sets up a Syncfusion scheduler as a month calendar, with colors and fonts taken from the
 * application's resources and header height and list spacing scaled to the screen width. Once the
 * page is built, the scheduler's height is kept at a fixed share of the page's content height.
 */
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Layouts;
using SchoolApp.Base.Page;
using SchoolApp.Base.Helpers;

namespace SchoolApp.Pages.Calendar
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalendarPage : BasePage
    {
        private double margin;
        public CalendarPage()
        {
            // This must run first, because it creates the XAML-named scheduler and ItemRepeater
            // that the following lines configure.
            InitializeComponent();

            // One fifteenth of screen width; a 390-wide screen gives 26, used below as a 52 header
            // height and a 13 repeater margin.
            margin = App.ScreenWidth / 15;

            scheduler.View = Syncfusion.Maui.Scheduler.SchedulerView.Month;
            // Each lookup expects the key to exist and hold a Color, or the cast fails.
            scheduler.Background = (Color)Application.Current.Resources["Neutral000Color"];
            scheduler.TodayHighlightBrush = (Color)Application.Current.Resources["Neutral600Color"];
            scheduler.CellSelectionView = new Syncfusion.Maui.Scheduler.SchedulerCellSelectionView() { Stroke = (Color)Application.Current.Resources["Neutral600Color"], CornerRadius = new CornerRadius(4), StrokeWidth = 2 };
            scheduler.MonthView = new Syncfusion.Maui.Scheduler.SchedulerMonthView()
            {
                AppointmentDisplayMode = Syncfusion.Maui.Scheduler.SchedulerMonthAppointmentDisplayMode.Indicator,
                CellStyle = new Syncfusion.Maui.Scheduler.SchedulerMonthCellStyle()
                {
                    TextStyle = new Syncfusion.Maui.Scheduler.SchedulerTextStyle() { TextColor = (Color)Application.Current.Resources["Neutral600Color"], FontFamily = Application.Current.Resources.MediumFontFamily(), FontSize = 16, },
                }
            };

            scheduler.HeaderView = new Syncfusion.Maui.Scheduler.SchedulerHeaderView()
            {
                TextStyle = new Syncfusion.Maui.Scheduler.SchedulerTextStyle() { TextColor = (Color)Application.Current.Resources["Neutral600Color"], FontFamily = Application.Current.Resources.MediumFontFamily(), FontSize = 20 },
                Background = (Color)Application.Current.Resources["Neutral25Color"],
                Height = (int)(margin * 2),
            };

            scheduler.SizeChanged += Scheduler_SizeChanged;

            ItemRepeater.Margin = new Thickness(margin / 2, margin / 2, margin / 2, margin / 2);
        }

        void Scheduler_SizeChanged(object sender, EventArgs e)
        {
            // With a BaseContentHeight of 700 this requests 560.
            scheduler.HeightRequest = BaseContentHeight * 0.8;
        }
    }
}
