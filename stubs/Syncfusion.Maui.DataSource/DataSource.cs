// Stand-in for Syncfusion.Maui.DataSource's DataSource, GroupDescriptor and GroupResult: the view of a
// list's source after its filter and grouping, as the list shows it (a group's result row, then its items).
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Syncfusion.Maui.DataSource
{
    public class GroupDescriptor
    {
        public string PropertyName { get; set; }

        public Func<object, object> KeySelector { get; set; }
    }

    public class DataSource
    {
        IEnumerable source;
        int initCount;
        Predicate<object> filter;

        public DataSource()
        {
            GroupDescriptors.CollectionChanged += (s, e) => Refresh();
        }

        /// <summary>Raised after DisplayItems has been rebuilt.</summary>
        public event EventHandler Changed;

        public ObservableCollection<GroupDescriptor> GroupDescriptors { get; } = new ObservableCollection<GroupDescriptor>();

        public List<object> DisplayItems { get; } = new List<object>();

        public Predicate<object> Filter
        {
            get => filter;
            set => filter = value;
        }

        public IEnumerable Source
        {
            get => source;
            set
            {
                if (source is INotifyCollectionChanged oldObservable)
                    oldObservable.CollectionChanged -= OnSourceChanged;
                source = value;
                if (source is INotifyCollectionChanged newObservable)
                    newObservable.CollectionChanged += OnSourceChanged;
                Refresh();
            }
        }

        public void BeginInit()
        {
            initCount++;
        }

        public void EndInit()
        {
            if (initCount > 0)
                initCount--;
            Refresh();
        }

        public void RefreshFilter()
        {
            Refresh();
        }

        void OnSourceChanged(object sender, NotifyCollectionChangedEventArgs e) => Refresh();

        public void Refresh()
        {
            if (initCount > 0)
                return;
            DisplayItems.Clear();
            var items = source?.Cast<object>().Where(item => filter == null || filter(item)).ToList() ?? new List<object>();
            // Only the first group descriptor groups here, into one level of groups ordered by
            // key, unlike the library's DataSource, which nests a further level of groups for each
            // descriptor that follows.
            var descriptor = GroupDescriptors.FirstOrDefault();
            if (descriptor == null)
            {
                DisplayItems.AddRange(items);
            }
            else
            {
                foreach (var group in items.GroupBy(item => KeyOf(descriptor, item)).OrderBy(g => g.Key))
                {
                    DisplayItems.Add(new Extensions.GroupResult(group.Key, group.ToList()));
                    DisplayItems.AddRange(group);
                }
            }
            Changed?.Invoke(this, EventArgs.Empty);
        }

        static object KeyOf(GroupDescriptor descriptor, object item)
        {
            if (descriptor.KeySelector != null)
                return descriptor.KeySelector(item);
            return item?.GetType().GetProperty(descriptor.PropertyName)?.GetValue(item);
        }
    }
}

namespace Syncfusion.Maui.DataSource.Extensions
{
    public class GroupResult
    {
        public GroupResult(object key, IList items)
        {
            Key = key;
            Items = items;
        }

        public object Key { get; }

        public IList Items { get; }

        public int Count => Items.Count;
    }
}
