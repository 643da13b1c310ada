/*
 * Gathers a pupil's reports of six kinds from the pupil report service into one date-ordered list,
 * opens a popup or page for a tapped entry, and sends a signature back. A pupil change from the
 * base class leads to filterList, which rebuilds Items inside the service callback and sets
 * IsEmpty. A tap goes through selectedItemChanged, which finds the report in the cached
 * _PupilEvaluationData and keeps it in a field. The popup gets a Sign method as its callback; that
 * method reads the same field, posts the signature, marks the model signed and reloads the list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.ViewModels;
using SchoolApp.Base.Popups;
using SchoolApp.Models;
using SchoolApp.Pages.PupilReport;
using SchoolApp.Resx;
using SchoolApp.RestService;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;
using Microsoft.Maui.Controls;

namespace SchoolApp.ViewModels.PupilReport
{
    public class PupilEvaluationListViewModel : BasePupilPageModel
    {
        /// <summary>
        /// Bound collection; filterList clears and refills this same instance when it exists rather
        /// than assigning a new one.
        /// </summary>
        private ObservableCollection<PupilEvaluation> _Items;
        private PupilEvaluation _SelectedItem;
        /// <summary>
        /// Latest payload from the service, replaced on every non-null load; selectedItemChanged
        /// searches its lists by id, so a tap resolves against whatever was loaded last.
        /// </summary>
        private PupilEvaluationData _PupilEvaluationData;

        /// <summary>
        /// Report last opened for each kind, read later by the matching Sign callback; it stays set
        /// after the popup closes.
        /// </summary>
        private EvaluationReportModel selectedEvaluationReport;
        private EvaluationReportModel selectedEvaluationYearReport;
        /// <summary>
        /// Shared by both timesheet kinds, so it holds whichever timesheet popup was opened most
        /// recently.
        /// </summary>
        private TimesheetReportModel selectedTimesheerReport;
        private PupilEducationalReportModel pupilEducationalReportModel;

        /// <summary>
        /// Only the pupil filter type is offered, and every load and selection branch below also
        /// checks that SelectedType is Pupil.
        /// </summary>
        protected override List<FilterType> FetchTypes => new List<FilterType> { FilterType.Pupil };

        public ObservableCollection<PupilEvaluation> Items
        {
            get => _Items;
            set
            {
                _Items = value;
                RaisePropertyChanged(nameof(Items));
            }
        }

        /// <summary>
        /// Works as a one-shot tap: a non-null value is handled and then reset to null, so the same
        /// row can be tapped again. The reset re-enters the setter, notifies once more and stops at
        /// the null check. Because selectedItemChanged is async void, the reset runs as soon as
        /// that method reaches its first await, not when the popup closes.
        /// </summary>
        public PupilEvaluation SelectedItem
        {
            get => _SelectedItem;
            set
            {
                _SelectedItem = value;
                RaisePropertyChanged(nameof(SelectedItem));
                if (SelectedItem != null)
                {
                    selectedItemChanged(SelectedItem);
                    SelectedItem = null;
                }
            }
        }

        /// <summary>
        /// The empty collection exists before the base initialisation runs, so a first load takes
        /// filterList's clear-and-refill branch instead of creating the collection.
        /// </summary>
        public override void Init(object initData)
        {
            Items = new ObservableCollection<PupilEvaluation>();
            base.Init(initData);
        }

        /// <summary>
        /// While payment is required nothing is fetched. On a later pupil change the old pupil's
        /// rows are cleared, while the initial call leaves the list untouched; IsEmpty is not
        /// updated on this path.
        /// </summary>
        protected override async Task onPupilChanged(bool initial)
        {
            if (RequirePayment)
            {
                if (!initial)
                {
                    Items?.Clear();
                }
            }
            else
            {
                await filterList(initial);
            }
        }

        /// <summary>
        /// Does nothing unless the filter type is Pupil; results arrive through the callback, and
        /// the list is rebuilt there.
        /// </summary>
        private async Task filterList(bool initial)
        {
            if (SelectedFilter.SelectedType == FilterType.Pupil)
            {
                await ServiceHelper.GetService<IPupilReportService>().GetPupilEvaluationList(SelectedFilter.SelectedID, (evaluation) =>
                {
                    if (evaluation != null)
                    {
                        _PupilEvaluationData = evaluation;

                        // Each source list maps to rows tagged with its EvaluationType; a null
                        // list adds nothing. The name gets a localized label in parentheses, and
                        // the icon reflects IsSigned. For example, a signed report named "Term 1"
                        // becomes "Term 1 (label)" with checked_checkbox.png.
                        List<PupilEvaluation> list = _PupilEvaluationData.ReportList?.Select(x => new PupilEvaluation { Id = x.ReportID, Name = x.Name + " (" + ResourceStrings.Achievement + ")", ImageSource = (x.IsSigned ? "checked_checkbox.png" : "unchecked_checkbox.png"), Date = x.Date, Type = EvaluationType.DisciplineEvaluation }).ToList() ?? new List<PupilEvaluation>();
                        list.AddRange(_PupilEvaluationData.ReportYearList?.Select(x => new PupilEvaluation { Id = x.ReportID, Name = x.Name + " (" + ResourceStrings.Achievement + ")", ImageSource = (x.IsSigned ? "checked_checkbox.png" : "unchecked_checkbox.png"), Date = x.Date, Type = EvaluationType.DisciplineYearEvaluation }).ToList() ?? new List<PupilEvaluation>());
                        list.AddRange(_PupilEvaluationData.TimesheetList?.Select(x => new PupilEvaluation { Id = x.ReportID, Name = x.Name + " (" + ResourceStrings.Timesheet + ")", ImageSource = (x.IsSigned ? "checked_checkbox.png" : "unchecked_checkbox.png"), Date = x.Date, Type = EvaluationType.Timesheet }).ToList() ?? new List<PupilEvaluation>());
                        list.AddRange(_PupilEvaluationData.TimesheetYearList?.Select(x => new PupilEvaluation { Id = x.ReportID, Name = x.Name + " (" + ResourceStrings.Timesheet + ")", ImageSource = (x.IsSigned ? "checked_checkbox.png" : "unchecked_checkbox.png"), Date = x.Date, Type = EvaluationType.TimesheetYear }).ToList() ?? new List<PupilEvaluation>());
                        // Progress certificates take their id from ID rather than ReportID and use
                        // a lower-cased label.
                        list.AddRange(_PupilEvaluationData.ProgressCertificateList?.Select(x => new PupilEvaluation { Id = x.ID, Name = x.Name + " (" + ResourceStrings.ProgressCertificate.ToLower() + ")", ImageSource = (x.IsSigned ? "checked_checkbox.png" : "unchecked_checkbox.png"), Date = x.Date, Type = EvaluationType.ProgressCertificate }).ToList() ?? new List<PupilEvaluation>());
                        list.AddRange(_PupilEvaluationData.EducationalReportList?.Select(x => new PupilEvaluation { Id = x.ReportID, Name = x.Name + " (" + ResourceStrings.Achievement + ")", ImageSource = (x.IsSigned ? "checked_checkbox.png" : "unchecked_checkbox.png"), Date = x.Date, Type = EvaluationType.EducationalReport }).ToList() ?? new List<PupilEvaluation>());

                        // Rows are sorted by Date ascending; OrderBy is stable, so same-date rows
                        // keep the order in which the lists were appended above.
                        if (Items == null)
                        {
                            Items = new ObservableCollection<PupilEvaluation>(list.OrderBy(x => x.Date));
                        }
                        else
                        {
                            Items.Clear();
                            foreach (var item in list.OrderBy(x => x.Date))
                                Items.Add(item);
                        }
                        // True when the collection is empty, and also true if Items were null,
                        // through the ?? fallback.
                        IsEmpty = !Items?.Any() ?? true;
                    }
                    else
                    {
                        // A null response on the first load leaves the list as it is; on a later
                        // refresh it clears the rows so stale entries are not shown.
                        if (!initial)
                        {
                            Items?.Clear();
                            IsEmpty = !Items?.Any() ?? true;
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Looks up the tapped row's Id in the cached list for its Type. If no report matches or
        /// the filter is not Pupil, nothing opens. Being async void, errors here do not reach the
        /// SelectedItem setter.
        /// </summary>
        private async void selectedItemChanged(PupilEvaluation item)
        {
            if (item != null)
            {
                switch (item.Type)
                {
                    case EvaluationType.DisciplineEvaluation:
                        EvaluationReportModel evaluationReport = _PupilEvaluationData.ReportList.FirstOrDefault(x => x.ReportID == item.Id);
                        if(evaluationReport != null)
                        {
                            if (SelectedFilter.SelectedType == FilterType.Pupil)
                            {
                                selectedEvaluationReport = evaluationReport;
                                List<DisciplineSimpleModel> disciplines = new List<DisciplineSimpleModel>();
                                // Builds the popup's discipline choices: ID -1 for general
                                // evaluations when any exist, ID 0 when some evaluation has no
                                // DisciplineID, then the real disciplines. With general
                                // evaluations, one unassigned evaluation and two disciplines, the
                                // list is [-1, 0, d1, d2].
                                if (selectedEvaluationReport.ReportGeneralList != null && selectedEvaluationReport.ReportGeneralList.Any())
                                {
                                    disciplines.Add(new DisciplineSimpleModel { ID = -1, Name = ResourceStrings.GeneralEvaluations });
                                }
                                if (selectedEvaluationReport.PupilEvaluationList.Any(x => !x.DisciplineID.HasValue))
                                {
                                    disciplines.Add(new DisciplineSimpleModel { ID = 0, Name = ResourceStrings.WithoutDiscipline });
                                }
                                disciplines.AddRange(_PupilEvaluationData.DisciplineList);
                                await PopupPageNavigation.NavigateAsync(new PupilEvaluationPopupPage(new PupilEvaluationPopupViewModel(SignEvaluationReport, selectedEvaluationReport, disciplines, _PupilEvaluationData.EvaluationTypeList)));
                            }
                        }
                        break;

                    case EvaluationType.DisciplineYearEvaluation:
                        EvaluationReportModel evaluationYearReport = _PupilEvaluationData.ReportYearList.FirstOrDefault(x => x.ReportID == item.Id);
                        if (evaluationYearReport != null)
                        {
                            if (SelectedFilter.SelectedType == FilterType.Pupil)
                            {
                                selectedEvaluationYearReport = evaluationYearReport;
                                List<DisciplineSimpleModel> disciplines = new List<DisciplineSimpleModel>();
                                // The year variant has no general-evaluation entry, so only the ID
                                // 0 pseudo-discipline can precede the real ones.
                                if (selectedEvaluationYearReport.PupilEvaluationList.Any(x => !x.DisciplineID.HasValue))
                                {
                                    disciplines.Add(new DisciplineSimpleModel { ID = 0, Name = ResourceStrings.WithoutDiscipline });
                                }
                                disciplines.AddRange(_PupilEvaluationData.DisciplineList);
                                await PopupPageNavigation.NavigateAsync(new PupilEvaluationPopupPage(new PupilEvaluationPopupViewModel(SignEvaluationYearReport, selectedEvaluationYearReport, disciplines, _PupilEvaluationData.EvaluationTypeList)));
                            }
                        }
                        break;

                    case EvaluationType.Timesheet:
                        TimesheetReportModel timesheetReport = _PupilEvaluationData.TimesheetList.FirstOrDefault(x => x.ReportID == item.Id);
                        if (timesheetReport != null)
                        {
                            if (SelectedFilter.SelectedType == FilterType.Pupil)
                            {
                                // The popup receives SignTimesheetReport, so signing later sends
                                // IsYear false for the report stored here.
                                selectedTimesheerReport = timesheetReport;
                                await PopupPageNavigation.NavigateAsync(new PupilTimesheetPopupPage(new PupilTimesheetPopupViewModel(SignTimesheetReport, selectedTimesheerReport)));
                            }
                        }
                        break;

                    case EvaluationType.TimesheetYear:
                        TimesheetReportModel timesheetYearReport = _PupilEvaluationData.TimesheetYearList.FirstOrDefault(x => x.ReportID == item.Id);
                        if (timesheetYearReport != null)
                        {
                            if (SelectedFilter.SelectedType == FilterType.Pupil)
                            {
                                // Same field as the termly timesheet; SignTimesheetYearReport is
                                // passed instead, which sends IsYear true.
                                selectedTimesheerReport = timesheetYearReport;
                                await PopupPageNavigation.NavigateAsync(new PupilTimesheetPopupPage(new PupilTimesheetPopupViewModel(SignTimesheetYearReport, selectedTimesheerReport)));
                            }
                        }
                        break;

                    case EvaluationType.ProgressCertificate:
                        // Progress certificates open a full page with the row Id, with no cached
                        // lookup and no filter check.
                        await PushPageModel<ProgressCertificateViewModel, ProgressCertificatePage>(item.Id);
                        break;

                    case EvaluationType.EducationalReport:
                        PupilEducationalReportModel educationalReport = _PupilEvaluationData.EducationalReportList.FirstOrDefault(x => x.ReportID == item.Id);
                        if (educationalReport != null)
                        {
                            if (SelectedFilter.SelectedType == FilterType.Pupil)
                            {
                                // The educational report popup signs through
                                // SignPupilEducationalReport, which reads this field.
                                pupilEducationalReportModel = educationalReport;
                                await PopupPageNavigation.NavigateAsync(new PupilEducationPopupPage(new PupilEducationPopupViewModel(SignPupilEducationalReport, pupilEducationalReportModel)));
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Callback handed to the evaluation popup. The busy indicator spans both the sign call and
        /// the reload because both sit inside the using block.
        /// </summary>
        private async void SignEvaluationReport()
        {
            if (selectedEvaluationReport != null)
            {
                using (new BusyHelper(this, ResourceStrings.View_Loading))
                {
                    EvaluationReportSignModel signModel = new EvaluationReportSignModel()
                    {
                        ReportID = selectedEvaluationReport.ReportID
                    };
                    await ServiceHelper.GetService<IPupilReportService>().SignEvaluationReport(signModel);
                    // The cached model is marked signed, and the reload with initial false then
                    // rebuilds the rows from the server's new payload. If that payload comes back
                    // null, the list is cleared.
                    selectedEvaluationReport.IsSigned = true;
                    await filterList(false);
                }
            }
        }

        /// <summary>
        /// Same flow as SignEvaluationReport but through the year-specific service method and the
        /// year field.
        /// </summary>
        private async void SignEvaluationYearReport()
        {
            if (selectedEvaluationYearReport != null)
            {
                using (new BusyHelper(this, ResourceStrings.View_Loading))
                {
                    EvaluationReportSignModel signModel = new EvaluationReportSignModel()
                    {
                        ReportID = selectedEvaluationYearReport.ReportID
                    };
                    await ServiceHelper.GetService<IPupilReportService>().SignEvaluationYearReport(signModel);
                    selectedEvaluationYearReport.IsSigned = true;
                    await filterList(false);
                }
            }
        }

        /// <summary>
        /// Termly timesheet signature; the shared field must still hold the report opened from a
        /// Timesheet row.
        /// </summary>
        private async void SignTimesheetReport()
        {
            if (selectedTimesheerReport != null)
            {
                using (new BusyHelper(this, ResourceStrings.View_Loading))
                {
                    TimesheetReportSignModel signModel = new TimesheetReportSignModel()
                    {
                        ReportID = selectedTimesheerReport.ReportID,
                        IsYear = false
                    };
                    // Both timesheet kinds use this same service method, and only IsYear separates
                    // them.
                    await ServiceHelper.GetService<IPupilReportService>().SignTimesheetReport(signModel);
                    selectedTimesheerReport.IsSigned = true;
                    await filterList(false);
                }
            }
        }

        /// <summary>
        /// Year timesheet signature, reading the same shared field as SignTimesheetReport.
        /// </summary>
        private async void SignTimesheetYearReport()
        {
            if (selectedTimesheerReport != null)
            {
                using (new BusyHelper(this, ResourceStrings.View_Loading))
                {
                    TimesheetReportSignModel signModel = new TimesheetReportSignModel()
                    {
                        ReportID = selectedTimesheerReport.ReportID,
                        IsYear = true
                    };
                    await ServiceHelper.GetService<IPupilReportService>().SignTimesheetReport(signModel);
                    selectedTimesheerReport.IsSigned = true;
                    await filterList(false);
                }
            }
        }

        /// <summary>
        /// Educational reports reuse EvaluationReportSignModel, carrying only the report id, but go
        /// to SignEducationalReport.
        /// </summary>
        private async void SignPupilEducationalReport()
        {
            if (pupilEducationalReportModel != null)
            {
                using (new BusyHelper(this, ResourceStrings.View_Loading))
                {
                    EvaluationReportSignModel signModel = new EvaluationReportSignModel()
                    {
                        ReportID = pupilEducationalReportModel.ReportID
                    };
                    await ServiceHelper.GetService<IPupilReportService>().SignEducationalReport(signModel);
                    pupilEducationalReportModel.IsSigned = true;
                    // Reloading replaces _PupilEvaluationData, so later taps resolve against fresh
                    // objects, while this field still refers to the old model.
                    await filterList(false);
                }
            }
        }
    }
}
