/*
 * Holds a header, a list of pupil-point history entries and a comment-visibility flag for a
 * details popup. The constructor fills all three, and each setter raises a property change so
 * bound views refresh.
 */
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using System.Collections.Generic;

namespace SchoolApp.Pages.PupilPoint.Popups
{
    public class PupilPointDetailsViewModel : BasePageModel
    {
        private string _Header;
        public string Header
        {
            get
            {
                return _Header;
            }
            set
            {
                _Header = value;
                RaisePropertyChanged(nameof(Header));
            }
        }

        /// <summary>
        /// The list is stored by reference. Replacing it raises a change, but adding to or removing
        /// from it does not, because a List raises no change events.
        /// </summary>
        private List<HistoryPupilPoint> _PupilPoints;
        public List<HistoryPupilPoint> PupilPoints
        {
            get
            {
                return _PupilPoints;
            }
            set
            {
                _PupilPoints = value;
                RaisePropertyChanged(nameof(PupilPoints));
            }
        }

        private bool _ShowComment;
        public bool ShowComment
        {
            get
            {
                return _ShowComment;
            }
            set
            {
                _ShowComment = value;
                RaisePropertyChanged(nameof(ShowComment));
            }
        }

        /// <summary>
        /// Assigns through the property setters, so each value raises its change event. A null list
        /// or header is stored without checks.
        /// </summary>
        public PupilPointDetailsViewModel(List<HistoryPupilPoint> pupilPoints, string header, bool showComment)
        {
            PupilPoints = pupilPoints;
            Header = header;
            ShowComment = showComment;
        }
    }
}
