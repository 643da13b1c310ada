// Stand-in for Syncfusion.Maui.Core's SfChipGroup: lays one chip button per ItemsSource item into ChipLayout;
// with ChipType Choice a tap on a chip makes its item the SelectedItem; with Filter (the multi-select type) a
// tap adds its item to the SelectedItem collection or takes it out, or, where SelectedItem is one item, makes
// its item the SelectedItem.
using System.Collections;
using System.Collections.Specialized;
using System.Reflection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.Core
{
    public enum SfChipsType
    {
        Input,
        Choice,
        Filter,
        Action,
    }

    /// <summary>
    /// Chips in this stub are plain Buttons: a tap changes the selection only for Choice and
    /// Filter, and Input and Action chips do nothing, whereas Syncfusion's Input chips carry a
    /// close button and its Action chips run a command.
    /// </summary>
    public class SfChipGroup : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfChipGroup), null,
                propertyChanged: (b, o, n) => ((SfChipGroup)b).OnItemsSourceChanged(o as IEnumerable, n as IEnumerable));

        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SfChipGroup), null, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((SfChipGroup)b).UpdateSelection());

        public static readonly BindableProperty DisplayMemberPathProperty =
            BindableProperty.Create(nameof(DisplayMemberPath), typeof(string), typeof(SfChipGroup), null,
                propertyChanged: (b, o, n) => ((SfChipGroup)b).BuildChips());

        public static readonly BindableProperty ChipTypeProperty =
            BindableProperty.Create(nameof(ChipType), typeof(SfChipsType), typeof(SfChipGroup), SfChipsType.Input);

        public static readonly BindableProperty ChipPaddingProperty =
            BindableProperty.Create(nameof(ChipPadding), typeof(Thickness), typeof(SfChipGroup), default(Thickness),
                propertyChanged: (b, o, n) => ((SfChipGroup)b).BuildChips());

        public static readonly BindableProperty SelectedChipBackgroundProperty =
            BindableProperty.Create(nameof(SelectedChipBackground), typeof(Brush), typeof(SfChipGroup), null,
                propertyChanged: (b, o, n) => ((SfChipGroup)b).UpdateSelection());

        public static readonly BindableProperty SelectionIndicatorColorProperty =
            BindableProperty.Create(nameof(SelectionIndicatorColor), typeof(Color), typeof(SfChipGroup), null,
                propertyChanged: (b, o, n) => ((SfChipGroup)b).UpdateSelection());

        public static readonly BindableProperty ChipLayoutProperty =
            BindableProperty.Create(nameof(ChipLayout), typeof(Layout), typeof(SfChipGroup), null,
                propertyChanged: (b, o, n) => ((SfChipGroup)b).BuildChips());

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }

        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }

        public string DisplayMemberPath { get => (string)GetValue(DisplayMemberPathProperty); set => SetValue(DisplayMemberPathProperty, value); }

        public SfChipsType ChipType { get => (SfChipsType)GetValue(ChipTypeProperty); set => SetValue(ChipTypeProperty, value); }

        public Thickness ChipPadding { get => (Thickness)GetValue(ChipPaddingProperty); set => SetValue(ChipPaddingProperty, value); }

        public Brush SelectedChipBackground { get => (Brush)GetValue(SelectedChipBackgroundProperty); set => SetValue(SelectedChipBackgroundProperty, value); }

        public Color SelectionIndicatorColor { get => (Color)GetValue(SelectionIndicatorColorProperty); set => SetValue(SelectionIndicatorColorProperty, value); }

        public Layout ChipLayout { get => (Layout)GetValue(ChipLayoutProperty); set => SetValue(ChipLayoutProperty, value); }

        void OnItemsSourceChanged(IEnumerable oldItems, IEnumerable newItems)
        {
            if (oldItems is INotifyCollectionChanged oldObservable)
                oldObservable.CollectionChanged -= OnCollectionChanged;
            if (newItems is INotifyCollectionChanged newObservable)
                newObservable.CollectionChanged += OnCollectionChanged;
            BuildChips();
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => BuildChips();

        string DisplayText(object item)
        {
            if (item == null || string.IsNullOrEmpty(DisplayMemberPath))
                return item?.ToString();
            return item.GetType().GetProperty(DisplayMemberPath, BindingFlags.Public | BindingFlags.Instance)?.GetValue(item)?.ToString();
        }

        void BuildChips()
        {
            var layout = ChipLayout ?? new FlexLayout { Wrap = Microsoft.Maui.Layouts.FlexWrap.Wrap };
            layout.Children.Clear();
            if (ItemsSource != null)
            {
                foreach (var item in ItemsSource)
                {
                    var chip = new Button { Text = DisplayText(item), Margin = ChipPadding, BindingContext = item };
                    chip.Clicked += (s, e) =>
                    {
                        var chosen = ((Button)s).BindingContext;
                        // Filter selection works by editing the SelectedItem list in place, so
                        // when SelectedItem is a single object rather than an IList, Filter acts
                        // like Choice in this stub, unlike Syncfusion's Filter type, which lets
                        // several chips stay selected.
                        if (ChipType == SfChipsType.Filter && SelectedItem is IList selected)
                        {
                            if (selected.Contains(chosen))
                                selected.Remove(chosen);
                            else
                                selected.Add(chosen);
                            UpdateSelection();
                        }
                        else if (ChipType == SfChipsType.Choice || ChipType == SfChipsType.Filter)
                            SelectedItem = chosen;
                    };
                    layout.Children.Add(chip);
                }
            }
            Content = layout;
            UpdateSelection();
        }

        void UpdateSelection()
        {
            if (Content is not Layout layout)
                return;
            foreach (var chip in layout.Children.OfType<Button>())
            {
                bool selected = SelectedItem is IList items ? items.Contains(chip.BindingContext) : SelectedItem != null && Equals(chip.BindingContext, SelectedItem);
                chip.Background = selected ? SelectedChipBackground : null;
                chip.TextColor = selected ? SelectionIndicatorColor : null;
            }
        }
    }
}
