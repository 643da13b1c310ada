/*
 * Backs a popup where the user ticks items in a list that can be narrowed to one group. Filter
 * builds FilteredModels from AllModels and can put a select-all row with Id -1 at the top.
 * OnChangeState flips rows and keeps that top row in step with the real rows. Save passes
 * AllModels to ApplyAction and closes the top popup. Filter must run before any row is toggled,
 * because OnChangeState reads FilteredModels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Mopups.Services;
using SchoolApp.Base.ViewModels;

namespace SchoolApp.Base.Popups
{
    public class MultipleSelectionViewModel : PropertyChangedBase
    {
        public Action<List<SelectionModel>> ApplyAction { get; private set; }
        public bool ShowAllOption { get; private set; }
        public List<SelectionGroupingModel> Groups { get; set; }

        private string _Caption;
        public string Caption
        {
            get => _Caption;
            set => SetField(ref _Caption, value);
        }

        private List<SelectionModel> _AllModels;
        public List<SelectionModel> AllModels
        {
            get => _AllModels;
            set => SetField(ref _AllModels, value);
        }

        private List<SelectionModel> _FilteredModels;
        public List<SelectionModel> FilteredModels
        {
            get => _FilteredModels;
            set => SetField(ref _FilteredModels, value);
        }

        public MultipleSelectionViewModel(List<SelectionModel> options, List<SelectionGroupingModel> groups, Action<List<SelectionModel>> applyAction, bool showAllOption, string caption)
        {
            ApplyAction = applyAction;
            AllModels = options;
            ShowAllOption = showAllOption;
            Groups = groups;
            Caption = caption;
        }

        /// <summary>
        /// Each read creates a new Command; its parameter is the tapped row.
        /// </summary>
        public ICommand ChangeStateCommand => new Command<SelectionModel>(OnChangeState);

        public ICommand SaveCommand => new Command(OnSave);

        private async void OnSave()
        {
            // Passes AllModels rather than FilteredModels, so choices made under other filters are
            // kept and the select-all row is left out.
            ApplyAction?.Invoke(AllModels);
            await MopupService.Instance.PopAsync();
        }

        /// <summary>
        /// A groupId of -1 keeps every item. For example, three items with two selected give an
        /// unselected select-all row labelled with the select caption.
        /// </summary>
        public void Filter(int groupId)
        {
            FilteredModels = AllModels.Where(x => groupId == -1 || x.GroupId == groupId).ToList();
            if (ShowAllOption && FilteredModels.Any())
            {
                FilteredModels.Insert(0, new SelectionModel
                {
                    IsSelected = FilteredModels.All(x => x.IsSelected),
                    Id = -1,
                    Name = FilteredModels.All(x => x.IsSelected) ? "Зняти всі" : "Вибрати всі"
                });
            }
        }

        void OnChangeState(SelectionModel a)
        {
            // Id -1 marks the select-all row, so a real item with that Id would toggle the whole
            // list. The new value is the opposite of that row's state and is set on every row, the
            // select-all row included.
            if (a.Id == -1)
            {
                var v = !a.IsSelected;
                foreach (var b in FilteredModels)
                {
                    b.IsSelected = v;
                }
            }
            else
            {
                a.IsSelected = !a.IsSelected;
            }

            // This uses index 0 as the select-all row, which Filter put there when ShowAllOption
            // is set and the list was not empty.
            if (ShowAllOption)
            {
                if (FilteredModels.Where(x => x.Id != -1).All(x => x.IsSelected))
                {
                    FilteredModels[0].IsSelected = true;
                    FilteredModels[0].Name = "Зняти всі";
                }
                else
                {
                    FilteredModels[0].IsSelected = false;
                    FilteredModels[0].Name = "Вибрати всі";
                }
            }
        }
    }
}
