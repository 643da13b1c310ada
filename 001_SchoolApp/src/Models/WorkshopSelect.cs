/*
 * Models for choosing workshops in one day-and-time slot. A WorkshopSelect groups the candidate
 * WorkshopSelectWorkshop items, each of which points back to it through Parent, and records in
 * ChangedWorkshopTimeTables the time-table IDs whose selection was touched. Selecting an item
 * clears every selected sibling, so after a select at most one item in the slot is selected.
 */
using SchoolApp.Base.Localization;
using SchoolApp.Base.Popups;
using SchoolApp.Base.ViewModels;
using SchoolApp.Resx;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace SchoolApp.Models
{
    public class WorkshopSelect : BaseEntityModel
    {
        private string _DayOfWeek;
        public string DayOfWeek { get => _DayOfWeek; set => SetField(ref _DayOfWeek, value); }

        private string _Time;
        public string Time { get => _Time; set => SetField(ref _Time, value); }

        private List<WorkshopSelectWorkshop> _Workshops;
        public List<WorkshopSelectWorkshop> Workshops { get => _Workshops; set => SetField(ref _Workshops, value); }

        /// <summary>
        /// Starts empty; OnSelect only adds to it, and adds each ID at most once, whether the
        /// change was a select or a deselect.
        /// </summary>
        public List<int> ChangedWorkshopTimeTables { get; set; } = new List<int>();
    }

    public class WorkshopSelectWorkshop : BaseEntityModel
    {
        private WorkshopSelect _Parent;
        public WorkshopSelect Parent { get => _Parent; set => SetField(ref _Parent, value); }

        private int _WorkshopTimeTableID;

        public int WorkshopTimeTableID { get => _WorkshopTimeTableID; set => SetField(ref _WorkshopTimeTableID, value); }

        private bool _IsSelected;
        public bool IsSelected { get => _IsSelected; set => SetField(ref _IsSelected, value); }

        private bool _IsEditable;
        public bool IsEditable { get => _IsEditable; set => SetField(ref _IsEditable, value); }

        private string _WorkshopName;
        public string WorkshopName { get => _WorkshopName; set => SetField(ref _WorkshopName, value); }

        private int _AvailablePlaces;
        public int AvailablePlaces { get => _AvailablePlaces; set => SetField(ref _AvailablePlaces, value); }

        private string _Description;
        public string Description { get => _Description; set => SetField(ref _Description, value); }

        public ICommand SelectCommand => new Microsoft.Maui.Controls.Command(OnSelect);

        public ICommand ShowDescription => new Microsoft.Maui.Controls.Command(OnShowDescription);

        /// <summary>
        /// When the item is editable, Parent and its Workshops list must be set, since the loop
        /// walks them.
        /// </summary>
        private void OnSelect()
        {
            if (IsEditable)
            {
                // The toggled value is taken before the loop, because the loop also clears this
                // item if it was selected. For example, tapping a selected item gives false, so it
                // is cleared and stays cleared. Tapping an unselected one while B is selected
                // clears B and records B's ID, then selects this item and records its own ID.
                bool newValue = !IsSelected;

                Parent.Workshops.ForEach(x =>
                {
                    if (x.IsSelected)
                    {
                        if (!Parent.ChangedWorkshopTimeTables.Contains(x.WorkshopTimeTableID))
                        {
                            Parent.ChangedWorkshopTimeTables.Add(x.WorkshopTimeTableID);
                        }
                        x.IsSelected = false;
                    }
                });

                IsSelected = newValue;

                if(!Parent.ChangedWorkshopTimeTables.Contains(WorkshopTimeTableID))
                {
                    Parent.ChangedWorkshopTimeTables.Add(WorkshopTimeTableID);
                }
            }
            else
            {
                // Non-editable items keep their state; a popup reports that selection is
                // unavailable.
                PopupPageNavigation.NavigateAsync<InformationPopupPage>(new InformationPopupPage(new InformationViewModel(LocalizationHelper.SelectWorkshops, ResourceStrings.SelectionUnavailable, true)));
            }
        }
        /// <summary>
        /// Returns void to fit the Command's Action, and shows Description in an information popup
        /// titled with the workshop-details string.
        /// </summary>
        private async void OnShowDescription() 
        {
            await PopupPageNavigation.NavigateAsync<InformationPopupPage>(new InformationPopupPage(new InformationViewModel(LocalizationHelper.WorkshopDetails, Description, true)));
        }
    }
}
