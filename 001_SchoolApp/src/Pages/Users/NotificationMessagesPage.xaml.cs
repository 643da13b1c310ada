/*
 * Shows notification messages in a Syncfusion list that loads older messages when a user drag
 * brings the header row into view, then scrolls back to the message that was on top. The
 * constructor hooks list events and fetches the visual container. The Loaded handler finds the
 * header in that container and watches it. OnAppearing gives the view model a callback that
 * scrolls to the newest row after a full refresh. Loading needs a prior drag, no load in progress,
 * more messages available and at least one second since the last refresh.
 */
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Page;
using SchoolApp.ViewModels.Users;
using Syncfusion.Maui.ListView;
using Syncfusion.Maui.ListView.Helpers;

namespace SchoolApp.Pages.Users
{
    public partial class NotificationMessagesPage : BasePage
    {
        /// <summary>
        /// Set only by a drag and never cleared here, so after the first drag any later header
        /// appearance can start a load.
        /// </summary>
        public bool isScrolled;

        ListViewHeaderItem? headerItem;
        VisualContainer? visualContainer;
        /// <summary>
        /// Stops a second load from starting while one is still awaited.
        /// </summary>
        bool isLoading;

        public NotificationMessagesPage()
        {
            InitializeComponent();
            listView.Loaded += ListView_Loaded;
            listView.ScrollStateChanged += ListView_ScrollStateChanged;
            BaseContentHeightChanged = height => listView.HeightRequest = height;
            // Fetched once here; ListView_Loaded later searches its children for the header row.
            visualContainer = SfListViewHelper.GetVisualContainer(listView);
        }

        protected override void OnAppearing()
        {
            if (BindingContext is NotificationMessagesViewModel viewModel)
            {
                // Assigned on each appearance, so the view model's refresh callback targets this
                // page.
                viewModel.OnItemsRefreshed = OnItemsRefreshed;
            }
            base.OnAppearing();
        }

        /// <summary>
        /// Finds the list's header row once the list is built and watches it, so reaching the top loads
        /// older messages.
        /// </summary>
        private void ListView_Loaded(object sender, ListViewLoadedEventArgs e)
        {
            headerItem = visualContainer.Children.FirstOrDefault(obj => obj.GetType() == typeof(ListViewHeaderItem)) as ListViewHeaderItem;
            if (headerItem != null)
            {
                headerItem.PropertyChanged += HeaderItem_PropertyChanged;
            }
        }

        /// <summary>
        /// The user's drag lets reaching the top load older messages; the list's own scrolls do not.
        /// </summary>
        private void ListView_ScrollStateChanged(object sender, ScrollStateChangedEventArgs e)
        {
            if (e.ScrollState == ScrollState.Dragging)
            {
                isScrolled = true;
            }
        }

        /// <summary>
        /// Runs after a full refresh: brings the newest message, the last row, into view.
        /// </summary>
        private void OnItemsRefreshed() => listView.ScrollToLastItem();

        async void HeaderItem_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsVisible")
            {
                if (BindingContext is NotificationMessagesViewModel viewModel)
                {
                    if (headerItem != null && headerItem.IsVisible && isScrolled && !isLoading && viewModel.HasMoreMessages)
                    {
                        var totalTime = System.DateTime.Now - viewModel.ItemRefreshedTime;
                        // Ignores header visibility within one second of the view model's last
                        // refresh; for example, a header shown 0.4 s after a refresh loads
                        // nothing.
                        if (totalTime.TotalSeconds >= 1)
                        {
                            await LoadMoreOnTop();
                        }
                    }
                }
            }
        }

        async Task LoadMoreOnTop()
        {
            try
            {
                isLoading = true;
                if (BindingContext is NotificationMessagesViewModel viewModel)
                {
                    // Remembers the current top row before the fetch, so the view can return to it
                    // once older items are inserted above.
                    var firstItem = listView.DataSource.DisplayItems.Any() ? listView.DataSource.DisplayItems[0] : default;
                    viewModel.IndicatorIsVisible = true;
                    // Batches the data source updates during the fetch; the finally block makes
                    // EndInit run even if the fetch throws.
                    listView.DataSource.BeginInit();
                    try
                    {
                        await viewModel.GetModeItems();
                    }
                    finally
                    {
                        listView.DataSource.EndInit();
                    }
                    if (firstItem != null)
                    {
                        var index = listView.DataSource.DisplayItems.IndexOf(firstItem);
                        // A non-sticky header template takes row 0, so rows shift by one; for
                        // example, the old first item now at index 20 is scrolled to row 21.
                        var headerIndex = listView.HeaderTemplate != null && !listView.IsStickyHeader ? 1 : 0;
                        var itemIndex = index + headerIndex;
                        listView.ItemsLayout.ScrollToRowIndex(itemIndex, true);
                    }
                    viewModel.IndicatorIsVisible = false;
                }
                isLoading = false;
            }
            catch (Exception ex)
            {
                // The failure is reported to Sentry, and the indicator and loading flag are reset
                // so that later loads can still run.
                Sentry.SentrySdk.CaptureException(ex);
                if (BindingContext is NotificationMessagesViewModel failedViewModel)
                {
                    failedViewModel.IndicatorIsVisible = false;
                }
                isLoading = false;
            }
        }
    }
}
