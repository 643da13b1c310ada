// Stand-in for Syncfusion.Maui.Rotator's SfRotator: shows one ItemsSource item at a time through ItemTemplate;
// a swipe moves to the next or previous item (wrapping round when EnableLooping is set).
using System.Collections;
using System.Collections.Specialized;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace Syncfusion.Maui.Rotator
{
    public enum NavigationDirection
    {
        Horizontal,
        Vertical,
    }

    public enum NavigationStripMode
    {
        Dots,
        Thumbnail,
    }

    public enum NavigationStripPosition
    {
        Left,
        Top,
        Right,
        Bottom,
    }

    public class SfRotator : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfRotator), null,
                propertyChanged: (b, o, n) =>
                {
                    var rotator = (SfRotator)b;
                    if (o is INotifyCollectionChanged oldObservable)
                        oldObservable.CollectionChanged -= rotator.OnCollectionChanged;
                    if (n is INotifyCollectionChanged newObservable)
                        newObservable.CollectionChanged += rotator.OnCollectionChanged;
                    rotator.ShowSelected();
                });

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(SfRotator), null, propertyChanged: Show);

        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(SfRotator), 0, BindingMode.TwoWay, propertyChanged: Show);

        public static readonly BindableProperty EnableLoopingProperty =
            BindableProperty.Create(nameof(EnableLooping), typeof(bool), typeof(SfRotator), false);

        public static readonly BindableProperty EnableSwipingProperty =
            BindableProperty.Create(nameof(EnableSwiping), typeof(bool), typeof(SfRotator), true);

        public static readonly BindableProperty NavigationDelayProperty =
            BindableProperty.Create(nameof(NavigationDelay), typeof(int), typeof(SfRotator), 2000);

        public static readonly BindableProperty NavigationDirectionProperty =
            BindableProperty.Create(nameof(NavigationDirection), typeof(NavigationDirection), typeof(SfRotator), NavigationDirection.Horizontal,
                propertyChanged: (b, o, n) => ((SfRotator)b).SetSwipes());

        /// <summary>
        /// NavigationStripMode and NavigationStripPosition are only stored: this stub draws no
        /// strip of dots or thumbnails and offers no way to jump to an item except swiping, unlike
        /// Syncfusion's rotator, which shows a navigation strip at the chosen edge.
        /// </summary>
        public static readonly BindableProperty NavigationStripModeProperty =
            BindableProperty.Create(nameof(NavigationStripMode), typeof(NavigationStripMode), typeof(SfRotator), NavigationStripMode.Dots);

        public static readonly BindableProperty NavigationStripPositionProperty =
            BindableProperty.Create(nameof(NavigationStripPosition), typeof(NavigationStripPosition), typeof(SfRotator), NavigationStripPosition.Bottom);

        public SfRotator()
        {
            SetSwipes();
        }

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }

        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }

        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }

        public bool EnableLooping { get => (bool)GetValue(EnableLoopingProperty); set => SetValue(EnableLoopingProperty, value); }

        public bool EnableSwiping { get => (bool)GetValue(EnableSwipingProperty); set => SetValue(EnableSwipingProperty, value); }

        public int NavigationDelay { get => (int)GetValue(NavigationDelayProperty); set => SetValue(NavigationDelayProperty, value); }

        public NavigationDirection NavigationDirection { get => (NavigationDirection)GetValue(NavigationDirectionProperty); set => SetValue(NavigationDirectionProperty, value); }

        public NavigationStripMode NavigationStripMode { get => (NavigationStripMode)GetValue(NavigationStripModeProperty); set => SetValue(NavigationStripModeProperty, value); }

        public NavigationStripPosition NavigationStripPosition { get => (NavigationStripPosition)GetValue(NavigationStripPositionProperty); set => SetValue(NavigationStripPositionProperty, value); }

        static void Show(BindableObject bindable, object oldValue, object newValue) => ((SfRotator)bindable).ShowSelected();

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => ShowSelected();

        void SetSwipes()
        {
            GestureRecognizers.Clear();
            bool horizontal = NavigationDirection == NavigationDirection.Horizontal;
            var forward = new SwipeGestureRecognizer { Direction = horizontal ? SwipeDirection.Left : SwipeDirection.Up };
            forward.Swiped += (s, e) => Move(1);
            var back = new SwipeGestureRecognizer { Direction = horizontal ? SwipeDirection.Right : SwipeDirection.Down };
            back.Swiped += (s, e) => Move(-1);
            GestureRecognizers.Add(forward);
            GestureRecognizers.Add(back);
        }

        void Move(int step)
        {
            if (!EnableSwiping)
                return;
            int count = ItemsSource?.Cast<object>().Count() ?? 0;
            if (count == 0)
                return;
            int index = SelectedIndex + step;
            if (EnableLooping)
                index = (index % count + count) % count;
            SelectedIndex = Math.Clamp(index, 0, count - 1);
        }

        void ShowSelected()
        {
            var item = ItemsSource?.Cast<object>().ElementAtOrDefault(SelectedIndex);
            if (item == null || ItemTemplate == null)
            {
                Content = null;
                return;
            }
            var template = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : ItemTemplate;
            var view = template.CreateContent() as View;
            if (view != null)
                view.BindingContext = item;
            Content = view;
        }
    }
}
