/*
 * Shows a parent the reports for one selected pupil, narrowed by report type and school period.
 * When the pupil changes or a report is saved, fetchAndFilterList loads that pupil's data, resets
 * the type filter to all, and picks a default period. It then calls FilterList, which rebuilds
 * Items from the cached data. The filter popup and its select callbacks change the shared type and
 * period IDs and call FilterList again, with no new request. When payment is required, the cached
 * data is dropped and no request is made.
 */
using Newtonsoft.Json;
using Sentry;
using SchoolApp.Base.Page;
using SchoolApp.Base.Popups;
using SchoolApp.Base.RestService;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.Models.PickerModels;
using SchoolApp.Pages.PupilReport;
using SchoolApp.RestService;
using SchoolApp.Shared.Helpers;
using SchoolApp.Shared.Models;
using SchoolApp.Resx;
using SchoolApp.Synchronization;
using SchoolApp.ViewModels.Popups;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using SchoolApp.Base.Helpers;

namespace SchoolApp.ViewModels.PupilReport
{
    public class PupilReportListViewModel : BasePupilPageModel
    {
        #region Fields and properties

        private ObservableCollection<Models.PupilReport> _Items;

        public ObservableCollection<Models.PupilReport> Items
        {
            get { return _Items; }
            set
            {
                _Items = value;
                RaisePropertyChanged("Items");
            }
        }

        /// <summary>
        /// Backing field for SelectedItem; the setter below never leaves a value here for long.
        /// </summary>
        private Models.PupilReport _SelectedItem;

        public Models.PupilReport SelectedItem
        {
            get { return _SelectedItem; }
            set
            {
                _SelectedItem = value;
                RaisePropertyChanged("SelectedItem");
                // Any non-null assignment is announced and then reset to null, so tapping a row
                // does not leave it shown as selected. The nested assignment of null stops at this
                // check.
                if (SelectedItem != null)
                {
                    SelectedItem = null;
                }
            }
        }

        /// <summary>
        /// A value of -1 means all report types; FilterList then skips the type check.
        /// </summary>
        int _ReportTypeID;
        string _ReportTypeName;

        public string ReportTypeName
        {
            get { return _ReportTypeName; }
            set
            {
                _ReportTypeName = value;
                RaisePropertyChanged("ReportTypeName");
            }
        }

        /// <summary>
        /// A value of -1 means no period could be chosen; FilterList then finds no matching period
        /// and applies no date limit.
        /// </summary>
        int _PeriodID;

        string _PeriodName;

        public string PeriodName
        {
            get { return _PeriodName; }
            set
            {
                _PeriodName = value;
                RaisePropertyChanged("PeriodName");
            }
        }

        /// <summary>
        /// Cached server response that FilterList, the filter popup and the period name all read.
        /// It is null before the first load and after a failed or blocked load.
        /// </summary>
        PupilReportData _PupilReportData;

        /// <summary>
        /// Row height, set once in Init.
        /// </summary>
        public double ItemHeight { get; set; }

        #endregion

        #region Init and overrides

        protected override List<FilterType> FetchTypes => new() { FilterType.Pupil };
        protected override ClassPupilGetType ClassPupilGetType => ClassPupilGetType.Parent;

        /// <summary>
        /// Items is created before base.Init runs. The add command is only offered to users with
        /// the report-add right.
        /// </summary>
        public override void Init(object initData)
        {
            Items = new System.Collections.ObjectModel.ObservableCollection<Models.PupilReport>();
            base.Init(initData);

            var menuCommands = new List<TopMenuCommand>();

            if (HasRight(Right.PupilReportAdd))
            {
                menuCommands.Add(new TopMenuCommand("\uF067", new Microsoft.Maui.Controls.Command(async () => await OnAdd())));
            }

            menuCommands.Add(new TopMenuCommand("\uF0B0", new Microsoft.Maui.Controls.Command(async () => await OnFilterOpen())));

            TopMenuCommands = menuCommands;

            // One fifth of the screen width, e.g. 400 gives 80.
            ItemHeight = App.ScreenWidth / 5;
        }

