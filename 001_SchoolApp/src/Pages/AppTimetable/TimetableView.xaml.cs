/*
 * Code-behind for the timetable page: the constructor creates the view model, gives it a scroll
 * callback, binds it and keeps its selected date in step with the calendar control. List entries
 * are grouped by weekday, with Sunday placed last. On appearing, the page asks the view model to
 * load only while it has no items.
 */
using System.Diagnostics.CodeAnalysis;
using SchoolApp.Base.Controls.CalendarView;
using SchoolApp.Base.Page;
using SchoolApp.Models;
using Syncfusion.Maui.DataSource;
using Syncfusion.Maui.ListView;

namespace SchoolApp.Pages.AppTimetable;

public partial class TimetableView
{
    private TimeTableViewViewModel _ViewModel;
    
    public TimetableView()
	{
		InitializeComponent();
		_ViewModel = new TimeTableViewViewModel();
		// Lets the view model ask the page to scroll the list to a given entry.
		_ViewModel.ScrollToTimetable = @ScrollToTimetable;
		_ViewModel.Init(this);
        BindingContext = _ViewModel;
        
        CalendarView.SelectedDateChanged += @CalendarView_SelectedDateChanged;
        // Seeds the initial date, since the handler above runs only on later changes.
        _ViewModel.SelectedDate = CalendarView.SelectedDate;
        
        // Falls back to true when any link in the session chain is null.
        _ViewModel.ShowBackgroundImages = Base.Helpers.ServiceHelper.GetService<Base.Session.ISession>()?.SchoolDataModel?.AppStyle?.AppConfigurationModel?.TimetableShowBackgroundImages ?? true;
        
        listView.DataSource.GroupDescriptors.Add(new GroupDescriptor()
        {
            PropertyName = nameof(Timetable.Date),
            KeySelector = obj=>
            {
                // Monday gives 1 and Saturday 6, but Sunday gives 7 rather than 0, so its group
                // sorts after Saturday.
                var date = (obj as Timetable).Date;
                return date.DayOfWeek == System.DayOfWeek.Sunday
                    ? 7 // Sunday as last
                    : (int)date.DayOfWeek;
            }
        });
	}

	void CalendarView_SelectedDateChanged(object? sender, DateEventArgs e)
	{
		_ViewModel.SelectedDate = CalendarView.SelectedDate;
	}
    
    public override Task OnAppearing()
    {
        // Return visits skip reloading once items exist.
        if (!_ViewModel.Items.Any())
        {
            _ViewModel.ViewIsAppearing(this, new EventArgs());
        }

        CalendarView.OnAppearing();
        return Task.CompletedTask;
    }

    public override Task OnDisappearing()
    {
        _ViewModel.ViewIsDisappearing(this, new EventArgs());
        return Task.CompletedTask;
    }

    
    private void ScrollToTimetable(Timetable timetable)
    {
        try
        {
            ((listView.ItemsLayout as GridLayout)! as ListViewLayout)!.ScrollToRowIndex(listView.DataSource.DisplayItems.Count - 1, true);
            // An entry missing from DisplayItems gives IndexOf -1, so the loop does not run.
            for (int i = listView.DataSource.DisplayItems.IndexOf(timetable); i >= 0; i--)
            {
                if(listView.DataSource.DisplayItems[i] is Syncfusion.Maui.DataSource.Extensions.GroupResult)
                {
                    ((listView.ItemsLayout as GridLayout)! as ListViewLayout)!.ScrollToRowIndex(i);
                    break;
                }
            }
        }
        catch (Exception e)
        {
            // Errors are reported to Sentry and swallowed, so a failed scroll does not propagate.
            Sentry.SentrySdk.CaptureException(e);
        }
    }
}
