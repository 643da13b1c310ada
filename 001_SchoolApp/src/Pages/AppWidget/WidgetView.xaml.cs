/*
 * Builds a page from configured widgets, creating a view per known widget type and placing it into
 * header, subheader or body containers. The first appearance builds the widgets; each later
 * appearance only asks refreshable widget view models to reload. A back button shows when the
 * navigation stack has pages, and on a root page the session's app style can add a logo to the
 * header. Widgets that need loading stay hidden until their load callback reports data.
 */
using SchoolApp.Base.Controls.Buttons;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Page;
using SchoolApp.Base.Session;
using SchoolApp.Base.ViewModels;
using SchoolApp.Pages.AppWidgets;
using SchoolApp.Shared.Models.App.Page;

namespace SchoolApp.Pages.AppWidget;

public partial class WidgetView : BaseHeaderView
{
    private bool _IsInitialized;
    private readonly List<View> _Widgets = new();

    public WidgetView()
        : base()
    {
        InitializeComponent();

        var numberOfPages = Navigation.NavigationStack.Count;
        // A non-empty navigation stack means there is a page to return to.
        BackIconButton.IsVisible = numberOfPages > 0;

        BackIconButton.ButtonClicked = async () => await PageNavigation.BackAsync();

        // Only a root page with no stack can show the logo, and only when the style flag is
        // exactly true.
        if (numberOfPages == 0)
        {
            var schoolDataModel = ServiceHelper.GetService<ISession>()
                ?.SchoolDataModel;

            if (schoolDataModel?.AppStyle?.ShowLogoOnMainPage is true)
            {
                var logoImageView = new FFImageLoading.Maui.CachedImage()
                {
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Start,
                    Margin = new Thickness(0, 20, 16, 0),
                    Source = "Logo.png",
                    HeightRequest = 24,
                };
                HeaderGrid.Add(logoImageView, column: 1, row: 1);
            }
        }
    }

    public override void PreparePage()
    {
        base.PreparePage();
        PageAppearing();
    }

    public override Task OnAppearing()
    {
        PageAppearing();
        return Task.CompletedTask;
    }

    /// <summary>
    /// Both PreparePage and OnAppearing call this, so the flag makes the first call build widgets
    /// and every later call refresh them instead of adding duplicates.
    /// </summary>
    private void PageAppearing()
    {
        if (!_IsInitialized)
        {
            AddWidgets();
            UpdateSubheaderVisibility();

            // With no widget in the header, its height shrinks to just the status bar height.
            if (!HeaderModuleContent.Children.Any(x => x is IWidgetView))
            {
                HeaderModuleContent.HeightRequest = App.StatusBarHeight;
            }

            _IsInitialized = true;
            return;
        }

        foreach (var widget in _Widgets)
        {
            // Widgets whose binding context is not refreshable are left as they are.
            if (widget.BindingContext is IRefreshableViewModel viewModel)
            {
                viewModel.RefreshAsync();
            }
        }
    }

    private void AddWidgets()
    {
        // The cast throws if the configuration is another type; OrderBy is stable, so widgets keep
        // their configured order within the same placement.
        var allowedWidgets = ((WidgetPageConfiguration)PageConfiguration).Widgets
            .OrderBy(x => x.WidgetPlacement)
            .ToList();

        for (var i = 0; i < allowedWidgets.Count; i++)
        {
            var widget = allowedWidgets[i];
            AddModule(allowedWidgets, i, widget);
        }
    }

    /// <summary>
    /// Unknown widget types yield no view and are skipped, but the index still counts them against
    /// the full sorted list.
    /// </summary>
    private void AddModule(List<BaseWidget> allowedWidgets, int i, BaseWidget widget)
    {
        ContentView view = null;
        switch (widget.WidgetType)
        {
            case WidgetType.Text:
                view = new TextWidgetView();
                break;
            case WidgetType.News:
                view = new NewsWidgetView();
                break;
            case WidgetType.Buttons:
                view = new ButtonsWidgetView();
                break;
            case WidgetType.RedeemablePoints:
                view = new LoyaltyPointsWidgetView();
                break;
            case WidgetType.Payment:
                view = new PaymentWidgetView();
                break;
            case WidgetType.Notification:
                view = new ParentNotificationWidgetView();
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
        if (view is IWidgetView widgetView)
        {
            // The callback is attached before Initialize so a load finishing during Initialize is
            // still seen; a false result leaves the widget hidden.
            if (widgetView.RequireLoad)
            {
                view.IsVisible = false;
                widgetView.OnLoadFinished = (bool hasData) =>
                {
                    if (hasData)
                    {
                        view.IsVisible = true;
                        UpdateSubheaderVisibility();
                    }
                };
            }

            widgetView.Initialize(widget);
        }
    }

    private void AddModuleToView(List<BaseWidget> allowedWidgets, int i, BaseWidget widget, ContentView view)
    {
        switch (widget.WidgetPlacement)
        {
            case WidgetPlacement.Header:
                HeaderModuleContent.Children.Add(view);
                break;
            case WidgetPlacement.SubHeader:
                SubHeaderModuleContent.Children.Add(view);
                break;
            case WidgetPlacement.Body:
                // Body widgets after the first get a top gap of 16, and the widget at the end of
                // the whole list also gets 16 below; e.g. three body widgets give no margin, then
                // (0,16,0,0), then (0,16,0,16).
                if (BodyModuleContent.Children.Any())
                {
                    view.Margin = new Thickness(0, 16, 0, i == allowedWidgets.Count - 1 ? 16 : 0);
                }
                BodyModuleContent.Children.Add(view);
                break;
        }

        if (view is IPlacementWidgetView placementWidgetView)
        {
            placementWidgetView.SetWidgetPlacement(widget.WidgetPlacement);
        }

        // Each created view is kept here so later appearances can refresh it.
        _Widgets.Add(view);
    }

    private void UpdateSubheaderVisibility()
    {
    }
}