        /// <summary>
        /// If payment is required, the cached data is dropped. On the initial call Items is left as
        /// is, because Init has just created it empty.
        /// </summary>
        protected async override Task onPupilChanged(bool initial)
        {
            if (RequirePayment)
            {
                _PupilReportData = null;
                if (!initial)
                {
                    Items?.Clear();
                }

                return;
            }

            await fetchAndFilterList(initial);
        }

        #endregion

        #region Methods

        /// <summary>
        /// The callback runs with the server result. A null result on a later call clears the list,
        /// while on the first call the empty list stays as it is.
        /// </summary>
        async Task fetchAndFilterList(bool initial)
        {
            await ServiceHelper.GetService<IPupilReportService>().GetPupilReportList(SelectedFilter.SelectedID, pupilReportData =>
            {
                if (pupilReportData != null)
                {
                    _PupilReportData = pupilReportData;
                    // A fresh load always starts with all report types selected. The type name is
                    // built from the resource prefix and a literal string.
                    _ReportTypeID = -1;
                    ReportTypeName = SchoolApp.Resx.ResourceStrings.ReportTypes + ": " + "Всички";

                    if (_PupilReportData?.SchoolPeriodList?.Any() == true)
                    {
                        // The default period is the one whose range contains today. If none does,
                        // and some period starts today or later, it takes the period with the
                        // latest start; otherwise it takes the period with the earliest start.
                        _PeriodID =
                            _PupilReportData.SchoolPeriodList.FirstOrDefault(x =>
                                x.StartDate <= DateTime.Today && DateTime.Today <= x.EndDate)?.PeriodID ??
                            (_PupilReportData.SchoolPeriodList.Any(x => x.StartDate >= DateTime.Today)
                                ? _PupilReportData.SchoolPeriodList.OrderByDescending(x => x.StartDate).FirstOrDefault().PeriodID
                                : _PupilReportData.SchoolPeriodList.OrderBy(x => x.StartDate).FirstOrDefault().PeriodID);
                    }
                    else
                    {
                        _PeriodID = -1;
                    }

                    // With no period (-1) the label keeps only its prefix.
                    PeriodName = $"{SchoolApp.Resx.ResourceStrings.Period}: {(_PeriodID == -1 ? "" : _PupilReportData?.SchoolPeriodList?.FirstOrDefault(x => x.PeriodID == _PeriodID).ToName())}";

                    FilterList();
                }
                else if (!initial)
                {
                    _PupilReportData = null;
                    Items?.Clear();
                }
            });
        }
        
