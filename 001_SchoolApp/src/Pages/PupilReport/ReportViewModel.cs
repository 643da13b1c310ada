/*
 * Backs a popup form that creates or edits one pupil report. The constructor stores the pupil, an
 * optional report id and a callback. Initializing then loads an edit model from the pupil report
 * service resolved through TinyIoC and fills the bound fields, choosing a default report type and
 * discipline. The two commands open pickers built from the edit model's lists; each writes the
 * chosen id into a private field and the name into a bound property. OnSave validates the input,
 * copies the fields back into the loaded model, sends it with a display name, then runs the
 * callback and closes the popup.
 */
using Rg.Plugins.Popup.Extensions;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Popups;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.RestService;
using SchoolApp.Shared.Models;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using TinyIoC;
using Xamarin.Forms;

namespace SchoolApp.Pages.PupilReport
{
    public class ReportViewModel : BasePageModel
    {
        private int _PupilID;
        /// <summary>
        /// Passed unchanged to EditPupilReport; null is allowed.
        /// </summary>
        private int? _PupilReportID;
        /// <summary>
        /// Stays 0 until a type is initialized or picked, and OnSave rejects any value of 0 or
        /// less.
        /// </summary>
        private int _ReportTypeID;
        /// <summary>
        /// Stays null until a discipline is initialized or picked, and is sent only when the
        /// current type is a discipline report.
        /// </summary>
        private int? _DisciplineID;
        /// <summary>
        /// Runs after a non-null save result, before the popup is popped.
        /// </summary>
        private Action _ActionSave;

        /// <summary>
        /// Holds the Model being edited plus the ReportTypes and Disciplines lists. It stays null
        /// until Initializing gets a non-null exchange, which is why the pickers and OnSave check
        /// it for null.
        /// </summary>
        private PupilReportEditModel _PupilReportEditModel;

        private string _ReportTypeName;
        public bool _IsDisciplineReport;
        private string _DisciplineName;
        private string _Message;
        private DateTime _Date;

        public ReportViewModel(Action actionSave, int pupilID, int? pupilReportID = null)
        {
            _ActionSave = actionSave;
            _PupilID = pupilID;
            _PupilReportID = pupilReportID;
        }

        public async Task Initializing()
        {
            // The using block disposes the busy helper when the load ends, including when the
            // service call throws.
            using (new BusyViewModelHelper())
            {
                var exchange = await TinyIoCContainer.Current.Resolve<IPupilReportService>().EditPupilReport(_PupilID, _PupilReportID);
                if (exchange != null)
                {
                    _PupilReportEditModel = exchange.Content;

                    // Fields are filled only when the service returns a model; otherwise the form
                    // stays blank and OnSave does not save.
                    if (_PupilReportEditModel.Model != null)
                    {
                        Message = _PupilReportEditModel.Model.Message;
                        Date = _PupilReportEditModel.Model.Day;

                        // Report type goes first because it sets IsDisciplineReport. The
                        // discipline default is filled in whether or not that flag is set.
                        InitializeReportType();
                        InitializeDiscipline();
                    }
                }
            }
        }

        /// <summary>
        /// Each read of these properties creates a new Command instance.
        /// </summary>
        public ICommand ReportTypeCommand => new Command(OnReportType);
        public ICommand DisciplineCommand => new Command(OnDiscipline);

        public string ReportTypeName
        {
            get { return _ReportTypeName; }
            set
            {
                _ReportTypeName = value;
                RaisePropertyChanged("ReportTypeName");
            }
        }

        public bool IsDisciplineReport
        {
            get { return _IsDisciplineReport; }
            set
            {
                _IsDisciplineReport = value;
                RaisePropertyChanged("IsDisciplineReport");
            }
        }

        public string DisciplineName
        {
            get { return _DisciplineName; }
            set
            {
                _DisciplineName = value;
                RaisePropertyChanged("DisciplineName");
            }
        }

        public string Message
        {
            get { return _Message; }
            set
            {
                _Message = value;
                RaisePropertyChanged("Message");
            }
        }

        public DateTime Date
        {
            get { return _Date; }
            set
            {
                _Date = value;
                RaisePropertyChanged("Date");
            }
        }

        private void OnReportType()
        {
            // Does nothing when loading has not produced an edit model or the list is empty, so a
            // tap before Initializing ends opens no picker.
            if (_PupilReportEditModel?.ReportTypes != null && _PupilReportEditModel.ReportTypes.Any())
            {
                var items = _PupilReportEditModel.ReportTypes.Select(x => new ItemModel
                {
                    ItemID = x.ID,
                    ItemName = x.Name,
                    IsSelected = x.ID == _ReportTypeID,
                    FilterType = Synchronization.FilterType.None
                }).ToList();
                if (items.Any())
                {
                    // Null when the current id matches no entry, for example while _ReportTypeID
                    // is still 0.
                    var selectItem = items.FirstOrDefault(x => x.ItemID == _ReportTypeID);

                    var filterItemPicker = new ItemFilterPickerModel();
                    // On selection the name and id are updated, and IsDisciplineReport is re-read
                    // from the matching type. If no type matches, the flag keeps its previous
                    // value.
                    filterItemPicker.Init(items, selectItem, Resx.ResourceStrings.ReportTypes, Resx.ResourceStrings.ReportTypes, (item) =>
                    {
                        ReportTypeName = item.ItemName;
                        _ReportTypeID = item.ItemID;

                        var reportType = _PupilReportEditModel.ReportTypes.FirstOrDefault(x => x.ID == _ReportTypeID);
                        if (reportType != null)
                        {
                            // Switching to a non-discipline type keeps _DisciplineID, but OnSave
                            // then sends null for the discipline.
                            IsDisciplineReport = reportType.IsDisciplineReport;
                        }

                        return Task.CompletedTask;
                    });
                    filterItemPicker.ShowPicker();
                }
            }
        }

