// Stand-in for Syncfusion.Maui.Inputs' SfComboBox: a Picker over ItemsSource that shows DisplayMemberPath
// and raises SelectionChanged when the pick changes; it keeps its bound
// SelectedItem while it has no items.
using System.Collections;
using System.Collections.Specialized;
using Microsoft.Maui.Controls;

namespace Syncfusion.Maui.Inputs
{
    public class SelectionChangedEventArgs : EventArgs
    {
        public IList<object> AddedItems { get; internal set; }

        public IList<object> RemovedItems { get; internal set; }
    }

    public class SfComboBox : Picker
    {
        public static readonly BindableProperty DisplayMemberPathProperty =
            BindableProperty.Create(nameof(DisplayMemberPath), typeof(string), typeof(SfComboBox), null,
                propertyChanged: (b, o, n) => ((Picker)b).ItemDisplayBinding = string.IsNullOrEmpty((string)n) ? null : new Binding((string)n));

        public static readonly BindableProperty IsEditableProperty =
            BindableProperty.Create(nameof(IsEditable), typeof(bool), typeof(SfComboBox), false);

        public static readonly BindableProperty IsClearButtonVisibleProperty =
            BindableProperty.Create(nameof(IsClearButtonVisible), typeof(bool), typeof(SfComboBox), true);

        public static readonly BindableProperty MaxDropDownHeightProperty =
            BindableProperty.Create(nameof(MaxDropDownHeight), typeof(double), typeof(SfComboBox), 400d);

        public static readonly BindableProperty DropDownItemFontFamilyProperty =
            BindableProperty.Create(nameof(DropDownItemFontFamily), typeof(string), typeof(SfComboBox), null);

        public static readonly BindableProperty DropDownBackgroundProperty =
            BindableProperty.Create(nameof(DropDownBackground), typeof(Brush), typeof(SfComboBox), null);

        // The combo's own SelectedItem, which follows the Picker's pick, but not the Picker's clearing of it when the combo
        // loses its items (a list row's, whose ItemsSource is bound from its page, while the row is off the page): the
        // bound item is left alone, and picked again when the items come back.
        public static new readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SfComboBox), null, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((Picker)b).SelectedItem = n);

        object lastSelected;

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public SfComboBox()
        {
            SelectedIndexChanged += (s, e) =>
            {
                if (ItemsSource == null)
                    return;
                var added = SelectedItem = base.SelectedItem;
                if (Equals(added, lastSelected))
                    return;
                var args = new SelectionChangedEventArgs
                {
                    AddedItems = added == null ? new List<object>() : new List<object> { added },
                    RemovedItems = lastSelected == null ? new List<object>() : new List<object> { lastSelected },
                };
                lastSelected = added;
                SelectionChanged?.Invoke(this, args);
            };
            // The Picker drops a SelectedItem it can't find among its items: once the items of a new ItemsSource
            // hold it, it is selected among them.
            ((INotifyCollectionChanged)Items).CollectionChanged += (s, e) =>
            {
                if (SelectedIndex == -1 && ItemsSource?.IndexOf(SelectedItem) is int index && index >= 0 && index < Items.Count)
                    SelectedIndex = index;
            };
        }

        public new object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }

        public string DisplayMemberPath { get => (string)GetValue(DisplayMemberPathProperty); set => SetValue(DisplayMemberPathProperty, value); }

        public bool IsEditable { get => (bool)GetValue(IsEditableProperty); set => SetValue(IsEditableProperty, value); }

        public bool IsClearButtonVisible { get => (bool)GetValue(IsClearButtonVisibleProperty); set => SetValue(IsClearButtonVisibleProperty, value); }

        public double MaxDropDownHeight { get => (double)GetValue(MaxDropDownHeightProperty); set => SetValue(MaxDropDownHeightProperty, value); }

        public Brush DropDownBackground { get => (Brush)GetValue(DropDownBackgroundProperty); set => SetValue(DropDownBackgroundProperty, value); }

        public string DropDownItemFontFamily { get => (string)GetValue(DropDownItemFontFamilyProperty); set => SetValue(DropDownItemFontFamilyProperty, value); }
    }
}
