/*
 * Backs a popup where the user assembles a list of stored files and hands it back to the caller.
 * The constructor copies the incoming files into an observable collection. Picking a file uploads
 * its stream through StoreAzureHelper under the given id and file type, then appends the returned
 * model; delete removes one entry. Save passes a list copy to the apply callback and closes the
 * popup, while cancel only closes it. In one-file mode the add button is hidden whenever the list
 * holds exactly one file.
 */
using SchoolApp.Base.Helpers;
using SchoolApp.Base.ViewModels;
using SchoolApp.Resx;
using SchoolApp.Shared.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Microsoft.AppCenter.Crashes;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SchoolApp.Base.Popups
{
    public class FileEditorViewModel : PropertyChangedBase
    {
        public FileEditorViewModel(Action<List<FileStorageModel>> applyAction, int id, List<FileStorageModel> files, StoreFileType storeFileType, string headerText, bool oneFileAllowed = false)
        {
            _ApplyAction = applyAction;
            _OneFileAllowed = oneFileAllowed;
            _ID = id;
            _StoreFileType = storeFileType;
            HeaderText = headerText;
            // A null list becomes an empty collection, and because the items are copied into a new
            // collection, adding or removing here does not change the caller's list.
            Files = new ObservableCollection<FileStorageModel>(files ?? new List<FileStorageModel>());

            // The check is an exact count of one: in one-file mode one file hides the button,
            // while zero or two keep it visible.
            if (_OneFileAllowed && Files.Count == 1)
            {
                ShowAddButton = false;
            }
            else
            {
                ShowAddButton = true;
            }
        }

        /// <summary>
        /// Each read of these properties builds a new Command instance.
        /// </summary>
        public ICommand CancelCommand => new Command(OnCancel);

        public ICommand SaveCommand => new Command(OnSave);

        public ICommand SelectFileCommand => new Command(OnSelectFile);

        public ICommand DeleteFileCommand => new Command<FileStorageModel>(OnDeleteFile);

        public bool ShowAddButton
        {
            get => _ShowAddButton;
            set => SetField(ref _ShowAddButton, value);
        }

        public string HeaderText
        {
            get => _HeaderText;
            set => SetField(ref _HeaderText, value);
        }

        public ObservableCollection<FileStorageModel> Files
        {
            get => _Files;
            set => SetField(ref _Files, value);
        }

        private bool _ShowAddButton;
        private string _HeaderText;
        private ObservableCollection<FileStorageModel> _Files;

        private async void OnCancel()
        {
            // Popping only when the popup stack is non-empty keeps a repeated tap from popping
            // with nothing open.
            if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0)
            {
                await Application.Current.MainPage.Navigation.PopPopupAsync();
            }
        }

        private async void OnSave()
        {
            // The callback runs before the popup closes and receives a snapshot list, not the
            // observable collection itself.
            _ApplyAction(Files.ToList());

            if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0)
            {
                await Application.Current.MainPage.Navigation.PopPopupAsync();
            }
        }

        private async void OnSelectFile()
        {
            // The busy helper wraps the whole pick-and-upload flow and is disposed on every exit,
            // including the early return for a cancelled pick.
            using (new BusyViewModelHelper())
            {
                try
                {
                    var fileData = await FilePicker.PickAsync(new PickOptions
                    {
                        FileTypes = new FilePickerFileType(
                        new System.Collections.Generic.Dictionary<DevicePlatform, IEnumerable<string>>
                        {
                            {DevicePlatform.Android, null},
                            {DevicePlatform.iOS, null},
                        }),
                        PickerTitle = ResourceStrings.SelectAFileToImport
                    });

                    // A null result means the user dismissed the picker, so nothing is uploaded.
                    if (fileData == null)
                    {
                        return;
                    }

                    // With no school id set, GetValueOrDefault passes the type's default value.
                    var helper = new StoreAzureHelper(SchoolHelper.SchoolId.GetValueOrDefault());

                    // The stream is stored under this popup's id and file type with the picked
                    // file's original name; a null result leaves the list unchanged.
                    var data = await helper.StoreStreamWithName(_ID, await fileData.OpenReadAsync(), _StoreFileType, fileData.FileName);

                    if (data != null)
                    {
                        Files ??= new ObservableCollection<FileStorageModel>();
                        Files.Add(data);
                        Files = Files;

                        if (_OneFileAllowed && Files.Count == 1)
                        {
                            ShowAddButton = false;
                        }
                        else
                        {
                            ShowAddButton = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Failures from picking or uploading are reported to App Center so they do not
                    // escape this async void handler.
                    Crashes.TrackError(ex);
                }
            }
        }

        private void OnDeleteFile(FileStorageModel model)
        {
            // A null command parameter is ignored.
            if (model != null)
            {
                Files.Remove(model);
                Files = Files;

                // Re-evaluated after removal: in one-file mode, deleting one of two files hides
                // the button.
                if (_OneFileAllowed && Files.Count == 1)
                {
                    ShowAddButton = false;
                }
                else
                {
                    ShowAddButton = true;
                }
            }
        }

        /// <summary>
        /// Set once in the constructor and invoked only by save.
        /// </summary>
        Action<List<FileStorageModel>> _ApplyAction { get; set; }
        bool _OneFileAllowed { get; set; }
        int _ID { get; set; }
        StoreFileType _StoreFileType { get; set; }
    }
}
