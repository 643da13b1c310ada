/*
 * Represents one school service a pupil can sign up for, with its dates, options and the option
 * IDs already chosen. The constructor wires OpenCommand to OnOpen, which navigates to the service
 * page and passes this object as the argument. OptionChanged compares the options currently marked
 * selected with the saved SelectedOptionIDs, and turns IsSaveEnabled on only when the two differ.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using SchoolApp.Base.Locks;
using SchoolApp.Base.Page;
using SchoolApp.Base.RestService;
using SchoolApp.Base.ViewModels;
using SchoolApp.ViewModels.SchoolServices;

namespace SchoolApp.Models
{
    public class SchoolService : BaseEntityModel
    {
        #region Properties
        public SchoolService()
        {
            // The lock must exist before OpenCommand can run, because OnOpen goes through it.
            _PreventMultipleOpenLock = new PreventMultipleOpenLock();

            OpenCommand = new Command(async () => await OnOpen());
        }

        public int ID { get; set; }

        public int PupilID { get; set; }

        /// <summary>
        /// This is the saved selection. It is a public field, so it is not routed through SetField,
        /// and changing it does not re-run OptionChanged.
        /// </summary>
        public List<int>? SelectedOptionIDs;

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public string Name { get { return _Name; } set { SetField(ref _Name, value); } }
        string _Name;

        public string Description { get { return _Description; } set { SetField(ref _Description, value); } }
        string _Description;

        public List<string> SelectedOptionNames { get { return _SelectedOptionNames; } set { SetField(ref _SelectedOptionNames, value); } }
        List<string> _SelectedOptionNames;

        public bool IsActive { get { return _IsActive; } set { SetField(ref _IsActive, value); } }
        bool _IsActive;

        /// <summary>
        /// Every assignment also resets Icon to one of two fixed strings, chosen by the new
        /// IsSelected value.
        /// </summary>
        public bool IsSelected { get { return _IsSelected; } set { SetField(ref _IsSelected, value); Icon = IsSelected ? "\uF14A" : "\uF0C8"; } }
        bool _IsSelected;

        public string Icon { get { return _Icon; } set { SetField(ref _Icon, value); } }
        string _Icon;

        public List<SchoolServiceOption> Options { get { return _Options; } set { SetField(ref _Options, value); } }
        List<SchoolServiceOption> _Options;

        public bool IsSaveEnabled { get { return _IsSaveEnabled; } set { SetField(ref _IsSaveEnabled, value); } }
        bool _IsSaveEnabled;

        public ICommand OpenCommand { get { return _OpenCommand; } set { SetField(ref _OpenCommand, value); } }
        ICommand _OpenCommand;
        #endregion
        #region Fields
        PreventMultipleOpenLock _PreventMultipleOpenLock;
        #endregion
        #region Methods

        public async Task OnOpen()
        {
            await _PreventMultipleOpenLock.Execute(async () =>
            {
                // Navigation runs inside the lock's Execute and passes this service as the
                // navigation argument for SchoolServiceViewModel.
                await PageNavigation.NavigateAsync<SchoolServiceViewModel, Pages.SchoolServices.SchoolServicePage>(this);
            });
        }

        public void OptionChanged()
        {
            // This is null only when Options is null, and in that case IsSaveEnabled keeps its
            // previous value.
            var selectedOptionIDs = Options?.Where(x => x.IsSelected)?.Select(x => x.ID)?.ToList();

            if (selectedOptionIDs != null)
            {
                // Both lists are sorted before SequenceEqual, so order does not matter but counts
                // do, and a null SelectedOptionIDs counts as empty. For example, saved [3, 1] and
                // selected [1, 3] give false, while saved null and selected [2] give true.
                IsSaveEnabled = !(SelectedOptionIDs?.OrderBy(x => x).ToList() ?? new List<int>()).SequenceEqual(selectedOptionIDs.OrderBy(x => x).ToList());
            }
        }
        #endregion
    }
}
