/*
 * Edits one pupil report and saves it. Init stores the callback and IDs from a
 * PupilReportInitModel. The first ViewIsAppearing then loads an edit model through
 * IPupilReportService, which holds the report, its report types and its disciplines, and fills the
 * bound properties from it. Picker callbacks and attachment uploads change the selected IDs and
 * the Files list. OnSave checks those values, writes them into the loaded model, sends it through
 * SavePupilReport and then invokes the stored callback.
 */
using SchoolApp.Base.MediaHandlers.Photo;
using SchoolApp.Base.Page;
using SchoolApp.Base.Popups;
using SchoolApp.Base.RestService;
using SchoolApp.Base.ViewModels;
using SchoolApp.Resx;
using SchoolApp.RestService;
using SchoolApp.Shared.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;
using SchoolApp.Models.PickerModels;
using SchoolApp.Shared.Models;
using Acr.UserDialogs;
using Sentry;
using NativeMedia;
using System.IO;
using SchoolApp.Base;
using SchoolApp.Synchronization;
using SchoolApp.Base.Helpers;

namespace SchoolApp.ViewModels.PupilReport
{
    public class PupilReportViewModel : BasePageModel
    {
        /// <summary>
        /// These three are copied from PupilReportInitModel in Init and passed to EditPupilReport,
        /// so Init must run before the first ViewIsAppearing.
        /// </summary>
        private int _PupilID;
        private int? _PupilReportID;
        /// <summary>
        /// This stays 0 until a report type is loaded or picked, and OnSave refuses any value of 0
        /// or less.
        /// </summary>
        private int _ReportTypeID;
        /// <summary>
        /// This is null until a discipline is loaded or picked. OnSave checks it and sends it only
        /// while IsDisciplineReport is true.
        /// </summary>
        private int? _DisciplineID;
        private Action _ActionSave;
        /// <summary>
        /// This holds the loaded report plus its ReportTypes and Disciplines lists. It stays null
        /// until the load completes, so OnReportType and OnDiscipline use ?. on it.
        /// </summary>
        private PupilReportEditModel _PupilReportEditModel;

        private string _ReportTypeName;
        public string ReportTypeName
        {
            get { return _ReportTypeName; }
            set { _ReportTypeName = value; RaisePropertyChanged(nameof(ReportTypeName)); }
        }

        public bool _IsDisciplineReport;
        /// <summary>
        /// This copies the IsDisciplineReport flag of the selected report type. It decides whether
        /// a discipline is required and whether one is sent on save.
        /// </summary>
        public bool IsDisciplineReport
        {
            get { return _IsDisciplineReport; }
            set { _IsDisciplineReport = value; RaisePropertyChanged(nameof(IsDisciplineReport)); }
        }

        private string _DisciplineName;
        public string DisciplineName
        {
            get { return _DisciplineName; }
            set { _DisciplineName = value; RaisePropertyChanged(nameof(DisciplineName)); }
        }

        private string _Message;
        public string Message
        {
            get { return _Message; }
            set { _Message = value; RaisePropertyChanged(nameof(Message)); }
        }

        private DateTime _Date;
        public DateTime Date
        {
            get { return _Date; }
            set { _Date = value; RaisePropertyChanged(nameof(Date)); }
        }

        private List<FileStorageModel> _Files;
        /// <summary>
        /// Code here always assigns a new list instead of changing the current one, so the setter
        /// raises PropertyChanged and bound views refresh.
        /// </summary>
        public List<FileStorageModel> Files
        {
            get { return _Files; }
            set { _Files = value; RaisePropertyChanged(nameof(Files)); }
        }

        /// <summary>
        /// This is set after the first load, so when the page appears again it does not reload and
        /// overwrite the user's edits.
        /// </summary>
        private bool _IsInitialized;

