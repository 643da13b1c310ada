/*
 * A class characteristic that can be picked for a mark: its ID and name, plus a selection flag
 * that a command toggles.
 */
using System.Windows.Input;
using Microsoft.Maui.Controls;

namespace SchoolApp.Models
{
    public class MarkClassCharacteristic : Base.ViewModels.BaseEntityModel
    {
        private int _ID;
        public int ID
        {
            get { return _ID; }
            set { SetField(ref _ID, value); }
        }

        private string _Name;
        public string Name
        {
            get { return _Name; }
            set { SetField(ref _Name, value); }
        }

        private bool _IsSelected;
        public bool IsSelected
        {
            get { return _IsSelected; }
            set { SetField(ref _IsSelected, value); }
        }

        /// <summary>
        /// Expression-bodied, so every read of SelectCommand builds a new Command. Each execution
        /// flips IsSelected, and SetField notifies bound views.
        /// </summary>
        public ICommand SelectCommand => new Command(OnSelect);
        /// <summary>
        /// The method contains no await, so the flag flips at once when the command runs.
        /// </summary>
        private async void OnSelect()
        {
            IsSelected = !IsSelected;
        }
    }
}
