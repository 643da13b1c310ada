/*
 * A popup page binds to a view model that holds an amount text and a list of date strings, with
 * fallbacks when input is missing.
 */
using CommunityToolkit.Maui.Alerts;
using SchoolApp.Base.Popups;
using SchoolApp.Base.ViewModels;
using SchoolApp.Resx;

namespace SchoolApp.Pages.Calendar;

public partial class StatisticsStopDaysPopupPage : BasePopupPage
{
    public StatisticsStopDaysPopupPage(StatisticsStopDaysViewModel model)
    {
        InitializeComponent();
        BindingContext = model;
    }
}

public class StatisticsStopDaysViewModel : PropertyChangedBase
{
    string _AmountInfo;
    List<string> _Dates;

    public StatisticsStopDaysViewModel(string amountInfo, List<string> dates)
    {
        // Null or empty amount text shows the no-data message and drops any given dates, so the
        // list starts empty too.
        if (String.IsNullOrEmpty(amountInfo))
        {
            AmountInfo = ResourceStrings.NoDataAvailable;
            Dates = new List<string>();
        }
        else
        {
            AmountInfo = amountInfo;
            // A null list is replaced by an empty one so the bound list starts non-null.
            Dates = dates ?? new List<string>();
        }
    }
    public string AmountInfo { get => _AmountInfo; set => SetField(ref _AmountInfo, value); }
    public List<string> Dates { get => _Dates; set => SetField(ref _Dates, value); }
}
