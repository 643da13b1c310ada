/*
 * A calendar view that wraps a month grid (MonthView) and a collapsible container (ExpandView),
 * keeping the period header, the expander's positions and the selected day in step as the user
 * navigates. Selections made in MonthView recompute the expander limits and are then re-raised
 * through SelectedDateChanged. The previous and next handlers step by whole months when expanded
 * and by seven days when collapsed, switching the displayed month when the visible week row leaves
 * it. Size-change handlers copy measured heights into grid rows, and the host page must call
 * OnAppearing to update the back button and network view.
 */
using SchoolApp.Base.Page;
using FFImageLoading.Maui;
using Microsoft.Maui.Controls;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Locks;
using SchoolApp.Models.PickerModels;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using SchoolApp.Base.Session;
using SchoolApp.Shared.Models;

namespace SchoolApp.Base.Controls.CalendarView;


public partial class CalendarView : ContentView
{
    #region Bindable Properties

    /// <summary>
    /// When null, or not initialized, the header filter command does nothing.
    /// </summary>
    public static readonly BindableProperty FilterModelProperty = BindableProperty.Create(nameof(FilterModel), typeof(BaseFilterPickerModel), typeof(CalendarView), null);

    // taken from CalendarView.OtherVersion.xaml.cs (left out), with false as the default of a bool
    public static readonly BindableProperty IsBusyProperty = BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(CalendarView), false);

    #endregion

    #region Properties

    /// <summary>
    /// Not bindable; reads and writes go straight to ContentContainer's content.
    /// </summary>
    public View BodyContent
    {
        get => ContentContainer.Content;
        set => ContentContainer.Content = value;
    }

    public BaseFilterPickerModel FilterModel
    {
        get => (BaseFilterPickerModel)GetValue(FilterModelProperty);
        set => SetValue(FilterModelProperty, value);
    }
    public bool IsBusy
    {
        get { return (bool)GetValue(IsBusyProperty); }
        set { SetValue(IsBusyProperty, value); }
    }

    public DateTime SelectedDate => MonthView.SelectedDate;

    public event EventHandler<DateEventArgs> SelectedDateChanged;

    #endregion

    #region Constructor

    public CalendarView()
	{
		InitializeComponent();
        // RefreshExpander runs once here so the expander has limits before the first selection
        // event arrives.
        MonthView.SelectedDateChanged += MonthView_SelectedDateChanged;
        RefreshExpander();

        // The header starts at the first day of the period MonthView currently shows.
        DateTime date = new DateTime(MonthView.CurrentYear, MonthView.CurrentMonth, 1);
        SetHeader(date);

        // These parts bind against the control itself rather than any inherited binding context.
        HeaderStack.BindingContext = this;
        GridFilter.BindingContext = this;
        ButtonPrevious.BindingContext = this;
        ButtonNext.BindingContext = this;

        this.BackButton.ButtonClicked += async () => await (PageNavigation.BackAsync());

        // An empty stack means the view is at the root; the logo is added only then, and only when
        // the session style explicitly enables it, so a missing service, model or style leaves it
        // out.
        if (Navigation.NavigationStack.Count == 0)
        {
            //Logo
            var schoolModel = ServiceHelper.GetService<ISession>()?.SchoolDataModel;
            bool? isVisible = schoolModel?.AppStyle?.ShowLogoOnMainPage;
            if (isVisible != null && isVisible == true)
            {
                CachedImage logo = new CachedImage()
                {
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Start,
                    Margin = new Thickness(0, 20, 16, 0),
                    Source = "Logo.png",
                    HeightRequest = 24
                };

                HeaderStack.Add(logo, 0, 0);

            }
        }

        // OnChangeHeaderFilter runs its picker call through this lock.
        _PreventMultipleOpenLock = new PreventMultipleOpenLock();
    }

    #endregion

    PreventMultipleOpenLock _PreventMultipleOpenLock;
    #region Methods

    public void SetDate(DateTime date)
    {
        // The period is set before the date so the selection falls inside the displayed month.
        MonthView.SetPeriod(date.Year, date.Month);
        MonthView.SetDate(date);
        SetHeader(date);
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Each read of this property builds a new Command.
    /// </summary>
    public ICommand ChangeHeaderFilterCommand => new Command(async () => await OnChangeHeaderFilter());
    private async Task OnChangeHeaderFilter() => await _PreventMultipleOpenLock.Execute(async () =>
    {
        if (FilterModel?.IsInitiazlized == true) await FilterModel.ShowPicker();
    });

    private void MonthView_SelectedDateChanged(object sender, DateEventArgs e)
    {
        RefreshExpander();
        SelectedDateChanged?.Invoke(sender, e);
    }

    /// <summary>
    /// The expander ranges from one week row (collapsed) to six (a full month), and the visible
    /// offset points at the selected week's row. Example: WeekHeight 40 and SelectedWeek 2 give min
    /// 40, max 240, visible offset 80.
    /// </summary>
    private void RefreshExpander()
    {
        ExpandView.MinPosition = MonthView.WeekHeight;
        ExpandView.MaxPosition = MonthView.WeekHeight * 6;
        ExpandView.VisibleMinPosition = MonthView.SelectedWeek * MonthView.WeekHeight;

    }

    private void SetHeader(DateTime date)
    {
        // Month name in the current culture, passed through Capitalize, then a space and the
        // four-digit year.
        PeriodLabel.Text = date.ToString("MMMM").Capitalize() + " " + date.ToString("yyyy");
    }

    private void CalendarPrevious_Tapped(object sender, EventArgs e)
    {
        if (ExpandView.IsExpanded)
        {
            // Expanded: the period moves back one month from the first of the current month, and
            // the selection moves back a month as well.
            var previousDate = new DateTime(MonthView.CurrentYear, MonthView.CurrentMonth, 1).AddMonths(-1);
            MonthView.SetPeriod(previousDate.Year, previousDate.Month);
            MonthView.SetDate(MonthView.SelectedDate.AddMonths(-1));

            SetHeader(previousDate);
        }
        else
        {
            var previousDate = MonthView.SelectedDate.AddDays(-7);
            // Collapsed: if the visible row is not the top one and the date a week earlier is not
            // in an earlier month, only the view scrolls up one row, e.g. offset 80 becomes 40
            // with WeekHeight 40; otherwise the previous month is shown.
            if (ExpandView.VisibleMinPosition > 0 &&  previousDate.Month >= MonthView.CurrentMonth)
            {
                ExpandView.VisibleMinPosition -= MonthView.WeekHeight;
            }
            else
            {
                var date = new DateTime(MonthView.CurrentYear, MonthView.CurrentMonth, 1).AddMonths(-1);
                MonthView.SetPeriod(date.Year, date.Month);

                SetHeader(date);

                // After switching back a month, the view starts at row index 4.
                ExpandView.VisibleMinPosition = 4 * MonthView.WeekHeight;
            }
            MonthView.SetDate(previousDate);
        }
    }

    private void CalendarNext_Tapped(object sender, EventArgs e)
    {
        if (ExpandView.IsExpanded)
        {
            var nextDate = new DateTime(MonthView.CurrentYear, MonthView.CurrentMonth, 1).AddMonths(1);
            MonthView.SetPeriod(nextDate.Year, nextDate.Month);
            MonthView.SetDate(MonthView.SelectedDate.AddMonths(1));
            SetHeader(nextDate);
        }
        else
        {
            var nextDate = MonthView.SelectedDate.AddDays(7);
            // Mirrors the previous handler: scrolls down while above row index 5 and the next date
            // is not in a later month; otherwise it shows the next month from its top row.
            if (ExpandView.VisibleMinPosition < 5 * MonthView.WeekHeight && nextDate.Month <= MonthView.CurrentMonth)
            {
                ExpandView.VisibleMinPosition += MonthView.WeekHeight;
            }
            else
            {
                var date = new DateTime(MonthView.CurrentYear, MonthView.CurrentMonth, 1).AddMonths(1);
                MonthView.SetPeriod(date.Year, date.Month);

                SetHeader(date);

                ExpandView.VisibleMinPosition = 0;
            }
            MonthView.SetDate(nextDate);

        }
    }

    private void GridWeekDays_SizeChanged(object sender, EventArgs e)
    {
        if (sender is Grid grid && grid.Height >= 0)
        {
            WeekDaysRow.Height = grid.Height;

            // Buttons are sized to the weekday row plus one week row minus 12; e.g. height 30 and
            // WeekHeight 40 give 58, a corner radius of 29, and half the button hanging past the
            // edge.
            var controlButtonSize = grid.Height + MonthView.WeekHeight - 12;
            ButtonPrevious.HeightRequest = ButtonPrevious.WidthRequest = ButtonNext.HeightRequest = ButtonNext.WidthRequest = controlButtonSize;
            ButtonPrevious.CornerRadius = ButtonNext.CornerRadius = controlButtonSize / 2;
            ButtonPrevious.Margin = new Thickness(-controlButtonSize / 2, 4, 0, 0);
            ButtonNext.Margin = new Thickness(0, 4, -controlButtonSize / 2, 0);

        }
    }

    public void OnAppearing()
    {
        // The back button shows only when MainPage is a NavigationPage holding more than one page.
        if (Application.Current.MainPage is NavigationPage navigationPage && navigationPage.Navigation.NavigationStack.Count > 1)
        {
            BackButton.IsVisible = true;
        }
        else BackButton.IsVisible = false;

        if (!BackButton.IsVisible)
        {
            // The margin is changed only in the hidden case and is not restored when the button
            // shows.
            PeriodLabel.Margin = new Thickness(16, 8, 0, 12);
        }

        NetworkView.Refresh();

    }

    private void HeaderStack_SizeChanged(object sender, EventArgs e)
    {
        // Negative heights are ignored; otherwise the header row takes the header grid's measured
        // height.
        if (sender is Grid grid && grid.Height >= 0)
        {
            HeaderRow.Height = grid.Height;
        }
    }
    private void GridFilter_SizeChanged(object sender, EventArgs e)
    {
        // Same rule for the filter row.
        if (sender is Grid grid && grid.Height >= 0)
        {
            FilterRow.Height = grid.Height;
        }
    }

    #endregion
}