        /// <summary>
        /// Does nothing unless the current filter selection is a pupil and data is loaded. It
        /// re-reads the cached list each time, so it can be called after any filter change.
        /// </summary>
        public void FilterList()
        {
            if (SelectedFilter?.SelectedType == FilterType.Pupil)
            {
                if (_PupilReportData != null)
                {
                    // Null when _PeriodID is -1 or matches no period; the date test below then
                    // lets every report through.
                    var selectedPeriod = _PupilReportData?.SchoolPeriodList?.FirstOrDefault(x => x.PeriodID == _PeriodID);
                    // A report is kept when it matches the type (or the type is -1) and its Day
                    // falls within the period's start and end dates, inclusive. Kept reports are
                    // sorted newest first.
                    List<Models.PupilReport> items = _PupilReportData.PupilReportList
                    .Where(l =>
                        (_ReportTypeID == -1 || l.ReportTypeID == _ReportTypeID) &&
                        (selectedPeriod == null || selectedPeriod.StartDate <= l.Day && l.Day <= selectedPeriod.EndDate))
                    .OrderByDescending(x => x.Day)
                    .Select((x) =>
                    {
                        // The caption joins the day formatted as "dd MMMM", the type name and any
                        // additional data with " | ", e.g. "05 March | Type | extra". Files that
                        // are not images go to Files, images go to Photos, null entries are
                        // skipped, and Videos is always empty.
                        return new Models.PupilReport()
                        {
                            ID = x.ID,
                            Caption = $"{x.Day.ToString("dd MMMM")} | {x.ReportTypeName}{(!string.IsNullOrEmpty(x.AdditionalData) ? $" | {x.AdditionalData}" : "")}",
                            FullName = x.UserFullName,
                            Summary = x.Message,
                            IsEditAllowed = x.IsEditAllowed,
                            Attachments = new AttachmentsModel
                            {
                                Files = new ObservableCollection<ExtendedFileStorageModel>(x.FileList?.Where(c => c != null && !c.IsImage()).ToList().ToExtendedList() ?? new List<ExtendedFileStorageModel>()),
                                Photos = new ObservableCollection<ExtendedFileStorageModel>(x.FileList?.Where(d => d != null && d.IsImage()).ToList().ToExtendedList() ?? new List<ExtendedFileStorageModel>()),
                                Videos = new ObservableCollection<ExtendedFileStorageModel>()
                            },
                        };
                    }).ToList();

                    // When Items already exists it is cleared and refilled rather than replaced,
                    // so views bound to the same collection see the changes.
                    if (Items == null)
                    {
                        Items = new ObservableCollection<Models.PupilReport>(items);
                    }
                    else
                    {
                        Items.Clear();
                        foreach (var item in items)
                        {
                            Items.Add(item);
                        }
                    }
                }
            }
        }

        #endregion

        #region Popup

        /// <summary>
        /// Callback for the report-type picker; an item ID of -1 is the inserted all-types entry.
        /// </summary>
        private Task applySelectedResult(ItemModel selectedItem)
        {
            _ReportTypeID = selectedItem.ItemID;
            ReportTypeName = SchoolApp.Resx.ResourceStrings.ReportTypes + ": " + selectedItem.ItemName;

            FilterList();
            return Task.CompletedTask;
        }

