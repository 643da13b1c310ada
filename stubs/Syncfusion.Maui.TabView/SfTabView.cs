// Stand-in for Syncfusion.Maui.TabView's SfTabView and SfTabItem: a tab bar with one header per item; the
// selected item's content is shown below it, and a change of tab raises SelectionChanged.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.TabView
{
    public enum TabBarPlacement
    {
        Top,
        Bottom,
    }

    public enum TabIndicatorPlacement
    {
        Top,
        Bottom,
        Fill,
    }

    public enum TabWidthMode
    {
        Default,
        SizeToContent,
    }

    public enum IndicatorWidthMode
    {
        Fit,
        Stretch,
    }

    public class TabSelectionChangedEventArgs : EventArgs
    {
        public long NewIndex { get; internal set; }

        public long OldIndex { get; internal set; }
    }

    public class TabItemCollection : ObservableCollection<SfTabItem>
    {
    }

    public class SfTabItem : ContentView
    {
        public static readonly BindableProperty HeaderProperty =
            BindableProperty.Create(nameof(Header), typeof(string), typeof(SfTabItem), null);

        public static readonly BindableProperty ImageSourceProperty =
            BindableProperty.Create(nameof(ImageSource), typeof(ImageSource), typeof(SfTabItem), null);

        public static readonly BindableProperty ImageTextSpacingProperty =
            BindableProperty.Create(nameof(ImageTextSpacing), typeof(double), typeof(SfTabItem), 10d);

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(SfTabItem), null);

        public static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create(nameof(FontSize), typeof(double), typeof(SfTabItem), 14d);

        public static readonly BindableProperty FontFamilyProperty =
            BindableProperty.Create(nameof(FontFamily), typeof(string), typeof(SfTabItem), null);

        public string Header { get => (string)GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }

        public ImageSource ImageSource { get => (ImageSource)GetValue(ImageSourceProperty); set => SetValue(ImageSourceProperty, value); }

        public double ImageTextSpacing { get => (double)GetValue(ImageTextSpacingProperty); set => SetValue(ImageTextSpacingProperty, value); }

        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }

        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }

        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
    }

    [ContentProperty(nameof(Items))]
    public class SfTabView : ContentView
    {
        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedIndex), typeof(long), typeof(SfTabView), -1L, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((SfTabView)b).OnSelectedIndexChanged((long)o, (long)n));

        public static readonly BindableProperty TabBarPlacementProperty =
            BindableProperty.Create(nameof(TabBarPlacement), typeof(TabBarPlacement), typeof(SfTabView), TabBarPlacement.Top,
                propertyChanged: (b, o, n) => ((SfTabView)b).Arrange());

        public static readonly BindableProperty TabBarBackgroundProperty =
            BindableProperty.Create(nameof(TabBarBackground), typeof(Brush), typeof(SfTabView), null,
                propertyChanged: (b, o, n) => ((SfTabView)b).tabBar.Background = (Brush)n);

        public static readonly BindableProperty TabBarHeightProperty =
            BindableProperty.Create(nameof(TabBarHeight), typeof(double), typeof(SfTabView), 48d,
                propertyChanged: (b, o, n) => ((SfTabView)b).tabBar.HeightRequest = (double)n);

        public static readonly BindableProperty IndicatorBackgroundProperty =
            BindableProperty.Create(nameof(IndicatorBackground), typeof(Brush), typeof(SfTabView), null,
                propertyChanged: (b, o, n) => ((SfTabView)b).RefreshHeaders());

        public static readonly BindableProperty IndicatorPlacementProperty =
            BindableProperty.Create(nameof(IndicatorPlacement), typeof(TabIndicatorPlacement), typeof(SfTabView), TabIndicatorPlacement.Bottom);

        public static readonly BindableProperty IndicatorWidthModeProperty =
            BindableProperty.Create(nameof(IndicatorWidthMode), typeof(IndicatorWidthMode), typeof(SfTabView), IndicatorWidthMode.Fit);

        public static readonly BindableProperty TabWidthModeProperty =
            BindableProperty.Create(nameof(TabWidthMode), typeof(TabWidthMode), typeof(SfTabView), TabWidthMode.Default,
                propertyChanged: (b, o, n) => ((SfTabView)b).RefreshHeaders());

        public static readonly BindableProperty TabHeaderPaddingProperty =
            BindableProperty.Create(nameof(TabHeaderPadding), typeof(Thickness), typeof(SfTabView), default(Thickness),
                propertyChanged: (b, o, n) => ((SfTabView)b).tabBar.Padding = (Thickness)n);

        /// <summary>
        /// ContentTransitionDuration is stored only; in this stub the selected item's content
        /// replaces the old one at once, with no animated transition as in Syncfusion's tab view.
        /// </summary>
        public static readonly BindableProperty ContentTransitionDurationProperty =
            BindableProperty.Create(nameof(ContentTransitionDuration), typeof(double), typeof(SfTabView), 100d);

        readonly Grid tabBar = new Grid { HeightRequest = 48 };
        readonly ContentView selectedContent = new ContentView();
        readonly Grid root = new Grid();

        public event EventHandler<TabSelectionChangedEventArgs> SelectionChanged;

        public SfTabView()
        {
            Items.CollectionChanged += OnItemsChanged;
            Arrange();
            Content = root;
        }

        public TabItemCollection Items { get; } = new TabItemCollection();

        public long SelectedIndex { get => (long)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }

        public TabBarPlacement TabBarPlacement { get => (TabBarPlacement)GetValue(TabBarPlacementProperty); set => SetValue(TabBarPlacementProperty, value); }

        public Brush TabBarBackground { get => (Brush)GetValue(TabBarBackgroundProperty); set => SetValue(TabBarBackgroundProperty, value); }

        public double TabBarHeight { get => (double)GetValue(TabBarHeightProperty); set => SetValue(TabBarHeightProperty, value); }

        public Brush IndicatorBackground { get => (Brush)GetValue(IndicatorBackgroundProperty); set => SetValue(IndicatorBackgroundProperty, value); }

        public TabIndicatorPlacement IndicatorPlacement { get => (TabIndicatorPlacement)GetValue(IndicatorPlacementProperty); set => SetValue(IndicatorPlacementProperty, value); }

        public IndicatorWidthMode IndicatorWidthMode { get => (IndicatorWidthMode)GetValue(IndicatorWidthModeProperty); set => SetValue(IndicatorWidthModeProperty, value); }

        public TabWidthMode TabWidthMode { get => (TabWidthMode)GetValue(TabWidthModeProperty); set => SetValue(TabWidthModeProperty, value); }

        public Thickness TabHeaderPadding { get => (Thickness)GetValue(TabHeaderPaddingProperty); set => SetValue(TabHeaderPaddingProperty, value); }

        public double ContentTransitionDuration { get => (double)GetValue(ContentTransitionDurationProperty); set => SetValue(ContentTransitionDurationProperty, value); }

        void Arrange()
        {
            root.Children.Clear();
            root.RowDefinitions.Clear();
            bool top = TabBarPlacement == TabBarPlacement.Top;
            root.RowDefinitions.Add(new RowDefinition(top ? GridLength.Auto : GridLength.Star));
            root.RowDefinitions.Add(new RowDefinition(top ? GridLength.Star : GridLength.Auto));
            Grid.SetRow(tabBar, top ? 0 : 1);
            Grid.SetRow(selectedContent, top ? 1 : 0);
            root.Children.Add(tabBar);
            root.Children.Add(selectedContent);
        }

        void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RefreshHeaders();
            if (SelectedIndex < 0 && Items.Count > 0)
                SelectedIndex = 0;
            else
                ShowSelected();
        }

        void RefreshHeaders()
        {
            tabBar.Children.Clear();
            tabBar.ColumnDefinitions.Clear();
            for (int i = 0; i < Items.Count; i++)
            {
                var item = Items[i];
                int index = i;
                tabBar.ColumnDefinitions.Add(new ColumnDefinition(TabWidthMode == TabWidthMode.SizeToContent ? GridLength.Auto : GridLength.Star));

                var label = new Label { HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center, BindingContext = item };
                label.SetBinding(Label.TextProperty, nameof(SfTabItem.Header));
                label.SetBinding(Label.TextColorProperty, nameof(SfTabItem.TextColor));
                label.SetBinding(Label.FontSizeProperty, nameof(SfTabItem.FontSize));
                label.SetBinding(Label.FontFamilyProperty, nameof(SfTabItem.FontFamily));
                var image = new Image { BindingContext = item };
                image.SetBinding(Image.SourceProperty, nameof(SfTabItem.ImageSource));
                image.SetBinding(IsVisibleProperty, new Binding(nameof(SfTabItem.ImageSource), converter: new NotNullConverter()));

                var header = new VerticalStackLayout { Children = { image, label }, BindingContext = item };
                header.SetBinding(VerticalStackLayout.SpacingProperty, nameof(SfTabItem.ImageTextSpacing));
                // IndicatorBackground fills the whole selected header here, whatever
                // IndicatorPlacement and IndicatorWidthMode say, as only a Fill placement would;
                // Syncfusion's tab view otherwise draws the indicator as a strip on the header's
                // top or bottom edge, fitted to the header's content or stretched across the tab.
                if (index == SelectedIndex)
                    header.Background = IndicatorBackground;
                header.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => SelectedIndex = index) });
                Grid.SetColumn(header, i);
                tabBar.Children.Add(header);
            }
        }

        void OnSelectedIndexChanged(long oldIndex, long newIndex)
        {
            RefreshHeaders();
            ShowSelected();
            SelectionChanged?.Invoke(this, new TabSelectionChangedEventArgs { OldIndex = oldIndex, NewIndex = newIndex });
        }

        void ShowSelected()
        {
            var item = SelectedIndex >= 0 && SelectedIndex < Items.Count ? Items[(int)SelectedIndex] : null;
            if (selectedContent.Content != item)
                selectedContent.Content = item;
        }

        class NotNullConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => value != null;

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => throw new NotSupportedException();
        }
    }
}
