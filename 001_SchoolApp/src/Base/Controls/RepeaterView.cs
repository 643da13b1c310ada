/*
 * Fills a StackLayout with one view per ItemsSource item, created from ItemTemplate with the item
 * as its BindingContext. The ItemsSource change callback moves the CollectionChanged subscription
 * from the old collection to the new one. Any collection event, new source or new template
 * rebuilds every child from scratch rather than patching the existing ones.
 */
using System.Collections;
using System.Collections.Specialized;

namespace SchoolApp.Base.Controls
{
    /// <summary>
    /// Stack layout that builds one child from ItemTemplate for each item of ItemsSource, and builds
    /// them again when the source or, for an observable source, its items change.
    /// </summary>
    public class RepeaterView : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(RepeaterView), null,
                propertyChanged: (bindable, oldValue, newValue) => ((RepeaterView)bindable).OnItemsSourceChanged((IEnumerable)oldValue, (IEnumerable)newValue));

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(RepeaterView), null,
                propertyChanged: (bindable, oldValue, newValue) => ((RepeaterView)bindable).BuildItems());

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        private void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            // Detaching from the old collection stops its events from rebuilding this view after
            // it has been replaced.
            if (oldValue is INotifyCollectionChanged oldCollection)
            {
                oldCollection.CollectionChanged -= ItemsSource_CollectionChanged;
            }

            if (newValue is INotifyCollectionChanged newCollection)
            {
                newCollection.CollectionChanged += ItemsSource_CollectionChanged;
            }

            BuildItems();
        }

        private void ItemsSource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            BuildItems();
        }

        private void BuildItems()
        {
            // Children are cleared first, so a null source or a null template leaves the layout
            // empty.
            Children.Clear();

            if (ItemsSource == null || ItemTemplate == null)
                return;

            foreach (var item in ItemsSource)
            {
                // A selector picks a template per item, so items in the same source may get
                // different layouts.
                var template = ItemTemplate is DataTemplateSelector selector
                    ? selector.SelectTemplate(item, this)
                    : ItemTemplate;

                // A template may produce a ViewCell, as list templates do, and in that case its
                // View is used instead.
                var content = template.CreateContent();
                if (content is ViewCell viewCell)
                {
                    content = viewCell.View;
                }

                // Content that is still not a View after unwrapping is skipped, so that item adds
                // no child.
                if (content is View view)
                {
                    // Set before adding, so the view's bindings resolve against the item.
                    view.BindingContext = item;
                    Children.Add(view);
                }
            }
        }
    }
}