        /// <summary>
        /// Each of these getters builds a new Command every time it is read.
        /// </summary>
        public ICommand ReportTypeCommand => new Command(async () => await OnReportType());
        public ICommand DisciplineCommand => new Command(async () => await OnDiscipline());
        public ICommand ShowFileCommand => new Command<FileStorageModel>(OnShowFile);
        public ICommand DeleteFileCommand => new Command<FileStorageModel>(OnDeleteFile);

        /// <summary>
        /// If initData is not a PupilReportInitModel, the IDs keep their defaults of 0 and null and
        /// no save callback is stored.
        /// </summary>
        public override void Init(object initData = null)
        {
            if (initData is PupilReportInitModel initSearch)
            {
                _ActionSave = initSearch.ActionSave;
                _PupilID = initSearch.PupilID;
                _PupilReportID = initSearch.PupilReportID;
            }

            // Each of the three top menu buttons starts one way of adding an attachment.
            TopMenuCommands = new List<TopMenuCommand>()
            {
                new TopMenuCommand("\uF030", new Command(OnTakePhoto)),
                new TopMenuCommand("\uF302", new Command(async () => await OnAddPhoto())),
                new TopMenuCommand("\uF15B", new Command(OnAddFile)),
            };
            // The report is open to saving: BasePage shows its save button while this is set.
            IsSaveEnabled = true;
        }

        /// <summary>
        /// If the result or its Model is null, Files still becomes an empty list, because the add
        /// and delete handlers enumerate it.
        /// </summary>
        public override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            if (_IsInitialized == true) return;

            using (new BusyViewModelHelper())
            {
                var res = await ServiceHelper.GetService<IPupilReportService>().EditPupilReport(this._PupilID, this._PupilReportID);
                if (res != null)
                {
                    this._PupilReportEditModel = res.Content;

                    if (this._PupilReportEditModel.Model != null)
                    {
                        this.Message = this._PupilReportEditModel.Model.Message;
                        this.Date = this._PupilReportEditModel.Model.Day;
                        // A null FileList is replaced by an empty list for the same reason.
                        this.Files = this._PupilReportEditModel.Model.FileList == null ? new List<FileStorageModel>() : this._PupilReportEditModel.Model.FileList;

                        this.InitializeReportType();
                        this.InitializeDiscipline();
                    }
                    else
                    {
                        this.Files = new List<FileStorageModel>();
                    }
                }
                else
                {
                    this.Files = new List<FileStorageModel>();
                }
            }

            _IsInitialized = true;
        }

        async Task OnReportType()
        {
            // With no report types loaded, tapping the command does nothing.
            if (this._PupilReportEditModel?.ReportTypes != null && this._PupilReportEditModel.ReportTypes.Any())
            {
                List<ItemModel> itemList = this._PupilReportEditModel.ReportTypes.Select(x => new ItemModel()
                {
                    ItemID = x.ID,
                    ItemName = x.Name,
                    IsSelected = x.ID == _ReportTypeID,
                    FilterType = FilterType.None
                }).ToList();

                if (itemList.Any())
                {
                    // This is null when _ReportTypeID is not in the list, so the picker opens with
                    // nothing preselected.
                    ItemModel selectedItem = itemList.FirstOrDefault(x => x.ItemID == _ReportTypeID);

                    ItemFilterPickerModel _ItemFilterPickerModel = new ItemFilterPickerModel();
                    // The callback stores the chosen name and ID and then takes IsDisciplineReport
                    // from the matching type. If no type matches, the previous flag stays.
                    _ItemFilterPickerModel.Init(itemList, selectedItem, ResourceStrings.ReportTypes, ResourceStrings.ReportTypes, (item) =>
                    {
                        this.ReportTypeName = item.ItemName;
                        this._ReportTypeID = item.ItemID;

                        var reportType = this._PupilReportEditModel.ReportTypes.FirstOrDefault(x => x.ID == this._ReportTypeID);
                        if (reportType != null)
                        {
                            this.IsDisciplineReport = reportType.IsDisciplineReport;
                        }

                        return Task.CompletedTask;
                    });
                    await _ItemFilterPickerModel.ShowPicker();
                }
            }
        }

