/*
 * A StackLayout that builds one row per item of its bound collection from ItemTemplate, and lets
 * the user select rows by tapping and long-pressing. Each row is a Grid holding a hidden
 * background ContentView under a GestureView, and that row's gestures call back into this control.
 * A tap sets SelectedItem, or adds the item to SelectedItems or removes it when multiselect is on.
 * A long press can switch on multiselect, and swipes fade the row and raise ListSwipeLeft or
 * ListSwipeRight. Rows are built only when ItemsSource is replaced, so ItemTemplate and
 * IsSelectionDisabled must be set before it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SchoolApp.Base.Controls
{
    public class SelectableList : StackLayout
    {
        #region Properties

        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(SelectableList), null, BindingMode.OneWay);

        /// <summary>
        /// ItemsChanged runs only when the property gets a new collection; the control subscribes
        /// to no collection events, so adding to the same collection adds no rows.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SelectableList), null, BindingMode.OneWay, propertyChanged: ItemsChanged);

        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SelectableList), null, BindingMode.TwoWay);

        /// <summary>
        /// LongPressItem and DeselectItems replace this with a new ArrayList, while SelectItem
        /// changes it in place, so it must be non-null before a tap in multiselect mode.
        /// </summary>
        public static readonly BindableProperty SelectedItemsProperty = BindableProperty.Create(nameof(SelectedItems), typeof(IList), typeof(SelectableList), null, BindingMode.TwoWay);

        public static readonly BindableProperty IsMultiselectEnabledProperty = BindableProperty.Create(nameof(IsMultiselectEnabled), typeof(bool), typeof(SelectableList), false, BindingMode.TwoWay);

        /// <summary>
        /// Decides whether a long press may turn on IsMultiselectEnabled, which is the current mode
        /// that the tap handlers check.
        /// </summary>
        public static readonly BindableProperty IsMultiselectionAllowedProperty = BindableProperty.Create(nameof(IsMultiselectionAllowed), typeof(bool), typeof(SelectableList), false, BindingMode.TwoWay);

        public static readonly BindableProperty IsSelectionDisabledProperty = BindableProperty.Create(nameof(IsSelectionDisabled), typeof(bool), typeof(SelectableList), false, BindingMode.TwoWay);

        /// <summary>
        /// Raised after the swiped row's highlight has started fading out.
        /// </summary>
        public Action ListSwipeLeft;

        public Action ListSwipeRight;

        public IEnumerable ItemsSource
        {
            get
            {
                return (IEnumerable) GetValue(ItemsSourceProperty);
            }
            set
            {
                SetValue(ItemsSourceProperty, value);
            }
        }

        public DataTemplate ItemTemplate
        {
            get
            {
                return (DataTemplate) GetValue(ItemTemplateProperty);
            }
            set
            {
                SetValue(ItemTemplateProperty, value);
            }
        }

        public object SelectedItem
        {
            set => SetValue(SelectedItemProperty, value);
            get
            {
                return GetValue(SelectedItemProperty);
            }
        }

        public IList SelectedItems
        {
            get
            {
                return (IList)GetValue(SelectedItemsProperty);
            }
            set
            {
                SetValue(SelectedItemsProperty, value);
            }
        }

        public bool IsMultiselectEnabled
        {
            get
            {
                return (bool)GetValue(IsMultiselectEnabledProperty);
            }
            set
            {
                SetValue(IsMultiselectEnabledProperty, value);
            }
        }

        public bool IsMultiselectionAllowed
        {
            get
            {
                return (bool)GetValue(IsMultiselectionAllowedProperty);
            }
            set
            {
                SetValue(IsMultiselectionAllowedProperty, value);
            }
        }

        public bool IsSelectionDisabled
        {
            get
            {
                return (bool)GetValue(IsSelectionDisabledProperty);
            }
            set
            {
                SetValue(IsSelectionDisabledProperty, value);
            }
        }

        /// <summary>
        /// Rebuilds every row from scratch; the template and IsSelectionDisabled are read now, so
        /// later changes to them affect only rows built by the next rebuild.
        /// </summary>
        private static void ItemsChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            SelectableList repeater = (SelectableList)bindable;
            // Old rows are removed first, so a null collection leaves the list empty.
            repeater.Children.Clear();

            DataTemplate template = repeater.ItemTemplate;

            if (newvalue != null)
            {
                if (!(newvalue is IEnumerable enumerable))
                {
                    throw new InvalidOperationException($"Unexcpected type '{newvalue.GetType().FullName}', expected 'System.Collections.IEnumerable'");
                }

                foreach (var viewModel in enumerable)
                {
                    // One fresh content instance per item; a template that returns neither a View
                    // nor a ViewCell stops the rebuild with an exception.
                    object content = template.CreateContent();
                    if (!(content is View) && !(content is ViewCell))
                    {
                        throw new InvalidVisualObjectException(content.GetType(), "Invalid visual object", "content", null);
                    }
                    // A ViewCell is unwrapped to its View so that both kinds of template can be
                    // hosted in the grid.
                    View co = content is View ? content as View : ((ViewCell)content).View;

                    var grid = new Grid { ColumnSpacing = 0, RowSpacing = 0 };

                    // The highlight layer starts at opacity 0 and is added first, at index 0,
                    // which DeselectItems relies on when it resets colors.
                    ContentView backgroundView = new ContentView()
                    {
                        BackgroundColor = Color.LightGray,
                        Opacity = 0,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                    };
                    grid.Children.Add(backgroundView);

                    GestureView gestureView;
                    if (!repeater.IsSelectionDisabled)
                    {
                        // Each lambda captures this row's own item and background view, so a
                        // gesture always acts on the row it came from.
                        gestureView = new GestureView
                        {
                            SingleTapCommand = new Command(() => { repeater.SelectItem(viewModel, backgroundView); }),
                            TapStartedCommand = new Command(() => { repeater.SelectItemStarted(backgroundView); }),
                            SwipeRightCommand = new Command(() => { repeater.SwipeRight(backgroundView); }),
                            SwipeLeftCommand = new Command(() => { repeater.SwipeLeft(backgroundView); }),
                            SwipeUpCommand = new Command(() => { repeater.SelectItemFinished(backgroundView); }),
                            SwipeDownCommand = new Command(() => { repeater.SelectItemFinished(backgroundView); }),
                            DoubleTapCommand = new Command(() => { repeater.SelectItemFinished(backgroundView); }),
                            LongPressCommand = new Command(() => { repeater.LongPressItem(viewModel, backgroundView); }),
                            PinchCommand = new Command(() => { repeater.SelectItemFinished(backgroundView); })
                        };
                    }
                    else
                    {
                        // With selection disabled, the row still gets a GestureView with no
                        // commands, so the layout stays the same.
                        gestureView = new GestureView();
                    }

                    gestureView.Content = co;
                    co.BindingContext = viewModel;
                    // Added after the background in the same grid cell, so the content is drawn
                    // over the highlight.
                    grid.Children.Add(gestureView);
                    repeater.Children.Add(grid);
                }
            }
        }

        #endregion

        #region Select item

        /// <summary>
        /// Last accepted single-select time; its default value is far in the past, so the first tap
        /// always passes.
        /// </summary>
        DateTime timestamp;
        Task SelectItemStartedTask;
        /// <summary>
        /// Background of the row whose tap most recently started; it is faded out when another
        /// row's tap starts.
        /// </summary>
        View lastSelectedView;

        public Action SelectedItemsChanged;

        public void SelectItem(object viewModel, View backgroundView)
        {
            if (IsMultiselectEnabled)
            {
                // Toggles membership: a first tap on item A adds it and tints its row orange at
                // opacity 0.1, and a second tap removes it and sets the color to white.
                if (SelectedItems.Contains(viewModel))
                {
                    SelectedItems.Remove(viewModel);
                    backgroundView.BackgroundColor = Color.White;
                }
                else
                {
                    SelectedItems.Add(viewModel);
                    backgroundView.Opacity = 0.1;
                    backgroundView.BackgroundColor = Color.FromHex("#F39200");
                }

                SelectedItemsChanged?.Invoke();
            }
            else
            {
                // Accepts at most one selection per second: after a tap accepted at 10:00:00.0, a
                // tap at 10:00:00.6 is ignored and one at 10:00:01.2 is accepted. The row fades
                // out either way.
                if (timestamp.AddSeconds(1) < DateTime.Now)
                {
                    timestamp = DateTime.Now;
                    SelectedItem = viewModel;
                }
                
                SelectItemFinished(backgroundView);
            }
        }

        public void LongPressItem(object viewModel, View backgroundView)
        {
            // The long press only enters multiselect mode; if that mode is already on, it does
            // nothing.
            if (IsMultiselectionAllowed)
            {
                if (!IsMultiselectEnabled)
                {
                    IsMultiselectEnabled = true;
                    backgroundView.Opacity = 0.1;
                    backgroundView.BackgroundColor = Color.FromHex("#F39200");
                    // A new list replaces the bound one, so with the two-way binding the source
                    // receives a list holding just this item.
                    SelectedItems = new ArrayList();
                    SelectedItems.Add(viewModel);
                    SelectedItemsChanged?.Invoke();
                }
            }
            else
            {
                SelectItemFinished(backgroundView);
            }
        }

        /// <summary>
        /// Leaves multiselect mode and clears every row's tint by setting the background at index 0
        /// of each row grid to white, without changing its opacity.
        /// </summary>
        public void DeselectItems()
        {
            IsMultiselectEnabled = false;
            foreach (View g in Children)
            {
                if (g is Grid grid)
                {
                    if (grid.Children.Any())
                    {
                        if (grid.Children[0] is ContentView cv)
                        {
                            cv.BackgroundColor = Color.White;
                        }
                    }
                }
            }

            // A new empty list is assigned, not a cleared one, so the previous list object keeps
            // its items.
            SelectedItems = new ArrayList();
            SelectedItemsChanged?.Invoke();
        }

        public void SelectItemStarted(View backgroundView)
        {
            // In multiselect mode the orange tint marks selection, so the press-highlight is
            // skipped.
            if (!IsMultiselectEnabled)
            {
                if (lastSelectedView != null)
                {
                    // Fades out the previous row first, so only one row shows the press-highlight
                    // at a time.
                    SelectItemFinished(lastSelectedView);
                }

                lastSelectedView = backgroundView;

                backgroundView.Opacity = 0;
                backgroundView.BackgroundColor = Color.LightGray;
                // Fades the gray highlight to half opacity over 250 ms; SelectItemFinished later
                // fades it back to 0.
                SelectItemStartedTask = backgroundView.FadeTo(0.5, 250, Easing.CubicInOut);
            }
        }

        public void SelectItemFinished(View backgroundView)
        {
            // Skipped in multiselect mode so that selected rows keep their tint.
            if (!IsMultiselectEnabled)
            {
                backgroundView.FadeTo(0, 250, Easing.CubicInOut);
            }
        }

        #endregion

        /// <summary>
        /// Fades the row's highlight before raising ListSwipeLeft; SwipeRight works the same way
        /// with ListSwipeRight.
        /// </summary>
        public void SwipeLeft(View backgroundView)
        {
            SelectItemFinished(backgroundView);
            ListSwipeLeft?.Invoke();
        }

        public void SwipeRight(View backgroundView)
        {
            SelectItemFinished(backgroundView);
            ListSwipeRight?.Invoke();
        }
    }
}
