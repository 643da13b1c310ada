/*
 * Shows a popup with a header and a list of filters, each of which opens an item picker when
 * selected. After a pick, the filter stores the chosen item and sets its label to the prefix plus
 * the item's name. Its SelectAction, if one is set, is then awaited.
 */
using SchoolApp.Base.ViewModels;
using SchoolApp.Models.PickerModels;
using System.Windows.Input;

namespace SchoolApp.ViewModels.Popups
{
    public class FilterViewModel : BaseEntityModel
    {
        string _Header;
        List<FilterModel> _Items;

        public FilterViewModel(string header,List<FilterModel> items)
        {
            Header = header;
            Items= items;
        }

        public string Header
        {
            get => _Header;
            set => SetField(ref _Header, value, "Header");
        }
        public List<FilterModel> Items
        {
            get => _Items;
            set => SetField(ref _Items, value, "Items");
        }

        /// <summary>
        /// A new Command is created each time this property is read.
        /// </summary>
        public ICommand SelectCommand => new Command<FilterModel>(async (item) =>
        {
            var popup = new ItemFilterPickerModel();
            popup.Init(item.Items, item.SelectedItem, item.FilterName, item.ItemsHeader, async (selectedItem) =>
            {
                item.SelectedItem = selectedItem;

                // E.g. prefix "Class" and item "5A" give the label "Class: 5A".
                item.FilterName = item.PrefixSelectedName + ": " + selectedItem.ItemName;

                if (item.SelectAction != null)
                    await item.SelectAction(selectedItem);


            });

            await popup.ShowPicker();
        });
    }

    /// <summary>
    /// One filter: its shown label, the options, the current choice and an optional callback run
    /// after a pick.
    /// </summary>
    public class FilterModel : BaseEntityModel
    {
        string _FilterName;
        public string FilterName
        {
            get => _FilterName;
            set => SetField(ref _FilterName, value, "FilterName");
        }
        public string PrefixSelectedName { get; set; }
        public string ItemsHeader { get; set; }
        public Func<ItemModel, Task> SelectAction { get; set; }
        public List<ItemModel> Items { get; set; }
        public ItemModel SelectedItem { get; set; }

    }
}
