/*
 * Drives a popup where the user picks one item from a list split into groups and sees only the
 * items of the current group. The constructor chooses the starting group and filters the list.
 * Picking an item clears the selection on every other item in the full list. Changing the group
 * opens a nested single-choice popup, and its callback refilters the list. Saving passes the
 * selected item to the caller's callback and closes the popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Acr.UserDialogs;
using Mopups.Services;
using SchoolApp.Base.ViewModels;

namespace SchoolApp.Base.Popups
{
    public class SelectionGroupedViewModel: PropertyChangedBase
    {
        private string _Caption;
        private List<SelectionGroupModel> _GroupModels;
        private SelectionGroupModel _SelectedGroupModel;
        private List<SelectionGroupedIntItemModel> _Models;
        private List<SelectionGroupedIntItemModel> _FilteredModels;
        public Action<SelectionGroupedIntItemModel> ApplyAction { get; private set; }
        public bool ShowAllOption { get; private set; }

        public SelectionGroupedViewModel(List<SelectionGroupModel> groupOptions, List<SelectionGroupedIntItemModel> options, Action<SelectionGroupedIntItemModel> applyAction, string caption)
        {
            ApplyAction = applyAction;
            GroupModels = groupOptions;
            Models = options;
            Caption = caption;

            // Starts on the group that holds the already selected item. For example, if A is in
            // group 1 and selected and B is in group 2, group 1 is chosen and FilteredModels
            // becomes [A]. With no selected item, the first group is used.
            var selectedItem = Models.FirstOrDefault(x => x.IsSelected);

            if (selectedItem != null)
            {
                SelectedGroupModel = GroupModels.FirstOrDefault(x => x.GroupId == selectedItem.GroupId);
            }
            else
            {
                SelectedGroupModel = GroupModels.FirstOrDefault();
            }

            FilterModels();
        }

        public string Caption
        {
            get { return _Caption; }
            set { SetField(ref _Caption, value); }
        }
        public List<SelectionGroupModel> GroupModels
        {
            get { return _GroupModels; }
            set { SetField(ref _GroupModels, value); }
        }
        public SelectionGroupModel SelectedGroupModel
        {
            get { return _SelectedGroupModel; }
            set { SetField(ref _SelectedGroupModel, value); }
        }
        public List<SelectionGroupedIntItemModel> Models
        {
            get { return _Models; }
            set { SetField(ref _Models, value); }
        }
        public List<SelectionGroupedIntItemModel> FilteredModels
        {
            get { return _FilteredModels; }
            set { SetField(ref _FilteredModels, value); }
        }

        #region Commands
        public ICommand ChangeStateCommand => new Command<SelectionItemModel>(OnChangeState);
        public ICommand SaveCommand => new Command(OnSave);
        public ICommand ChangeGroupCommand => new Command(OnChangeGroup);
        #endregion

        #region Utility
        /// <summary>
        /// Reads SelectedGroupModel.GroupId, so a group must be set before this runs.
        /// </summary>
        private void FilterModels()
        {
           FilteredModels = Models.Where(x => x.GroupId == SelectedGroupModel.GroupId).ToList();
        }
        
        #endregion

        #region Logic

        /// <summary>
        /// Searches all Models, not just the visible group. If nothing is selected, the callback
        /// receives null.
        /// </summary>
        private async void OnSave()
        {
            var selectedItem = Models.FirstOrDefault(x => x.IsSelected);

            ApplyAction?.Invoke(selectedItem);

            await MopupService.Instance.PopAsync();
        }

        /// <summary>
        /// Compares by reference across every group, so at most one item in the whole list stays
        /// selected, even one from a group that is no longer shown.
        /// </summary>
        private void OnChangeState(SelectionItemModel a)
        {
            foreach (var option in Models)
            {
                option.IsSelected = option == a;
            }
        }

        /// <summary>
        /// Turns each group into a selectable item whose Id is the GroupId, and marks the current
        /// group as selected in the nested popup.
        /// </summary>
        private async void OnChangeGroup()
        {
            var page = new SelectionPopupPage(new SelectionViewModel(GroupModels.Select(x=> new SelectionIntItemModel() { Id = x.GroupId, Name = x.GroupName, IsSelected = x.GroupId == SelectedGroupModel.GroupId})
                .Cast<SelectionItemModel>().ToList(), applyGroupModel, "Група"));

            await MopupService.Instance.PushAsync(page);
        }

        /// <summary>
        /// Maps the chosen Id back to a group. If the item is not a SelectionIntItemModel, or no
        /// group matches, SelectedGroupModel becomes null.
        /// </summary>
        private void applyGroupModel(SelectionItemModel selectedGroup)
        {
            SelectedGroupModel = GroupModels.FirstOrDefault(x => x.GroupId == (selectedGroup as SelectionIntItemModel)?.Id);
            FilterModels();
        }
        #endregion
    }





    public  class SelectionGroupModel : PropertyChangedBase
    {
        private int _GroupId;
        private string _GroupName;
        public int GroupId
        {
            get { return _GroupId; }
            set { SetField(ref _GroupId, value); }
        }
        public string GroupName
        {
            get { return _GroupName; }
            set { SetField(ref _GroupName, value); }
        }
    }

    /// <summary>
    /// Links each item to its group through GroupId, which FilterModels compares with the selected
    /// group.
    /// </summary>
    public class SelectionGroupedIntItemModel: SelectionIntItemModel
    {
        private int _GroupId;

        public int GroupId
        {
            get { return _GroupId; }
            set { SetField(ref _GroupId, value); }
        }
    }
}
