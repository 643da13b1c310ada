/*
 * Shows a calendar above a set of widgets built from the page configuration, and keeps both in
 * step with CalendarWidgetViewModel. The constructor links them both ways. The view model's
 * OnSetDate moves the calendar, the calendar's SelectedDateChanged writes the date back, and
 * WidgetDataUpdated passes fetched data, filter and date to each widget whose binding context is
 * an ICalendarWidgetView. PreparePage and OnAppearing both call PageAppearing, which builds the
 * widgets on its first call and refreshes them on later ones.
 */
using SchoolApp.Synchronization;
using static SchoolApp.Synchronization.FilterType;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using SchoolApp.Base.Controls.CalendarView;
using SchoolApp.Base.Page;
using SchoolApp.Base.ViewModels;
using SchoolApp.Pages.AppWidget;
using SchoolApp.Pages.AppWidgets;
using SchoolApp.Shared.Models.App.Page;

namespace SchoolApp.Pages.AppCalendarWidget
{
    public partial class CalendarWidgetView : BaseView, IHasFilterPage, IHasDatePage
    {
        /// <summary>
        /// Set once the widgets are built, so later appearances refresh them instead of adding them
        /// again.
        /// </summary>
        private Boolean _IsInitialized;

        private CalendarWidgetViewModel _ViewModel;

        /// <summary>
        /// Every widget view created by AddModule, whether or not it is in the body; used both to
        /// deliver fetched data and to refresh.
        /// </summary>
        private List<View> _Widgets = new List<View>();

        public CalendarWidgetView()
        {
            InitializeComponent();

            _ViewModel = new CalendarWidgetViewModel();
            _ViewModel.Init(this);
            _ViewModel.OnSetDate = (dateTime => CalendarView.SetDate(dateTime));
            BindingContext = _ViewModel;

            CalendarView.SelectedDateChanged += CalendarView_SelectedDateChanged;
            // Widgets are matched through their BindingContext, not the view itself, so a widget
            // whose view model is not an ICalendarWidgetView receives no data.
            _ViewModel.WidgetDataUpdated = (exType =>
            {
                foreach (View view in _Widgets)
                {
                    if (view.BindingContext is ICalendarWidgetView widgetView)
                    {
                        widgetView.WidgetDataUpdated(exType, _ViewModel.CalendarWidgetData, Filter, _ViewModel.SelectedDate);
                    }
                }
            });
        }

        private void CalendarView_SelectedDateChanged(Object sender, DateEventArgs e)
        {
            // Reads the date from the control, not the event args, so the view model holds what
            // the calendar shows.
            _ViewModel.SelectedDate = CalendarView.SelectedDate;
        }

        #region BaseView

        public override void PreparePage()
        {
            base.PreparePage();

            // The teacher calendar page fetches the teacher's data. Every other configuration
            // fetches the selected pupil's.
            _ViewModel.FetchType = PageConfiguration?.PageType == AppPageType.TeacherCalendarWidgetPage
                ? FilterType.Teacher
                : FilterType.Pupil;

            // FetchType is set first, so it is in place before any widget is built or refreshed.
            PageAppearing();
        }

        public override Task OnAppearing()
        {
            _ViewModel.ViewIsAppearing(this, new EventArgs());

            CalendarView.OnAppearing();

            PageAppearing();

            // Collapses the overlay's height to zero as well as hiding it, so it takes no space.
            BodyOverlay.IsVisible = false;
            BodyOverlay.HeightRequest = 0;

            return Task.CompletedTask;
        }

        public override Task OnDisappearing()
        {
            _ViewModel.ViewIsDisappearing(this, new EventArgs());
            return Task.CompletedTask;
        }

        #endregion

        #region IHasDatePage

        public DateTime Date => CalendarView.SelectedDate;
        public SelectedFilter Filter => _ViewModel.GetFilter();

        #endregion

        #region Methods