        private Task applyPeriodSelectedResult(ItemModel selectedItem)
        {
            _PeriodID = selectedItem.ItemID;
            // The period label is looked up from the cache by the chosen ID.
            PeriodName = $"{SchoolApp.Resx.ResourceStrings.Period}: {_PupilReportData?.SchoolPeriodList?.FirstOrDefault(x => x.PeriodID == _PeriodID).ToName()}";

            FilterList();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Nothing opens until data has been loaded. The popup gets at most two filters, and each
        /// one carries its own callback.
        /// </summary>
        private async Task OnFilterOpen()
        {
            if (_PupilReportData != null)
            {
                var filters = new List<SchoolApp.ViewModels.Popups.FilterModel>();

                var items1 = _PupilReportData.ReportTypeList?.OrderBy(x => x.Name)
                    .Select(x => new SchoolApp.Models.PickerModels.ItemModel
                    {
                        ItemID = x.ID,
                        ItemName = x.Name,
                        FilterType = FilterType.None
                    })
                    .ToList()
                    ?? new List<SchoolApp.Models.PickerModels.ItemModel>();

                // The all-types entry (ID -1) always goes first, even if the server sent no types,
                // so this list is never empty and the check below always passes.
                items1.Insert(0, new SchoolApp.Models.PickerModels.ItemModel
                {
                    ItemID = -1,
                    ItemName = SchoolApp.Resx.ResourceStrings.AllTypes,
                    FilterType = FilterType.None
                });

                if (items1.Any())
                {
                    filters.Add(new SchoolApp.ViewModels.Popups.FilterModel
                    {
                        FilterName = ReportTypeName,
                        PrefixSelectedName = SchoolApp.Resx.ResourceStrings.ReportTypes,
                        ItemsHeader = SchoolApp.Resx.ResourceStrings.ReportTypes,
                        Items = items1,
                        SelectedItem = items1.FirstOrDefault(x => x.ItemID == _ReportTypeID),
                        SelectAction = applySelectedResult
                    });
                }

                // Periods keep server order, unlike types, which are sorted by name. With no
                // periods the period filter is left out.
                var items2 = _PupilReportData?.SchoolPeriodList?.Select(x => new ItemModel
                {
                    ItemID = x.PeriodID,
                    ItemName = x.ToName(),
                    FilterType = FilterType.None
                }).ToList()
                ?? new List<SchoolApp.Models.PickerModels.ItemModel>();

                if (items2.Any())
                {
                    filters.Add(new SchoolApp.ViewModels.Popups.FilterModel
                    {
                        FilterName = PeriodName,
                        PrefixSelectedName = SchoolApp.Resx.ResourceStrings.Period,
                        ItemsHeader = SchoolApp.Resx.ResourceStrings.SchoolPeriods,
                        Items = items2,
                        SelectedItem = items2.FirstOrDefault(x => x.ItemID == _PeriodID),
                        SelectAction = applyPeriodSelectedResult
                    });
                }

                await PopupPageNavigation.NavigateAsync(new FilterPopupPage(new ViewModels.Popups.FilterViewModel(ResourceStrings.Filter, filters)));
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Each read of these properties makes a new Command instance.
        /// </summary>
        public ICommand EditCommand => new Command<Models.PupilReport>(async (pupilReport) => await OnEdit(pupilReport));
        public ICommand ShowFileCommand => new Command<ExtendedFileStorageModel>(OnShowFile);
        public ICommand ShowPhotoCommand => new Command<ExtendedFileStorageModel>(OnShowPhoto);

        /// <summary>
        /// The save callback is passed to the report page so that the list reloads after a save.
        /// Without a selected pupil nothing happens.
        /// </summary>
        private async Task OnAdd()
        {
            if (SelectedFilter != null)
            {
                PupilReportInitModel initModel = new PupilReportInitModel
                {
                    ActionSave = ReportSaved,
                    PupilID = SelectedFilter.SelectedID
                };

                await this.PushPageModel<PupilReportViewModel, PupilReportPage>
                    (initModel);
            }
        }

        /// <summary>
        /// Same as OnAdd, but it also passes the report ID so that the page edits that report.
        /// </summary>
        private async Task OnEdit(Models.PupilReport pupilReport)
        {
            if (SelectedFilter != null)
            {
                PupilReportInitModel initModel = new PupilReportInitModel
                {
                    ActionSave = ReportSaved,
                    PupilID = SelectedFilter.SelectedID,
                    PupilReportID = pupilReport.ID
                };

                await this.PushPageModel<PupilReportViewModel, PupilReportPage>
                    (initModel);
            }
        }

        /// <summary>
        /// Reloads with initial false, so an empty server result clears the shown list.
        /// </summary>
        public async void ReportSaved()
        {
            await fetchAndFilterList(false);

        }

        private async void OnShowFile(ExtendedFileStorageModel model)
        {
            await RestServiceClient.OpenFileAsync(model.FileStorageModel.StorageURL);
        }

        private async void OnShowPhoto(ExtendedFileStorageModel model)
        {
            // The busy indicator is disposed when this block ends, whether or not the popup
            // opened.
            using (new BusyHelper(this, ResourceStrings.Downloading))
            {
                try
                {
                    // Collects every photo of each report that holds a photo with the tapped
                    // file's ID, flattened in list order, so the viewer can page through them. The
                    // index of the tapped photo within that list is where the viewer opens.
                    var photos = Items.Where(x => x.Attachments.Photos.Any(y => y.FileStorageModel.ID == model.FileStorageModel.ID)).SelectMany(x => x.Attachments.Photos).ToList();
                    int index = photos.IndexOf(model);
                    await PopupPageNavigation.NavigateAsync(new ImageViewerPopupPage(new ImageViewerViewModel(photos.Select(x => x.FileStorageModel).ToList(), index)));
                }
                catch (Exception ex)
                {

                    // Errors are sent to Sentry and are not shown to the user.
                    SentrySdk.CaptureException(ex);
                }
            }
        }

        #endregion
    }
}