        /// <summary>
        /// This works like OnReportType but for disciplines, and it only updates the discipline
        /// name and ID.
        /// </summary>
        async Task OnDiscipline()
        {
            if (this._PupilReportEditModel?.Disciplines != null && this._PupilReportEditModel.Disciplines.Any())
            {
                List<ItemModel> itemList = this._PupilReportEditModel.Disciplines.Select(x => new ItemModel()
                {
                    ItemID = x.ID,
                    ItemName = x.Name,
                    IsSelected = x.ID == _DisciplineID,
                    FilterType = FilterType.None
                }).ToList();

                if (itemList.Any())
                {
                    ItemModel selectedItem = itemList.FirstOrDefault(x => x.ItemID == _DisciplineID);

                    ItemFilterPickerModel _ItemFilterPickerModel = new ItemFilterPickerModel();
                    _ItemFilterPickerModel.Init(itemList, selectedItem, ResourceStrings.Disciplines, ResourceStrings.Disciplines, (item) =>
                    {
                        this.DisciplineName = item.ItemName;
                        this._DisciplineID = item.ItemID;
                        return Task.CompletedTask;
                    });
                    await _ItemFilterPickerModel.ShowPicker();
                }
            }
        }

        /// <summary>
        /// The checks run in a fixed order: type, then discipline, then message. Each failing check
        /// overwrites the note, so only the last failure is shown. For example, a report with no
        /// type and an empty message shows only the message-required note.
        /// </summary>
        protected override async void OnSave()
        {
            InformationViewModel informationValidationNotes = null;

            if (_ReportTypeID <= 0)
            {
                informationValidationNotes = new InformationViewModel(ResourceStrings.Validation, ResourceStrings.ReportTypeMustBeSpecified, true);
            }
            if (this.IsDisciplineReport == true)
            {
                // A discipline report with _DisciplineID null or 0 fails here.
                if (this._DisciplineID == null || this._DisciplineID.Value <= 0)
                {
                    informationValidationNotes = new InformationViewModel(ResourceStrings.Validation, ResourceStrings.DisciplineMustBeSpecified, true);
                }
            }
            // IsNullOrEmpty lets a whitespace-only message such as "  " pass.
            if (string.IsNullOrEmpty(this.Message) == true)
            {
                informationValidationNotes = new InformationViewModel(ResourceStrings.Validation, ResourceStrings.MessageMustBeSpecified, true);
            }

            if (informationValidationNotes != null)
            {
                await PopupPageNavigation.NavigateAsync<InformationPopupPage>(new InformationPopupPage(informationValidationNotes));
                return;
            }

            using (var bvh = new BusyViewModelHelper())
            {
                // This writes into the loaded model rather than a new one, so any fields this
                // screen does not edit are sent back unchanged. If the load returned no Model,
                // this is null and nothing is saved.
                var model = this._PupilReportEditModel.Model;
                if (model == null)
                {
                    return;
                }
                model.PupilID = this._PupilID;
                model.Day = this.Date;
                // A discipline chosen earlier under a discipline-type report is dropped here when
                // the current type is not a discipline type.
                model.DisciplineID = this.IsDisciplineReport == true ? this._DisciplineID : null;
                model.ReportTypeID = this._ReportTypeID;
                model.Message = this.Message;
                model.FileList = this.Files;

                // This builds the display name sent along with the report. For example, type
                // "Behaviour" with discipline "Maths" gives "Behaviour - Maths", and a
                // non-discipline type sends just "Behaviour".
                string reportTypeName = this.ReportTypeName + (this.IsDisciplineReport == true ? " - " + this.DisciplineName : string.Empty);
                var res = await ServiceHelper.GetService<IPupilReportService>().SavePupilReport(reportTypeName, model);
                // A null response skips the callback and leaves saving enabled, so the user can
                // press save again.
                if (res != null)
                {
                    this._ActionSave();
                    IsSaveEnabled = false;
                }
            }
        }

