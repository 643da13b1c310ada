/*
 * Lets the user build a list of stored files for one record. Init copies the caller's list and
 * settings from FileEditorInitData. Picking a file uploads it through StoreAzureHelper and appends
 * the returned model, and delete removes an entry. Any change to the collection enables saving,
 * and OnSave hands a copy of the list to the caller's callback and then navigates back. Every path
 * that changes the count applies the same one-file rule to ShowAddButton, and Init must run first
 * because the commands depend on the callback, ID and file type it stores.
 */
using SchoolApp.Base.Page;
using SchoolApp.Base.ViewModels;
using SchoolApp.Resx;
using SchoolApp.Shared.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using NativeMedia;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;
using SchoolApp.Shared;
using Sentry;
using SchoolApp.Base.Helpers;

namespace SchoolApp.ViewModels.Page.Editors
{
    public class FileEditorViewModel : BasePageModel
    {
        #region  Fileds

        /// <summary>
        /// Callback supplied by the opener of the page; it receives the final list when the user
        /// saves.
        /// </summary>
        private Action<List<FileStorageModel>> _ApplyAction { get; set; }

        /// <summary>
        /// When true, the add button is hidden once exactly one file is present.
        /// </summary>
        private bool _OneFileAllowed { get; set; }

        private int _ID { get; set; }

        private StoreFileType _StoreFileType { get; set; }

        private bool _ShowAddButton;
        private string _HeaderText;
        private ObservableCollection<FileStorageModel> _Files;

        #endregion

        #region Properties
        public ICommand SelectFileCommand => new Command(OnSelectFile);
        public ICommand DeleteFileCommand => new Command<FileStorageModel>(OnDeleteFile);


        public bool ShowAddButton
        {
            get => _ShowAddButton;
            set
            {
                _ShowAddButton = value;
                RaisePropertyChanged(nameof(ShowAddButton));
            }
        }

        public string HeaderText
        {
            get => _HeaderText;
            set
            {
                _HeaderText = value;
                RaisePropertyChanged(nameof(HeaderText));
            }
        }

        public ObservableCollection<FileStorageModel> Files
        {
            get => _Files;
            set
            {
                _Files = value;
                RaisePropertyChanged(nameof(Files));
            }
        }
        #endregion

        #region  Methodes

        public override void Init(object initData)
        {
            base.Init(initData);

            if (initData is FileEditorInitData editorData)
            {
                _ApplyAction = editorData.ApplyAction;
                _OneFileAllowed = editorData.OneFileAllowed;
                _ID = editorData.ID;
                _StoreFileType = editorData.StoreFileType;

                HeaderText = editorData.HeaderText;
                // The list is copied into a new collection, so edits stay local until OnSave; a
                // null list becomes an empty collection.
                Files = new ObservableCollection<FileStorageModel>(editorData.Files ?? new List<FileStorageModel>());

                // The add button is hidden only when one file is allowed and exactly one is
                // present: with OneFileAllowed, 1 file gives false and 0 files gives true.
                if (_OneFileAllowed && Files.Count == 1)
                    ShowAddButton = false;
                else
                    ShowAddButton = true;

                // Attached to the collection created here; any later add or remove on it enables
                // the save button.
                Files.CollectionChanged += (s, e) =>
                {
                    IsSaveButtonEnabled = true;
                };
            }
        }

        protected override async void OnSave()
        {
            using (new BusyViewModelHelper())
            {
                // A snapshot list is passed, so later changes to Files do not reach the list the
                // caller received.
                _ApplyAction.Invoke(Files.ToList());
            }
            // Save is turned off again before the page is left.
            IsSaveButtonEnabled = false;
            await PageNavigation.BackAsync();
        }

        private async void OnSelectFile()
        {
            using (new BusyViewModelHelper())
            {
                try
                {
                    var fileData = await FilePicker.PickAsync(new PickOptions
                    {
                        FileTypes = new FilePickerFileType(
                            new Dictionary<DevicePlatform, IEnumerable<string>>
                            {
                                { DevicePlatform.Android, null },
                                { DevicePlatform.iOS, null }
                            }),
                        PickerTitle = ResourceStrings.SelectAFileToImport
                    });

                    // A null result means the picker was dismissed without a choice, and nothing
                    // is uploaded.
                    if (fileData == null)
                        return;

                    // Uploads the opened stream under the current school (the default value when
                    // no school id is set) and returns the stored file model, or null.
                    var result = await new StoreAzureHelper(SchoolHelper.SchoolId.GetValueOrDefault()).
                        StoreStreamWithName(_ID, await fileData.OpenReadAsync(), _StoreFileType, fileData.FileName);

                    if (result != null)
                    {

                        var files = Files ?? new ObservableCollection<FileStorageModel>();
                        files.Add(result);
                        // Reassigning raises PropertyChanged for Files even though the instance is
                        // the same one.
                        Files = files;

                        if (_OneFileAllowed && Files.Count == 1)
                            ShowAddButton = false;
                        else
                            ShowAddButton = true;
                    }
                }
                catch (Exception ex)
                {
                    // Picker and upload failures are reported to Sentry and swallowed; the using
                    // block still ends the busy state.
                    SentrySdk.CaptureException(ex);
                }
            }
        }

        private void OnDeleteFile(FileStorageModel model)
        {
            if (model != null)
            {
                var files = Files;
                // Removing from the collection fires CollectionChanged, which enables save.
                files.Remove(model);
                Files = files;

                if (_OneFileAllowed && Files.Count == 1)
                    ShowAddButton = false;
                else
                    ShowAddButton = true;
            }
        }
        #endregion
    }

    /// <summary>
    /// Parameters read by Init; ApplyAction receives the edited list when the user saves.
    /// </summary>
    public class FileEditorInitData
    {
        public int ID { get; set; }
        public string HeaderText { get; set; }
        public List<FileStorageModel> Files { get; set; }
        public StoreFileType StoreFileType { get; set; }
        public System.Action<List<FileStorageModel>> ApplyAction { get; set; }
        public bool OneFileAllowed { get; set; }
    }

}
