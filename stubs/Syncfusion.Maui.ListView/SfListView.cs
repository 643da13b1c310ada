// Stand-in for Syncfusion.Maui.ListView's SfListView: a scrolling list that builds one row per item of its
// DataSource (with group headers, header and footer) from its templates, and raises ItemTapped,
// ItemLongPress, ScrollStateChanged and Loaded; it scrolls its rows itself, as the platform list does.
using System.Collections;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.DataSource.Extensions;

namespace Syncfusion.Maui.ListView
{
    public class SfListView : ScrollView
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfListView), null,
                propertyChanged: (b, o, n) =>
                {
                    if (((SfListView)b).DataSource is Syncfusion.Maui.DataSource.DataSource source)
                        source.Source = (IEnumerable)n;
                });

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(SfListView), null, propertyChanged: Rebuild);

        public static readonly BindableProperty HeaderTemplateProperty =
            BindableProperty.Create(nameof(HeaderTemplate), typeof(DataTemplate), typeof(SfListView), null,
                propertyChanged: (b, o, n) => { ((SfListView)b).headerItem = null; Rebuild(b, o, n); });

        public static readonly BindableProperty FooterTemplateProperty =
            BindableProperty.Create(nameof(FooterTemplate), typeof(DataTemplate), typeof(SfListView), null,
                propertyChanged: (b, o, n) => { ((SfListView)b).footerItem = null; Rebuild(b, o, n); });

        public static readonly BindableProperty GroupHeaderTemplateProperty =
            BindableProperty.Create(nameof(GroupHeaderTemplate), typeof(DataTemplate), typeof(SfListView), null, propertyChanged: Rebuild);

        public static readonly BindableProperty ItemsLayoutProperty =
            BindableProperty.Create(nameof(ItemsLayout), typeof(ListViewLayout), typeof(SfListView), null,
                propertyChanged: (b, o, n) =>
                {
                    if (n is ListViewLayout layout)
                        layout.ListView = (SfListView)b;
                    ((SfListView)b).RefreshView();
                });

        public static readonly BindableProperty SelectionModeProperty =
            BindableProperty.Create(nameof(SelectionMode), typeof(SelectionMode), typeof(SfListView), SelectionMode.Single);

        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SfListView), null, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((SfListView)b).UpdateSelectionMarks());

        public static readonly BindableProperty SelectionBackgroundProperty =
            BindableProperty.Create(nameof(SelectionBackground), typeof(Brush), typeof(SfListView), null,
                propertyChanged: (b, o, n) => ((SfListView)b).UpdateSelectionMarks());

        public static readonly BindableProperty AutoFitModeProperty =
            BindableProperty.Create(nameof(AutoFitMode), typeof(AutoFitMode), typeof(SfListView), AutoFitMode.None, propertyChanged: Rebuild);

        public static readonly BindableProperty ItemSizeProperty =
            BindableProperty.Create(nameof(ItemSize), typeof(double), typeof(SfListView), 40d, propertyChanged: Rebuild);

        public static readonly BindableProperty ItemSpacingProperty =
            BindableProperty.Create(nameof(ItemSpacing), typeof(Thickness), typeof(SfListView), default(Thickness), propertyChanged: Rebuild);

        /// <summary>
        /// The three sticky flags are stored but pin nothing in this stub; IsStickyHeader only
        /// shifts ScrollToRow by one line. The library list keeps those rows in view while the
        /// others scroll.
        /// </summary>
        public static readonly BindableProperty IsStickyHeaderProperty =
            BindableProperty.Create(nameof(IsStickyHeader), typeof(bool), typeof(SfListView), false);

        public static readonly BindableProperty IsStickyFooterProperty =
            BindableProperty.Create(nameof(IsStickyFooter), typeof(bool), typeof(SfListView), false);

        public static readonly BindableProperty IsStickyGroupHeaderProperty =
            BindableProperty.Create(nameof(IsStickyGroupHeader), typeof(bool), typeof(SfListView), false);

        public static readonly BindableProperty AllowGroupExpandCollapseProperty =
            BindableProperty.Create(nameof(AllowGroupExpandCollapse), typeof(bool), typeof(SfListView), false);

        /// <summary>
        /// IsLazyLoading and CachingStrategy are only stored, so no load-more indicator appears and
        /// every row view is made anew on each rebuild. The library list loads more items at the
        /// end and, with RecycleTemplate, reuses row views.
        /// </summary>
        public static readonly BindableProperty IsLazyLoadingProperty =
            BindableProperty.Create(nameof(IsLazyLoading), typeof(bool), typeof(SfListView), false);

        public static readonly BindableProperty CachingStrategyProperty =
            BindableProperty.Create(nameof(CachingStrategy), typeof(CachingStrategy), typeof(SfListView), CachingStrategy.RecycleTemplate);

        ListViewHeaderItem headerItem;
        ListViewItem footerItem;
        ScrollState scrollState = ScrollState.Idle;

        public new event EventHandler<ListViewLoadedEventArgs> Loaded;

        public event EventHandler<ItemTappedEventArgs> ItemTapped;

        public event EventHandler<ItemLongPressEventArgs> ItemLongPress;

        public event EventHandler<ScrollStateChangedEventArgs> ScrollStateChanged;

        public SfListView()
        {
            DataSource = new Syncfusion.Maui.DataSource.DataSource();
            SelectionController = new SelectionController(this);
            Container = new VisualContainer();
            Content = Container;
            base.Loaded += (s, e) => Loaded?.Invoke(this, new ListViewLoadedEventArgs());
            Scrolled += OnScrolled;
        }

        Syncfusion.Maui.DataSource.DataSource dataSource;

        public Syncfusion.Maui.DataSource.DataSource DataSource
        {
            get => dataSource;
            set
            {
                if (dataSource != null)
                    dataSource.Changed -= OnDataSourceChanged;
                dataSource = value;
                if (dataSource != null)
                {
                    dataSource.Changed += OnDataSourceChanged;
                    dataSource.Source = ItemsSource;
                }
            }
        }

        void OnDataSourceChanged(object sender, EventArgs e) => RefreshView();

        public SelectionController SelectionController { get; set; }

        public IList<object> SelectedItems { get; } = new List<object>();

        internal VisualContainer Container { get; }

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }

        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }

        public DataTemplate HeaderTemplate { get => (DataTemplate)GetValue(HeaderTemplateProperty); set => SetValue(HeaderTemplateProperty, value); }

        public DataTemplate FooterTemplate { get => (DataTemplate)GetValue(FooterTemplateProperty); set => SetValue(FooterTemplateProperty, value); }

        public DataTemplate GroupHeaderTemplate { get => (DataTemplate)GetValue(GroupHeaderTemplateProperty); set => SetValue(GroupHeaderTemplateProperty, value); }

        public ListViewLayout ItemsLayout { get => (ListViewLayout)GetValue(ItemsLayoutProperty); set => SetValue(ItemsLayoutProperty, value); }

        public SelectionMode SelectionMode { get => (SelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }

        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }

        public Brush SelectionBackground { get => (Brush)GetValue(SelectionBackgroundProperty); set => SetValue(SelectionBackgroundProperty, value); }

        public AutoFitMode AutoFitMode { get => (AutoFitMode)GetValue(AutoFitModeProperty); set => SetValue(AutoFitModeProperty, value); }

        public double ItemSize { get => (double)GetValue(ItemSizeProperty); set => SetValue(ItemSizeProperty, value); }

        public Thickness ItemSpacing { get => (Thickness)GetValue(ItemSpacingProperty); set => SetValue(ItemSpacingProperty, value); }

        public bool IsStickyHeader { get => (bool)GetValue(IsStickyHeaderProperty); set => SetValue(IsStickyHeaderProperty, value); }

        public bool IsStickyFooter { get => (bool)GetValue(IsStickyFooterProperty); set => SetValue(IsStickyFooterProperty, value); }

        public bool IsStickyGroupHeader { get => (bool)GetValue(IsStickyGroupHeaderProperty); set => SetValue(IsStickyGroupHeaderProperty, value); }

        public bool AllowGroupExpandCollapse { get => (bool)GetValue(AllowGroupExpandCollapseProperty); set => SetValue(AllowGroupExpandCollapseProperty, value); }

        public bool IsLazyLoading { get => (bool)GetValue(IsLazyLoadingProperty); set => SetValue(IsLazyLoadingProperty, value); }

        public CachingStrategy CachingStrategy { get => (CachingStrategy)GetValue(CachingStrategyProperty); set => SetValue(CachingStrategyProperty, value); }

        static void Rebuild(BindableObject bindable, object oldValue, object newValue) => ((SfListView)bindable).RefreshView();

        /// <summary>Builds the rows again from the data source and the templates.</summary>
        public void RefreshView()
        {
            // Each rebuild makes a view for every display item, unlike the library list, which
            // makes views only for the rows in view.
            var container = Container;
            if (container == null)
                return;
            container.Children.Clear();
            container.RowDefinitions.Clear();
            container.ColumnDefinitions.Clear();
            bool horizontal = Orientation == ScrollOrientation.Horizontal;
            int span = ItemsLayout?.Span ?? 1;
            int line = 0, cell = 0;

            void Place(ListViewItem item, bool full)
            {
                if (full && cell > 0)
                {
                    line++;
                    cell = 0;
                }
                Grid.SetRow(item, horizontal ? cell : line);
                Grid.SetColumn(item, horizontal ? line : cell);
                if (full)
                {
                    if (horizontal)
                        Grid.SetRowSpan(item, span);
                    else
                        Grid.SetColumnSpan(item, span);
                    line++;
                }
                else if (++cell == span)
                {
                    line++;
                    cell = 0;
                }
                container.Children.Add(item);
            }

            // The header and footer views are made once from their templates and kept; only the rows follow the data.
            if (HeaderTemplate != null)
            {
                headerItem ??= (ListViewHeaderItem)CreateItem(new ListViewHeaderItem(), HeaderTemplate, BindingContext, ItemType.Header);
                headerItem.BindingContext = BindingContext;
                Place(headerItem, true);
            }
            foreach (var data in DataSource.DisplayItems)
            {
                if (data is GroupResult group)
                {
                    if (GroupHeaderTemplate != null)
                        Place(CreateItem(new ListViewGroupHeaderItem(), GroupHeaderTemplate, group, ItemType.GroupHeader), true);
                    continue;
                }
                var template = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(data, this) : ItemTemplate;
                if (template != null)
                    Place(CreateItem(new ListViewItem(), template, data, ItemType.Record), false);
            }
            if (FooterTemplate != null)
            {
                footerItem ??= CreateItem(new ListViewFooterItem(), FooterTemplate, BindingContext, ItemType.Footer);
                footerItem.BindingContext = BindingContext;
                Place(footerItem, true);
            }

            int lines = line + (cell > 0 ? 1 : 0);
            for (int i = 0; i < span; i++)
            {
                if (horizontal)
                    container.RowDefinitions.Add(new RowDefinition(GridLength.Star));
                else
                    container.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
            }
            for (int i = 0; i < lines; i++)
            {
                if (horizontal)
                    container.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));
                else
                    container.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
            }
            UpdateSelectionMarks();
        }

        ListViewItem CreateItem(ListViewItem item, DataTemplate template, object data, ItemType type)
        {
            var content = template.CreateContent();
            item.Content = content is ViewCell cell ? cell.View : content as View;
            item.ItemType = type;
            item.BindingContext = data;
            if (type == ItemType.Record)
            {
                item.Margin = ItemSpacing;
                if (AutoFitMode == AutoFitMode.None)
                {
                    if (Orientation == ScrollOrientation.Horizontal)
                        item.WidthRequest = ItemSize;
                    else
                        item.HeightRequest = ItemSize;
                }
            }
            // The Position passed on from this tap is always Point.Zero, unlike the library list,
            // whose tap arguments carry the touch point. No long-press gesture is attached, so
            // ItemLongPress is raised only when OnItemLongPress is called.
            item.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => OnItemTapped(item, Point.Zero)) });
            return item;
        }

        /// <summary>A tap on a row: raises ItemTapped and, unless a handler took it, selects the item.</summary>
        internal void OnItemTapped(ListViewItem item, Point position)
        {
            if (item.ItemType == ItemType.GroupHeader && AllowGroupExpandCollapse && item.DataItem is GroupResult group)
            {
                foreach (var row in Container.Children.OfType<ListViewItem>().Where(r => r.ItemType == ItemType.Record && group.Items.Contains(r.DataItem)))
                    row.IsVisible = !row.IsVisible;
            }
            var args = new ItemTappedEventArgs { DataItem = item.DataItem, ItemType = item.ItemType, Position = position };
            ItemTapped?.Invoke(this, args);
            if (!args.Handled)
                SelectionController?.HandleTap(item);
        }

        /// <summary>Builds the rows of the display items from startIndex to endIndex again from their template.</summary>
        public void RefreshItem(int startIndex, int endIndex, bool canReload = false)
        {
            for (int i = Math.Max(0, startIndex); i <= endIndex && i < DataSource.DisplayItems.Count; i++)
            {
                var data = DataSource.DisplayItems[i];
                var row = Container.Children.OfType<ListViewItem>().FirstOrDefault(r => r.ItemType == ItemType.Record && Equals(r.DataItem, data));
                if (row == null)
                    continue;
                var template = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(data, this) : ItemTemplate;
                var content = template?.CreateContent();
                row.Content = content is ViewCell cell ? cell.View : content as View;
            }
        }

        /// <summary>A long press on a row: raises ItemLongPress.</summary>
        public void OnItemLongPress(ListViewItem item, Point position)
        {
            ItemLongPress?.Invoke(this, new ItemLongPressEventArgs { DataItem = item.DataItem, ItemType = item.ItemType, Position = position });
        }

        internal bool IsSelected(object data)
        {
            return SelectionMode == SelectionMode.Multiple ? SelectedItems.Contains(data) : data != null && Equals(SelectedItem, data);
        }

        internal void UpdateSelectionMarks()
        {
            if (SelectionMode == SelectionMode.None || Container == null)
                return;
            if (SelectionMode != SelectionMode.Multiple)
            {
                SelectedItems.Clear();
                if (SelectedItem != null)
                    SelectedItems.Add(SelectedItem);
            }
            foreach (var item in Container.Children.OfType<ListViewItem>().Where(i => i.ItemType == ItemType.Record))
                item.Background = IsSelected(item.DataItem) ? SelectionBackground : null;
        }

        public void ScrollTo(object item, ScrollToPosition position, bool animated = true)
        {
            var row = Container.Children.OfType<ListViewItem>().FirstOrDefault(i => i.ItemType == ItemType.Record && Equals(i.DataItem, item));
            if (row != null)
                ScrollToElement(row, position, animated);
        }

        internal void ScrollToRow(int rowIndex, ScrollToPosition position, bool animated)
        {
            if (IsStickyHeader && headerItem != null)
                rowIndex++;
            bool horizontal = Orientation == ScrollOrientation.Horizontal;
            var row = Container.Children.OfType<View>()
                .FirstOrDefault(child => (horizontal ? Grid.GetColumn((BindableObject)child) : Grid.GetRow((BindableObject)child)) == rowIndex);
            if (row != null)
                ScrollToElement(row, position, animated);
        }

        /// <summary>
        /// The list lays out its rows itself, so it scrolls them itself: to the row's place among the rows
        /// before it, reported as the new scroll position (Scrolled), as the platform scroller would.
        /// </summary>
        void ScrollToElement(View row, ScrollToPosition position, bool animated)
        {
            SetScrollState(ScrollState.Programmatic);
            bool horizontal = Orientation == ScrollOrientation.Horizontal;
            int Line(View child) => horizontal ? Grid.GetColumn(child) : Grid.GetRow(child);
            double start = Container.Children.OfType<View>()
                .Where(child => (child.IsVisible || child == headerItem) && Line(child) < Line(row))
                .GroupBy(Line)
                .Sum(line => line.Max(RowExtent));
            double viewport = horizontal ? Width : Height;
            double offset = position switch
            {
                ScrollToPosition.End => start + RowExtent(row) - Math.Max(viewport, 0),
                ScrollToPosition.Center => start + (RowExtent(row) - Math.Max(viewport, 0)) / 2,
                _ => start,
            };
            offset = Math.Max(0, offset);
            ((IScrollViewController)this).SetScrolledPosition(horizontal ? offset : ScrollX, horizontal ? ScrollY : offset);
            SetScrollState(ScrollState.Idle);
        }

        /// <summary>A row's laid-out size, else its size request, else the list's ItemSize.</summary>
        double RowExtent(View row)
        {
            bool horizontal = Orientation == ScrollOrientation.Horizontal;
            double size = horizontal ? row.Width : row.Height;
            if (size <= 0)
                size = horizontal ? row.WidthRequest : row.HeightRequest;
            return size > 0 ? size : ItemSize;
        }

        void OnScrolled(object sender, ScrolledEventArgs e)
        {
            // Each Scrolled event that arrives while idle reports Dragging and then Idle at once.
            // The library list instead reports Dragging for as long as the user drags.
            if (scrollState == ScrollState.Idle)
            {
                SetScrollState(ScrollState.Dragging);
                SetScrollState(ScrollState.Idle);
            }
            if (headerItem != null)
            {
                double offset = Orientation == ScrollOrientation.Horizontal ? e.ScrollX : e.ScrollY;
                headerItem.IsVisible = offset < RowExtent(headerItem);
            }
        }

        void SetScrollState(ScrollState state)
        {
            if (scrollState == state)
                return;
            scrollState = state;
            ScrollStateChanged?.Invoke(this, new ScrollStateChangedEventArgs { ScrollState = state });
        }
    }
}