        /// <summary>
        /// This is called only when Model is non-null. If the stored ReportTypeID matches no listed
        /// type, for example 0, it falls back to the first type.
        /// </summary>
        void InitializeReportType()
        {
            if (this._PupilReportEditModel.ReportTypes != null && this._PupilReportEditModel.ReportTypes.Any())
            {
                var selectedReportType = this._PupilReportEditModel.ReportTypes.FirstOrDefault(x => x.ID == this._PupilReportEditModel.Model.ReportTypeID);
                if (selectedReportType == null)
                {
                    selectedReportType = this._PupilReportEditModel.ReportTypes.FirstOrDefault();
                }

                if (selectedReportType != null)
                {
                    this._ReportTypeID = selectedReportType.ID;
                    this.ReportTypeName = selectedReportType.Name;
                    this.IsDisciplineReport = selectedReportType.IsDisciplineReport;
                }
            }
            else
            {
                // With no types, _ReportTypeID stays 0, so OnSave blocks with the report-type
                // note.
                this.ReportTypeName = ResourceStrings.NoReportTypes;
            }
        }

        /// <summary>
        /// This mirrors InitializeReportType. A null stored DisciplineID skips the lookup and falls
        /// back to the first discipline.
        /// </summary>
        void InitializeDiscipline()
        {
            if (this._PupilReportEditModel.Disciplines != null && this._PupilReportEditModel.Disciplines.Any())
            {
                SimpleModel selectedDiscipline = null;
                if (this._PupilReportEditModel.Model.DisciplineID != null)
                {
                    selectedDiscipline = this._PupilReportEditModel.Disciplines.FirstOrDefault(x => x.ID == this._PupilReportEditModel.Model.DisciplineID.Value);
                }
                if (selectedDiscipline == null)
                {
                    selectedDiscipline = this._PupilReportEditModel.Disciplines.FirstOrDefault();
                }
                if (selectedDiscipline != null)
                {
                    this._DisciplineID = selectedDiscipline.ID;
                    this.DisciplineName = selectedDiscipline.Name;
                }
            }
            else
            {
                // _DisciplineID stays null here, so a discipline-type report fails validation.
                this.DisciplineName = ResourceStrings.NoDisciplines;
            }
        }

        /// <summary>
        /// Picked media is handed to ProcessPhotos as a list.
        /// </summary>
        async Task OnAddPhoto()
        {
            await FileHelper.Pick(ProcessPhotos, MediaFileType.Image, false);
        }

