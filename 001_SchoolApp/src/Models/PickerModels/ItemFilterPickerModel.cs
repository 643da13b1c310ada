/*
 * Runs a single-level picker in a popup over a flat list of ItemModel rows and reports the chosen
 * one through an async callback. Init loads the list and current choice while IsInitiazlized is
 * false. After that, setting SelectedItem to a different item calls OnSelect, which awaits the
 * callback and closes the popup. ItemModel is the row type, which the group picker also uses to
 * list groups.
 */
namespace SchoolApp.Models.PickerModels
{
    using SchoolApp.Base.Popups;
    using SchoolApp.Base.ViewModels;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    public class ItemFilterPickerModel : BaseFilterPickerModel
    {
        private PickerPopupPage _Popup;
        private Func<ItemModel, Task> _CompleteAction;
        private List<ItemModel> _Items;
        public List<ItemModel> Items
        {
            get { return _Items; }
            set
            {
                SetField(ref _Items, value);

            }
        }

        private ItemModel _SelectedItem;
        public ItemModel SelectedItem
        {
            get { return _SelectedItem; }
            set
            {
                if(_SelectedItem != null)
                {
                    _SelectedItem.IsSelected = false;
                }

                // OnSelect runs before the field changes; being async void, it hands control back
                // at its first unfinished await, so SelectedItem may update before the callback
                // completes.
                if (value != null && _SelectedItem != value && IsInitiazlized)
                {
                    OnSelect(value);
                }

                if (_SelectedItem != value)
                {
                    SetField(ref _SelectedItem, value);
                }

                // Marking follows the store, so setting the same item again leaves it marked after
                // the unmark above.
                if (_SelectedItem != null)
                {
                    _SelectedItem.IsSelected = true;
                }
            }
        }

        /// <summary>
        /// Sets the shown text, awaits the caller's callback, and only then closes the popup.
        /// </summary>
        public async void OnSelect(ItemModel selectedItem)
        {
            SelectedText = selectedItem.ItemName;
            await _CompleteAction?.Invoke(selectedItem);
            _Popup?.Close();
        }

        public override async Task ShowPicker()
        {
            _Popup = new PickerPopupPage(this);

            await PopupPageNavigation.NavigateAsync(_Popup);
        }

        public void Init(List<ItemModel> items, ItemModel selectedItem, string headerItem, string headerText, Func<ItemModel, Task> completeAction)
        {
            // Selection set below doesn't trigger OnSelect while this is false.
            IsInitiazlized = false;
            Items = items;
            SelectedItem = selectedItem;
            HeaderItem = headerItem;
            HeaderText = headerText;
            _CompleteAction = completeAction;
            SelectedText = _SelectedItem?.ItemName;
            // True for two or more items, e.g. a list of one gives false.
            HasManyItems = _Items.Count > 1;
            IsInitiazlized = true;
        }

        private string _HeaderItem;
        public string HeaderItem
        {
            get { return _HeaderItem; }
            set
            {
                SetField(ref _HeaderItem, value);

            }
        }
    }


    /// <summary>
    /// The group picker puts group IDs into ItemID, so the meaning of the ID depends on who fills
    /// the list.
    /// </summary>
    public class ItemModel : PropertyChangedBase
    {
        private int _ItemID;
        public int ItemID
        {
            get { return _ItemID; }
            set
            {
                SetField(ref _ItemID, value);

            }
        }

        /// <summary>
        /// Unlike the other members, a plain property, so setting it makes no SetField call.
        /// </summary>
        public string ExternalID { get; set; }

        private string _ItemName;
        public string ItemName
        {
            get { return _ItemName; }
            set
            {
                SetField(ref _ItemName, value);

            }
        }

        private Synchronization.FilterType _FilterType;
        public Synchronization.FilterType FilterType
        {
            get { return _FilterType; }
            set
            {
                SetField(ref _FilterType, value);

            }
        }

        private bool _IsSelected;
        public bool IsSelected
        {
            get { return _IsSelected; }
            set
            {
                SetField(ref _IsSelected, value);

            }
        }
    }

  

}
