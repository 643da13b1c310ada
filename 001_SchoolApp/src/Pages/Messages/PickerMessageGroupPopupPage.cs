/*
 * Runs a two-level popup picker for message targets, where the user picks a group and then one
 * item from it, or searches across every item. Init stores the source items, keeps only groups
 * that have items, and preselects a group and item while IsInitiazlized is false, so no completion
 * fires during setup. Afterwards the user choosing a different item sets SelectedText, calls the
 * completion callback and pops the top popup. Choosing a group or toggling search rebuilds
 * GroupItems from fresh copies of the source items. ShowPicker opens the popup page bound to this
 * model.
 */
using CommunityToolkit.Maui;
using CommunityToolkit.Maui.Layouts;
using CommunityToolkit.Maui.Views;
using FFImageLoading.Maui;
using Mopups.Pages;
using Mopups.Services;
using SchoolApp.Base.Popups;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.Models.PickerModels;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace SchoolApp.Pages.Messages
{
    /// <summary>
    /// Picker state for the group/item popup, with selection flags kept on the group and item
    /// objects so the page can highlight them.
    /// </summary>
    public class PickerMessageGroupModel : BaseFilterPickerModel
    {
        /// <summary>
        /// Set only by Init and called by OnSelect with the item the user picked.
        /// </summary>
        private Action<MessageGroupPopupItemModel> _CompleteAction;

        /// <summary>
        /// Full source list from Init, never shown directly: GroupItems always receives copies
        /// built from it, so selection flags set in the popup stay off these objects.
        /// </summary>
        private List<MessageGroupPopupItemModel> _Items;

        private bool _IsGroupVisible;
        private bool _IsSearchVisible;

        private ObservableCollection<MessageGroupPopupModel> _Groups;
        private MessageGroupPopupModel _SelectedGroup;

        private ObservableCollection<MessageGroupPopupItemModel> _GroupItems;
        private MessageGroupPopupItemModel _SelectedItem;

        private string _HeaderGroup;
        private string _HeaderItem;

        private string _IconGroup;
        private string _IconItem;

        private string _SearchIcon;

        /// <summary>
        /// Raised by OnSearch after it has switched into or out of search mode, once the item list
        /// is already rebuilt for search.
        /// </summary>
        public Action SearchVisible;
        public Action SearchHidden;

        /// <summary>
        /// GroupItems must exist before any group is chosen, because the SelectedGroup setter and
        /// OnSearch call Clear and Add on it without a null check.
        /// </summary>
        public PickerMessageGroupModel()
        {
            GroupItems = new ObservableCollection<MessageGroupPopupItemModel>();
        }

        #region Properties

        public bool IsGroupVisible
        {
            get
            {
                return _IsGroupVisible;
            }
            set
            {
                SetField(ref _IsGroupVisible, value);
            }
        }

        public bool IsSearchVisible
        {
            get
            {
                return _IsSearchVisible;
            }
            set
            {
                SetField(ref _IsSearchVisible, value);
            }
        }

        public ObservableCollection<MessageGroupPopupModel> Groups
        {
            get
            {
                return _Groups;
            }
            set
            {
                SetField(ref _Groups, value);
            }
        }

        public MessageGroupPopupModel SelectedGroup
        {
            get
            {
                return _SelectedGroup;
            }
            set
            {
                // The previous group always loses its highlight, even when the same group is set
                // again; it is restored below because value then equals the stored group.
                if (_SelectedGroup != null)
                {
                    _SelectedGroup.IsSelected = false;
                }

                if (value != null)
                {
                    // The item list is rebuilt only when the group actually changes and the source
                    // items are known; setting null leaves the current items in place.
                    if (_SelectedGroup != value)
                    {
                        if (_Items != null)
                        {
                            foreach (var item in GroupItems)
                            {
                                // Each outgoing item gets an empty avatar list before it is
                                // removed from the shown collection.
                                item.Avatar = new();
                            }

                            GroupItems.Clear();

                            // Only items whose GroupID matches the new group are shown, e.g.
                            // choosing group 3 shows just the copies of items with GroupID 3.
                            foreach (var item in _Items.Where(x => x.GroupID == value.GroupID))
                            {
                                GroupItems.Add(new()
                                {
                                    Avatar = item.Avatar.Select(a => a.Copy()).ToList(),
                                    FilterType = item.FilterType,
                                    GroupID = item.GroupID,
                                    IsSelected = item.IsSelected,
                                    ItemID = item.ItemID,
                                    ItemName = item.ItemName,
                                });
                            }

                            // The old selection belongs to the list just replaced, so it is
                            // cleared; the setter unmarks it and stores null with a change notice.
                            SelectedItem = null;
                        }
                    }
                }

                // The new group is stored only after its items are loaded, so listeners of the
                // change already see the matching GroupItems.
                SetField(ref _SelectedGroup, value);

                if (_SelectedGroup != null)
                {
                    _SelectedGroup.IsSelected = true;
                }
            }
        }

        public ObservableCollection<MessageGroupPopupItemModel> GroupItems
        {
            get
            {
                return _GroupItems;
            }
            set
            {
                SetField(ref _GroupItems, value);
            }
        }

        public MessageGroupPopupItemModel SelectedItem
        {
            get
            {
                return _SelectedItem;
            }
            set 
            {
                // The old item is unmarked and the new one marked first; reselecting the same item
                // therefore ends up still marked.
                if (_SelectedItem != null)
                {
                    _SelectedItem.IsSelected = false;
                }

                if (value != null)
                {
                    value.IsSelected = true;
                }

                // After Init, picking a different non-null item closes the picker through OnSelect
                // instead of raising a change notice. During Init the same assignment only stores
                // the value.
                if (value != null && _SelectedItem != value)
                {
                    if (IsInitiazlized)
                    {
                        // The backing field is written directly, so no property-changed event is
                        // raised for this selection.
                        _SelectedItem = value;
                        OnSelect(value);
                        return;
                    }
                }

                if (_SelectedItem != value)
                {
                    // Reached for null, for a repeated item, or while Init runs.
                    SetField(ref _SelectedItem, value);
                }
            }
        }

        public string HeaderGroup
        {
            get
            {
                return _HeaderGroup;
            }
            set
            {
                SetField(ref _HeaderGroup, value);
            }
        }

        public string HeaderItem
        {
            get
            {
                return _HeaderItem;
            }
            set
            {
                SetField(ref _HeaderItem, value);
            }
        }

        public string IconGroup
        {
            get
            {
                return _IconGroup;
            }
            set
            {
                SetField(ref _IconGroup, value);
            }
        }

        public string IconItem
        {
            get
            {
                return _IconItem;
            }
            set
            {
                SetField(ref _IconItem, value);
            }
        }

        public ICommand CloseCommand 
        {
            // Each read creates a new Command wrapping OnClose.
            get
            {
                return new Command(OnClose);
            }
        }

        public ICommand SearchCommand
        {
            get
            {
                return new Command(OnSearch);
            }
        }

        #endregion

        /// <summary>
        /// Completes a pick: shows the item's name as the picker text, hands the item to the
        /// callback from Init, then closes the top popup if one is open.
        /// </summary>
        public async void OnSelect(MessageGroupPopupItemModel selectedItem)
        {
            SelectedText = selectedItem.ItemName;

            _CompleteAction?.Invoke(selectedItem);

            // The pop is skipped when the popup stack is empty, so calling this with no popup open
            // does not try to pop.
            if (MopupService.Instance.PopupStack.Any())
            {
                await MopupService.Instance.PopAsync();
            }
        }

        public async void OnClose()
        {
            if (MopupService.Instance.PopupStack.Any())
            {
                await MopupService.Instance.PopAsync();
            }
        }

        /// <summary>
        /// Toggles search mode. Entering it hides the group list and shows copies of all items.
        /// Leaving it restores either the current group's items or all items, depending on the
        /// group count.
        /// </summary>
        public void OnSearch()
        {
            IsSearchVisible = !IsSearchVisible;

            if (IsSearchVisible)
            {
                IsGroupVisible = false;
                SearchIcon = "\uF3E5";

                GroupItems.Clear();

                // Search mode lists every source item regardless of group.
                foreach (var item in _Items)
                {
                    GroupItems.Add(Copy(item));
                }

                SelectedItem = null;

                SearchVisible?.Invoke();
            }
            else
            {
                SearchHidden?.Invoke();

                // With groups 1 and 3 kept by Init the list shows again; with only group 1 it
                // stays hidden.
                IsGroupVisible = Groups.Count > 1;
                SearchIcon = "\uF002";

                if (IsGroupVisible)
                {
                    if (_SelectedGroup != null)
                    {
                        if (_Items != null)
                        {
                            GroupItems.Clear();

                            foreach (var item in _Items.Where(x => x.GroupID == _SelectedGroup.GroupID))
                            {
                                GroupItems.Add(Copy(item));
                            }

                            SelectedItem = null;
                        }
                    }
                    else
                    {
                        if (Groups != null && Groups.Any())
                        {
                            // Only the backing field is set here, so the group is not highlighted,
                            // GroupItems is not reloaded and no change notice is raised.
                            _SelectedGroup = Groups.First();
                        }
                    }
                }
                else
                {
                    // With at most one group, leaving search shows all items again, the same set
                    // search used.
                    if (_Items != null)
                    {
                        GroupItems.Clear();

                        foreach (var item in _Items)
                        {
                            GroupItems.Add(Copy(item));
                        }

                        SelectedItem = null;
                    }
                }
            }
        }

        public string SearchIcon
        {
            get
            {
                return _SearchIcon;
            }
            set
            {
                SetField(ref _SearchIcon, value);
            }
        }

        public override async Task ShowPicker()
        {
            // Opens the popup page bound to this model.
            await PopupPageNavigation.NavigateAsync(new PickerMessageGroupPopupPage(this));
        }

        /// <summary>
        /// Must run before ShowPicker. It resets the picker for a new set of groups and items, and
        /// IsInitiazlized stays false until the end, so setting SelectedItem here cannot trigger
        /// OnSelect.
        /// </summary>
        public void Init(List<MessageGroupPopupModel> groups,
                         List<MessageGroupPopupItemModel> items,
                         MessageGroupPopupItemModel selectedItem,
                         string headerGroup,
                         string headerItem,
                         string headerText,
                         Action<MessageGroupPopupItemModel> completeAction)
        {
            IsInitiazlized = false;

            _Items = items;

            // Groups without items are dropped: groups 1, 2 and 3 with items only in groups 1 and
            // 3 give a list of groups 1 and 3.
            Groups = new(groups.Where(x => items.Any(i => x.GroupID == i.GroupID)).ToList());

            // With no preselected item the first group is chosen; otherwise it is the group
            // holding that item. If no kept group matches, this is null and no items are loaded.
            SelectedGroup = Groups.FirstOrDefault(x => selectedItem == null || x.GroupID == selectedItem.GroupID);
            SelectedItem = selectedItem;

            IsGroupVisible = Groups.Count > 1;
            IsSearchVisible = false;
            SearchIcon = "\uF002";

            HeaderGroup = headerGroup;
            HeaderItem = headerItem;
            HeaderText = headerText;

            _CompleteAction = completeAction;

            // Reads the backing field set just above, so the picker text starts as the preselected
            // item's name, or null.
            SelectedText = _SelectedItem?.ItemName;

            // A single source item gives false, two or more give true.
            HasManyItems = _Items.Count > 1;

            IsInitiazlized = true;
        }

        /// <summary>
        /// Builds a new item with the same fields and a new avatar list from each avatar's Copy
        /// result, so marking the copy selected leaves the source item unchanged.
        /// </summary>
        private MessageGroupPopupItemModel Copy(MessageGroupPopupItemModel item)
        {
            return new()
            {
                Avatar = item.Avatar.Select(a => a.Copy()).ToList(),
                FilterType = item.FilterType,
                GroupID = item.GroupID,
                IsSelected = item.IsSelected,
                ItemID = item.ItemID,
                ItemName = item.ItemName,
            };
        }
    }

    /// <summary>
    /// A selectable group entry. Each setter goes through SetField, so the popup can track the name
    /// and highlight changes.
    /// </summary>
    public class MessageGroupPopupModel : PropertyChangedBase
    {
        private int _GroupID;
        private string _GroupName;
        private bool _IsSelected;

        public int GroupID
        {
            get
            {
                return _GroupID;
            }
            set
            {
                SetField(ref _GroupID, value);
            }
        }

        public string GroupName
        {
            get
            {
                return _GroupName;
            }
            set
            {
                SetField(ref _GroupName, value);
            }
        }

        public bool IsSelected
        {
            get
            {
                return _IsSelected;
            }
            set
            {
                SetField(ref _IsSelected, value);
            }
        }
    }

    /// <summary>
    /// An item entry tied to a group by GroupID and carrying the avatars the popup shows for it.
    /// </summary>
    public class MessageGroupPopupItemModel : ItemModel
    {
        private int _GroupID;
        private List<Avatar> _Avatar;

        public int GroupID
        {
            get
            {
                return _GroupID;
            }
            set
            {
                SetField(ref _GroupID, value);
            }
        }

        public List<Avatar> Avatar
        {
            get
            {
                return _Avatar;
            }
            set
            {
                SetField(ref _Avatar, value);
            }
        }
    }
}