        /// <summary>
        /// One loading dialog covers the whole batch, and finally hides it even if an upload
        /// throws. ProcessPhoto catches its own exceptions, so one failed image does not stop the
        /// rest.
        /// </summary>
        async Task ProcessPhotos(List<IMediaFile> images)
        {
            try
            {
                UserDialogs.Instance.ShowLoading(ResourceStrings.Loading);

                foreach (var image in images)
                {
                    await ProcessPhoto(image);
                }
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// The photo handler calls back with a PhotoModel. A null image skips both the upload and
        /// the loading dialog.
        /// </summary>
        async void OnTakePhoto()
        {
            await ServiceHelper.GetService<IPhotoHandler>().TakePhoto(this, async (image) =>
            {
                if (image != null)
                {
                    try
                    {
                        UserDialogs.Instance.ShowLoading(ResourceStrings.Loading);

                        await ProcessPhoto(image);
                    }
                    finally
                    {
                        UserDialogs.Instance.HideLoading();
                    }
                }
            });
        }

        /// <summary>
        /// A null picker result adds nothing. The upload uses SchoolHelper.SchoolId, or 0 when it
        /// has no value. Exceptions go to Sentry, and HideLoading runs in finally even when
        /// ShowLoading was never reached.
        /// </summary>
        public async void OnAddFile()
        {
            try
            {
                FileResult result = await FilePicker.PickAsync(new PickOptions
                {
                    FileTypes = new FilePickerFileType(
                    new Dictionary<DevicePlatform, IEnumerable<string>>
                    {
                        { DevicePlatform.Android, null }, // null indicates all file types supported by Android
                        { DevicePlatform.iOS, null }, // null indicates all file types supported by iOS
                    }),
                    PickerTitle = ResourceStrings.SelectAFileToImport,
                });

                if (result != null)
                {
                    UserDialogs.Instance.ShowLoading(ResourceStrings.Loading);

                    StoreAzureHelper storeAzureHelper = new StoreAzureHelper(SchoolHelper.SchoolId.GetValueOrDefault());

                    FileStorageModel fileStorageModel = await storeAzureHelper.StoreStreamWithName(0, await result.OpenReadAsync(), StoreFileType.PupilReport, result.FileName);

                    if (fileStorageModel != null)
                    {
                        // Copying into a new list, instead of adding to Files, makes the setter
                        // fire.
                        var files = new List<FileStorageModel>();
                        foreach (FileStorageModel fileStorage in this.Files)
                        {
                            files.Add(fileStorage);
                        }

                        files.Add(fileStorageModel);

                        this.Files = files;
                    }
                }
            }
            catch (Exception ex)
            {
                SentrySdk.CaptureException(ex);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// This overload handles media picked from the gallery. It takes the extension and file
        /// name from MediaFileExtensions, passing "Img" to GetFileName, and uploads the stream
        /// before it is disposed.
        /// </summary>
        async Task ProcessPhoto(IMediaFile image)
        {
            try
            {
                using (Stream stream = await image.OpenReadAsync())
                {
                    string extension = MediaFileExtensions.GetExtension(image);
                    string fileName = MediaFileExtensions.GetFileName(image, "Img");

                    StoreAzureHelper storeAzureHelper = new StoreAzureHelper(SchoolHelper.SchoolId.GetValueOrDefault());
                    FileStorageModel fileResult = await storeAzureHelper.StoreImageStream("0", stream, StoreFileType.PupilReport, fileName, extension);
                    if (fileResult != null)
                    {
                        this.ProcessPhotoResult(fileResult);
                    }
                }
            }
            catch (Exception ex)
            {
                SentrySdk.CaptureException(ex);
            }
        }

        /// <summary>
        /// This overload handles camera results. It uploads image.File and passes image.Path as the
        /// name argument.
        /// </summary>
        async Task ProcessPhoto(PhotoModel image)
        {
            try
            {
                StoreAzureHelper storeAzureHelper = new StoreAzureHelper(SchoolHelper.SchoolId.GetValueOrDefault());
                FileStorageModel fileResult = await storeAzureHelper.StoreImageStream(0, image.File, StoreFileType.PupilReport, image.Path);
                if (fileResult != null)
                {
                    ProcessPhotoResult(fileResult);
                }
            }
            catch (Exception ex)
            {
                SentrySdk.CaptureException(ex);
            }
        }

        /// <summary>
        /// Both ProcessPhoto overloads use this to append an uploaded file at the end of a copied
        /// list.
        /// </summary>
        void ProcessPhotoResult(FileStorageModel fileResult)
        {
            var files = new List<FileStorageModel>();
            foreach (FileStorageModel fileStorage in this.Files)
            {
                files.Add(fileStorage);
            }

            files.Add(fileResult);

            this.Files = files;
        }

        /// <summary>
        /// The file is opened from its StorageURL through RestServiceClient.
        /// </summary>
        private async void OnShowFile(FileStorageModel file)
        {
            await RestServiceClient.OpenFileAsync(file.StorageURL);
        }

        /// <summary>
        /// Contains and Remove use the item's equality. A file not in the list changes nothing, and
        /// Remove deletes only the first match.
        /// </summary>
        public void OnDeleteFile(FileStorageModel fileResult)
        {
            if (this.Files.Contains(fileResult) == true)
            {
                var files = new List<FileStorageModel>();
                foreach (FileStorageModel fileStorage in this.Files)
                {
                    files.Add(fileStorage);
                }

                files.Remove(fileResult);

                this.Files = files;
            }
        }
    }
}