        private void PageAppearing()
        {
            if (!_IsInitialized)
            {
                AddWidgets();
                _IsInitialized = true;
            }
            else
            {
                // Update all Widgets
                foreach (View widget in _Widgets)
                {
                    if (widget.BindingContext is IRefreshableViewModel viewModel)
                    {
                        viewModel.RefreshAsync();
                    }
                }
            }
        }

        private void AddWidgets()
        {
            // The cast requires a WidgetPageConfiguration; any other configuration type throws
            // InvalidCastException. The stable sort groups widgets by placement and keeps
            // configuration order within each group.
            List<BaseWidget> allowedWidgets = ((WidgetPageConfiguration) PageConfiguration).Widgets.OrderBy(x => x.WidgetPlacement).ToList();

            for (int i = 0; i < allowedWidgets.Count; i++)
            {
                BaseWidget widget = allowedWidgets[i];

                AddModule(allowedWidgets, i, widget);
            }
        }

        private void AddModule(List<BaseWidget> allowedWidgets, int i, BaseWidget widget)
        {
            ContentView view = null;
            // An unknown widget type leaves view null, so nothing is built or registered for it.
            // Workshop and timetable widgets both register the Timetable fetch.
            switch (widget.WidgetType)
            {
                case WidgetType.WidgetHomeworks:
                    view = new HomeworkWidgetView();
                    _ViewModel.RegisterCalendarFetchType(CalendarWidgetFetchType.Daybook);
                    break;

                case WidgetType.WidgetEvents:
                    view = new EventWidgetView();
                    _ViewModel.RegisterCalendarFetchType(CalendarWidgetFetchType.Calendar);
                    break;

                case WidgetType.WidgetTimetable:
                    view = new TimetableWidgetView();
                    _ViewModel.RegisterCalendarFetchType(CalendarWidgetFetchType.Timetable);
                    break;

                case WidgetType.WidgetWorkshops:
                    view = new WorkshopsWidgetView();
                    _ViewModel.RegisterCalendarFetchType(CalendarWidgetFetchType.Timetable);
                    break;
            }

            if (view != null)
            {
                InitializeWidgetView(widget, view);
                AddModuleToView(allowedWidgets, i, widget, view);
            }
        }

        private void InitializeWidgetView(BaseWidget widget, ContentView view)
        {
            if (view is IWidgetView iView)
            {
                if (iView.RequireLoad)
                {
                    // A widget that loads its own data stays hidden until OnLoadFinished reports
                    // data; a load that finds none leaves it hidden. The callback is set before
                    // Initialize runs.
                    view.IsVisible = false;
                    iView.OnLoadFinished = (hasData =>
                    {
                        if (hasData)
                        {
                            view.IsVisible = true;
                        }
                    });
                }

                iView.Initialize(widget);
            }
        }

        private void AddModuleToView(List<BaseWidget> allowedWidgets, Int32 i, BaseWidget widget, ContentView view)
        {
            if (widget.WidgetPlacement == WidgetPlacement.WidgetPlacementBody)
            {
                // Only body widgets after the first get margins: 16 above, and 16 below when the
                // widget sits at the last index of the whole sorted list. With three body widgets
                // at indexes 0, 1 and 2, the first gets none, the second 16/0 and the third 16/16.
                // If the list ends with a non-body widget, no body widget gets the bottom margin.
                if (BodyModuleContent.Children.Any())
                {
                    view.Margin = new Thickness(0, 16, 0, i == (allowedWidgets.Count - 1) ? 16 : 0);
                }

                BodyModuleContent.Children.Add(view);
            }

            // Widgets outside the body are not added to BodyModuleContent, but they still get
            // their placement and are kept in _Widgets.
            if (view is IPlacementWidgetView iPlacementView)
            {
                iPlacementView.SetWidgetPlacement(widget.WidgetPlacement);
            }

            _Widgets.Add(view);
        }

        #endregion
    }
}
