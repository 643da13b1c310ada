/*
 * Holds one pupil's attendance and decimal mark for a timetable entry, with commands that step the
 * mark down or up by the school's configured mark interval.
 */
using SchoolApp.Base.Session;
using SchoolApp.Base.ViewModels;
using SchoolApp.Base.ViewModels.Menu.ViewManager;
using SchoolApp.Base.ViewModels.Menu.ViewManager.Modes;
using SchoolApp.Base.Controls.SearchbarView;
using SchoolApp.Base.Rest.GenericOfJsonResult;
using SchoolApp.Shared.Models;
using System.ComponentModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace SchoolApp.Models
{
    public class TimetableItemPupil : BaseEntityModel
    {
        private int _PupilId;
        [Validation(Base.ViewModels.ValidationType.NotEmptyEntity, "Учень")]
        public int PupilId { get { return _PupilId; } set { SetField(ref _PupilId, value); } }

        private string _FullName;
        [Validation(Base.ViewModels.ValidationType.NotEmptyEntity, "Ім'я")]
        public string FullName { get { return _FullName; } set { SetField(ref _FullName, value); } }

        private bool _IsPresent;
        public bool IsPresent { get { return _IsPresent; } set { SetField(ref _IsPresent, value); } }

        private decimal _Mark;
        public decimal Mark { get { return _Mark; } set { SetField(ref _Mark, value); } }

        /// <summary>
        /// Each read of this property builds a new Command bound to this item's handler, so two
        /// reads give two separate instances.
        /// </summary>
        public ICommand DecreaseMarkCommand
        {
            get { return new Command(OnDecreaseMark); }
        }

        public ICommand IncreaseMarkCommand
        {
            get { return new Command(OnIncreaseMark); }
        }

        void OnDecreaseMark()
        {
            // The interval is resolved from the session on every press and no bound is applied:
            // with Mark 3 and an interval of 0.5, one decrease gives 2.5, and further presses keep
            // going past zero.
            Mark -= FreshMvvm.FreshIOC.Container.Resolve<ISession>().School.SchoolSettings.SchoolMarkInterval;
        }

        void OnIncreaseMark()
        {
            Mark += FreshMvvm.FreshIOC.Container.Resolve<ISession>().School.SchoolSettings.SchoolMarkInterval;
        }
    }
}