        private void OnDiscipline()
        {
            if (_PupilReportEditModel?.Disciplines != null && _PupilReportEditModel.Disciplines.Any())
            {
                var items = _PupilReportEditModel.Disciplines.Select(x => new ItemModel
                {
                    ItemID = x.ID,
                    ItemName = x.Name,
                    IsSelected = x.ID == _DisciplineID,
                    FilterType = Synchronization.FilterType.None
                }).ToList();
                if (items.Any())
                {
                    var selectItem = items.FirstOrDefault(x => x.ItemID == _DisciplineID);

                    var filterItemPicker = new ItemFilterPickerModel();
                    filterItemPicker.Init(items, selectItem, Resx.ResourceStrings.Disciplines, Resx.ResourceStrings.Disciplines, (item) =>
                    {
                        DisciplineName = item.ItemName;
                        // Picking a discipline leaves IsDisciplineReport unchanged; only the
                        // report type decides whether a discipline is needed.
                        _DisciplineID = item.ItemID;

                        return Task.CompletedTask;
                    });
                    filterItemPicker.ShowPicker();
                }
            }
        }

        protected async override void OnSave()
        {
            InformationViewModel informationViewModel = null;

            // The checks run in order, and each failing one replaces informationViewModel, so only
            // the last failure is shown. For example, with type 0 and an empty message, only the
            // message prompt appears.
            if (_ReportTypeID <= 0)
            {
                informationViewModel = new InformationViewModel(Resx.ResourceStrings.Validation, Resx.ResourceStrings.ReportTypeMustBeSpecified, true);
            }

            if (IsDisciplineReport)
            {
                // Checked only for discipline reports; a null or non-positive id fails.
                if (!_DisciplineID.HasValue || _DisciplineID.Value <= 0)
                {
                    informationViewModel = new InformationViewModel(Resx.ResourceStrings.Validation, Resx.ResourceStrings.DisciplineMustBeSpecified, true);
                }
            }

            // Whitespace-only text is not empty, so it passes this check.
            if (string.IsNullOrEmpty(Message))
            {
                informationViewModel = new InformationViewModel(Resx.ResourceStrings.Validation, Resx.ResourceStrings.MessageMustBeSpecified, true);
            }

            if (informationViewModel != null)
            {
                var informationPopupPage = new InformationPopupPage(informationViewModel);
                await Application.Current.MainPage.Navigation.PushPopupAsync(informationPopupPage);
                // Returns before the busy helper is created, leaving the form open with its values
                // intact.
                return;
            }

            using (new BusyViewModelHelper())
            {
                var pupilReportModel = _PupilReportEditModel?.Model;
                if (pupilReportModel == null)
                {
                    // Nothing is sent when loading produced no model; the form stays open.
                    return;
                }
                pupilReportModel.PupilID = _PupilID;
                pupilReportModel.Day = Date;
                // Forced to null for non-discipline types even if a discipline was picked earlier.
                pupilReportModel.DisciplineID = IsDisciplineReport ? _DisciplineID : null;
                pupilReportModel.ReportTypeID = _ReportTypeID;
                pupilReportModel.Message = Message;

                // With ReportTypeName "A" and DisciplineName "B", a discipline report gives "A -
                // B" and any other report gives "A".
                var nameRow = ReportTypeName + (IsDisciplineReport ? " - " + DisciplineName : string.Empty);

                var exchange = await TinyIoCContainer.Current.Resolve<IPupilReportService>().SavePupilReport(nameRow, pupilReportModel);
                // On a null result the callback is not run and the popup stays open.
                if (exchange != null)
                {
                    _ActionSave();
                    await Application.Current.MainPage.Navigation.PopPopupAsync();
                }
            }
        }

        private void InitializeReportType()
        {
            if (_PupilReportEditModel.ReportTypes != null && _PupilReportEditModel.ReportTypes.Any())
            {
                // Falls back to the first type when the model's ReportTypeID matches none, for
                // example an id of 0.
                var reportType = _PupilReportEditModel.ReportTypes.FirstOrDefault(x => x.ID == _PupilReportEditModel.Model.ReportTypeID);
                if (reportType == null)
                {
                    reportType = _PupilReportEditModel.ReportTypes.FirstOrDefault();
                }

                if (reportType != null)
                {
                    _ReportTypeID = reportType.ID;
                    ReportTypeName = reportType.Name;
                    IsDisciplineReport = reportType.IsDisciplineReport;
                }
            }
            else
            {
                // With no types, only a placeholder name is shown; _ReportTypeID stays 0, so
                // OnSave fails validation.
                ReportTypeName = Resx.ResourceStrings.NoReportTypes;
            }
        }

        private void InitializeDiscipline()
        {
            if (_PupilReportEditModel.Disciplines != null && _PupilReportEditModel.Disciplines.Any())
            {
                SimpleModel discipline = null;
                // A null DisciplineID skips the lookup and goes straight to the first discipline.
                if (_PupilReportEditModel.Model.DisciplineID.HasValue)
                {
                    discipline = _PupilReportEditModel.Disciplines.FirstOrDefault(x => x.ID == _PupilReportEditModel.Model.DisciplineID.Value);
                }
                if (discipline == null)
                {
                    discipline = _PupilReportEditModel.Disciplines.FirstOrDefault();
                }

                if (discipline != null)
                {
                    _DisciplineID = discipline.ID;
                    DisciplineName = discipline.Name;
                }
            }
            else
            {
                // With no disciplines, _DisciplineID stays null, so saving a discipline-type
                // report fails validation.
                DisciplineName = Resx.ResourceStrings.NoDisciplines;
            }
        }
    }
}
