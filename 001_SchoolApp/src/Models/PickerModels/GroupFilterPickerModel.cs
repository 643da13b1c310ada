/*
 * Runs a two-level picker in a popup: choosing a group fills GroupItems with that group's items,
 * and choosing an item reports it to the caller and closes the popup. Init fills the state while
 * IsInitiazlized is false, so the selections it sets don't fire the callback. ShowPicker then
 * shows the popup bound to this model. ChangeHeaderCommand opens a nested single-level picker over
 * the groups and feeds the choice back into SelectedGroup.
 */
#nullable disable
namespace SchoolApp.Models.PickerModels
{
    using SchoolApp.Base.Popups;
    using SchoolApp.Base.ViewModels;
    using Microsoft.Maui.Controls;
    using Mopups.Services;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;

    public class GroupFilterPickerModel : BaseFilterPickerModel
    {
        private PickerGroupPopupPage _Popup;
        private Action<GroupItemModel> _CompleteAction;
        /// <summary>
        /// Full item list from Init; GroupItems is rebuilt from it by group ID whenever the
        /// selected group changes.
        /// </summary>
        private List<GroupItemModel> _Items;

        private bool _IsGroupVisible;
        public bool IsGroupVisible
        {
            get { return _IsGroupVisible; }
            set
            {
                SetField(ref _IsGroupVisible, value);

            }
        }

        private ObservableCollection<GroupModel> _Groups;
        public ObservableCollection<GroupModel> Groups
        {
            get { return _Groups; }
            set
            {
                SetField(ref _Groups, value);

            }
        }

        private GroupModel _SelectedGroup;
        public GroupModel SelectedGroup
        {
            get { return _SelectedGroup; }
            set
            {
                if(_SelectedGroup != null)
                {
                    _SelectedGroup.IsSelected = false;
                }

                // Switching to a different group replaces GroupItems with that group's items and
                // clears the selected item, which belonged to the old group; setting the same
                // group again keeps both.
                if(value != null && _SelectedGroup != value && _Items != null)
                {
                    GroupItems.Clear();

                    foreach (var item in _Items.Where(x => x.GroupID == value.GroupID))
                    {
                        GroupItems.Add(item);
                    }
                    // In Init this runs before SelectedItem is restored, so the order of those two
                    // assignments matters.
                    SelectedItem = null;
                }

                SetField(ref _SelectedGroup, value);

                if (_SelectedGroup != null)
                {
                    _SelectedGroup.IsSelected = true;
                }
            }
        }

        private ObservableCollection<GroupItemModel> _GroupItems;
        public ObservableCollection<GroupItemModel> GroupItems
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

        public GroupFilterPickerModel()
        {
            GroupItems = new ObservableCollection<GroupItemModel>();
        }

        private GroupItemModel _SelectedItem;
        public GroupItemModel SelectedItem
        {
            get { return _SelectedItem; }
            set
            {
                if (_SelectedItem != null)
                {
                    _SelectedItem.IsSelected = false;
                }

                if (value != null) {
                    value.IsSelected = true;
                }

                // After Init, picking a new item stores it directly and calls OnSelect; during
                // Init, or when clearing, the field is set through SetField with no callback.
                if (value != null && _SelectedItem != value && IsInitiazlized)
                {
                    _SelectedItem = value;
                    OnSelect(value);
                }
                else if(_SelectedItem != value)
                {
                    SetField(ref _SelectedItem, value);
                }
            }
        }

        /// <summary>
        /// Updates the shown text, then calls the caller's callback, then closes the popup if one
        /// was opened.
        /// </summary>
        public void OnSelect(GroupItemModel selectedItem)
        {
            SelectedText = selectedItem.ItemName;
            _CompleteAction?.Invoke(selectedItem);
            _Popup?.Close();
        }

        public override async Task ShowPicker()
        {
            _Popup = new PickerGroupPopupPage(this);
            // A group picker popup already on the Mopups stack is removed before the new one is
            // shown, so two aren't stacked.
            var popup = MopupService.Instance.PopupStack.FirstOrDefault(p => p is PickerGroupPopupPage);

            if (popup != null)
            {
                await MopupService.Instance.RemovePageAsync(popup, true);
            }

            await PopupPageNavigation.NavigateAsync(_Popup);
        }

        public void Init(List<GroupModel> groups, List<GroupItemModel> items, GroupItemModel selectedItem, string headerGroup, string headerItem, string headerText, Action<GroupItemModel> completeAction)
        {
            IsInitiazlized = false;
            _Items = items;
            // Only groups having at least one item are offered.
            Groups = new ObservableCollection<GroupModel>(groups.Where(x => items.Any(i => x.GroupID == i.GroupID)).ToList());
            // With no selected item this takes the first group in the full list, even if that
            // group has no items; an item outside every group (a parent's own entry) also opens on
            // the first group, so another group can still be chosen.
            SelectedGroup = groups.FirstOrDefault(x => selectedItem == null || x.GroupID == selectedItem.GroupID) ?? groups.FirstOrDefault();
            // Restores the caller's selection after the group setter cleared it; IsInitiazlized is
            // still false, so OnSelect doesn't run.
            SelectedItem = selectedItem;
            // The group row is shown only when more than one non-empty group exists.
            IsGroupVisible = Groups.Count > 1;
            HeaderGroup = headerGroup;
            HeaderItem = headerItem;
            HeaderText = headerText;
            _CompleteAction = completeAction;
            SelectedText = _SelectedItem?.ItemName;
            // Counts items across all groups, not only the selected group.
            HasManyItems = _Items.Count > 1;
            IsInitiazlized = true;
        }

        private string _HeaderGroup;
        public string HeaderGroup
        {
            get { return _HeaderGroup; }
            set
            {
                SetField(ref _HeaderGroup, value);

            }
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

        /// <summary>
        /// Reading this property builds a new Command each time. Groups become ItemModel rows with
        /// the group ID as ItemID, so the nested choice can be matched back by ID.
        /// </summary>
        public ICommand ChangeHeaderCommand => new Command(async () =>
        {
            var ItemsItemModel = Groups.Select(x => new ItemModel()
            {
                ItemID = x.GroupID,
                ItemName = x.GroupName,
                IsSelected = x.IsSelected,
                FilterType = Synchronization.FilterType.None,
            }).ToList();

            if (ItemsItemModel.Any() && SelectedGroup != null)
            {
                var SelectedItemModel = ItemsItemModel.FirstOrDefault(x => x.ItemID == SelectedGroup.GroupID);

                var model = new ItemFilterPickerModel();
                // HeaderGroup is used as both the item header and the header text of the nested
                // picker.
                model.Init(ItemsItemModel, SelectedItemModel, HeaderGroup, HeaderGroup, applySelectedGroup);

                await model.ShowPicker();
            }
        });

        /// <summary>
        /// Returns a completed task to fit the nested picker's callback type; if no group has the
        /// chosen ID, SelectedGroup becomes null and GroupItems keeps its old items.
        /// </summary>
        private Task applySelectedGroup(ItemModel selectedItem)
        {
            SelectedGroup = Groups.FirstOrDefault(x => x.GroupID == selectedItem.ItemID);
            return Task.CompletedTask;
        }

    }
}
