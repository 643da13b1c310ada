/*
 * Drives a popup where the user picks pupils one class at a time. Filter(classId) builds
 * SelectedClassModels as a new list that shares the class's item objects, so toggles write
 * straight into AllModels. It may also add a synthetic header row with ItemId -1.
 * ChangeStateCommand toggles rows in multi- or single-selection mode. SaveCommand can mark the
 * current class in single mode, then passes AllModels to the callback and closes the popup. Filter
 * has to run before either command, because both read SelectedClassModels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using SchoolApp.Base.ViewModels;
using SchoolApp.Shared.Models;
using Mopups.Services;

namespace SchoolApp.Base.Popups
{
    public class PupilSelectionViewModel: PropertyChangedBase
    {
        /// <summary>
        /// Holds the class id from the most recent Filter call, which OnSave uses to mark that
        /// class's group in single-selection mode.
        /// </summary>
        private int selectedClassId;

        public Action<List<GroupFilterModel>> ApplyAction { get; private set; }

        public bool ShowAllOption { get; private set; }

        public bool AllowMultiselection { get; private set; }

        public bool IncludeAllClass { get; private set; }

        public PupilSelectionViewModel(List<GroupFilterModel> options, Action<List<GroupFilterModel>> applyAction, bool showAllOption, string caption, bool allowMultiselection = true, bool includeAllClass = true)
        {
            ApplyAction = applyAction;
            AllModels = options;
            ShowAllOption = showAllOption;
            Caption = caption;
            AllowMultiselection = allowMultiselection;
            IncludeAllClass = includeAllClass;
        }

        private string _Caption;

        public string Caption
        {
            get { return _Caption; }
            set { SetField(ref _Caption, value); }
        }

        private List<GroupFilterModel> _AllModels;
        public List<GroupFilterModel> AllModels
        {
            get { return _AllModels; }
            set { SetField(ref _AllModels, value); }
        }

        private List<GroupFilterItemModel> _SelectedClassModels;
        public List<GroupFilterItemModel> SelectedClassModels
        {
            get { return _SelectedClassModels; }
            set { SetField(ref _SelectedClassModels, value); }
        }

        /// <summary>
        /// Each read creates a new command instance.
        /// </summary>
        public ICommand ChangeStateCommand
        {
            get
            {
                return new Command<GroupFilterItemModel>(OnChangeState);
            }
        }

        public ICommand SaveCommand
        {
            get
            {
                return new Command(OnSave);
            }
        }

        async void OnSave()
        {
            // In single mode, if any row of the current class is selected, including the
            // whole-class row, every group is cleared and only the current class group is marked.
            if (!AllowMultiselection)
            {
                var isSelected = SelectedClassModels.FirstOrDefault(x => x.IsSelected);

                if (isSelected != null && isSelected.IsSelected)
                {
                    foreach (var item in AllModels)
                    {
                        item.IsSelected = false;
                    }

                    var selectedItem = AllModels.FirstOrDefault(x => x.GroupId == selectedClassId);
                    selectedItem.IsSelected = true;
                }
            }

            if (ApplyAction != null)
            {
                ApplyAction(AllModels);
            }

            // The callback runs before the popup is popped.
            await MopupService.Instance.PopAsync();
        }

        public void Filter(int classId)
        {
            selectedClassId = classId;

            // In single mode the previous class's rows are cleared before switching, so at most
            // one class keeps a selected pupil.
            if (!AllowMultiselection)
            {
                if (SelectedClassModels != null)
                {
                    foreach (var model in SelectedClassModels)
                    {
                        model.IsSelected = false;
                    }

                }
            }

            // The header row is inserted only into this copied list, so it never reaches
            // AllModels.
            SelectedClassModels = AllModels.FirstOrDefault(x => x.GroupId == classId).GroupFilterItemModels.ToList();


            if (AllowMultiselection)
            {
                // The select-all row is added only for a non-empty class. It is checked and
                // labelled for unselecting when every pupil is already selected, for example 3 of
                // 3, and otherwise labelled for selecting.
                if (ShowAllOption && SelectedClassModels.Any())
                {
                    SelectedClassModels.Insert(0, new GroupFilterItemModel()
                    {
                        IsSelected = SelectedClassModels.All(x => x.IsSelected),
                        ItemId = -1,
                        Name = SelectedClassModels.All(x => x.IsSelected) ? "Зняти всі" : "Вибрати всі"
                    });
                }
            }
            else
            {
                // The whole-class row is skipped for group id 0. It starts checked when no pupil
                // is selected, so an untouched class reads as the whole class.
                if (IncludeAllClass && AllModels.FirstOrDefault(x => x.GroupId == classId).GroupId != 0)
                {
                    SelectedClassModels.Insert(0, new GroupFilterItemModel()
                    {
                        IsSelected = SelectedClassModels.All(x => !x.IsSelected),
                        ItemId = -1,
                        Name = "Весь клас"
                    });
                }
            }
        }

        private void OnChangeState(GroupFilterItemModel a)
        {
            if (AllowMultiselection)
            {
                // Clicking the -1 row applies its inverted state to every row, including itself.
                if (a.ItemId == -1)
                {
                    var action = !a.IsSelected;

                    foreach (var model in SelectedClassModels)
                    {
                        model.IsSelected = action;
                    }
                }
                else
                {
                    a.IsSelected = !a.IsSelected;
                }

                if (ShowAllOption)
                {
                    // Row 0 is the select-all row from Filter. Its state and label are recomputed
                    // from the real pupils only, so it stays checked exactly when all of them are
                    // selected.
                    if (SelectedClassModels.Where(x => x.ItemId != -1).All(x => x.IsSelected))
                    {
                        SelectedClassModels[0].IsSelected = true;
                        SelectedClassModels[0].Name = "Зняти всі";
                    }
                    else
                    {
                        SelectedClassModels[0].IsSelected = false;
                        SelectedClassModels[0].Name = "Вибрати всі";
                    }
                }
            }
            else
            {
                // Single mode works like radio buttons: the clicked row becomes the only selected
                // one. Picking the whole-class row clears every pupil.
                foreach (var model in SelectedClassModels)
                {
                    model.IsSelected = false;
                }
                a.IsSelected = true;
            }
        }
    }
}
