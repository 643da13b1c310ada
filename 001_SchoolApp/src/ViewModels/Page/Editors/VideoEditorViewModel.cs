/*
 * Edits a list of uploaded videos for one owner record. Init copies the owner ID, the storage
 * type, the header and the starting videos from VideoEditorInitData, and after that any add or
 * remove in Videos enables saving. Picking a video checks its size against the session's limit,
 * uploads it to storage and appends it along with its placeholders. Save passes the current list
 * to the caller's ApplyAction and navigates back. Init must run before the commands, because they
 * rely on the fields it sets.
 */
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using SchoolApp.Base.Helpers;
using SchoolApp.Models;
using SchoolApp.Base.Page;
using Acr.UserDialogs;
using SchoolApp.Shared.Helpers;
using System;
using Sentry;
using SchoolApp.Resx;
using SchoolApp.Base.ViewModels;
using NativeMedia;

namespace SchoolApp.ViewModels.Page.Editors;

public class VideoEditorViewModel : BasePageModel
{
    public ICommand SelectVideoCommand
    {
        get
        {
            return new Command(async () =>
            {
                await OnSelectVideo();
            });
        }
    }

    public ICommand DeleteVideoCommand
    {
        get
        {
            return new Command<ExtendedFileStorageModel>(OnDeleteVideo);
        }
    }

    private string _HeaderText;
    public string HeaderText
    {
        get
        {
            return _HeaderText;
        }
        set
        {
            _HeaderText = value;
            RaisePropertyChanged("HeaderText");
        }
    }

    private ObservableCollection<ExtendedFileStorageModel> _Videos;
    public ObservableCollection<ExtendedFileStorageModel> Videos
    {
        get
        {
            return _Videos;
        }
        set
        {
            _Videos = value;
            RaisePropertyChanged("Videos");
        }
    }

    Action<List<ExtendedFileStorageModel>> _ApplyAction { get; set; }
    int _ID { get; set; }
    StoreFileType _StoreFileType { get; set; }

    public override void Init(object initData)
    {
        base.Init(initData);

        if (initData is VideoEditorInitData param)
        {
            _ApplyAction = param.ApplyAction;
            _ID = param.ID;
            _StoreFileType = param.StoreFileType;
            HeaderText = param.HeaderText;
            // A null starting list becomes an empty collection, so the handler attached below
            // always has a collection to watch.
            Videos = new ObservableCollection<ExtendedFileStorageModel>(param.Videos ?? new List<ExtendedFileStorageModel>());
            Videos.CollectionChanged += (s, e) =>
            {
                IsSaveButtonEnabled = true;
            };
        }
    }

    protected override async void OnSave()
    {
        using (new BusyViewModelHelper())
        {
            // ApplyAction receives a copy of the list, so later changes to Videos do not affect
            // it.
            _ApplyAction.Invoke(Videos.ToList());
        }
        // Saving is turned off before going back, so the same changes are not applied twice.
        IsSaveButtonEnabled = false;
        await Base.Page.PageNavigation.BackAsync();
    }

    async Task OnSelectVideo()
    {
        await FileHelper.Pick(ProcessVideo, MediaFileType.Video, true);
    }

    async Task ProcessVideo(List<IMediaFile> videos)
    {
        try
        {
            using (var busy = new BusyViewModelHelper())
            {
                if (videos?.Any() == true)
                {
                    // Only the first file is processed, even when several are picked.
                    IMediaFile video = videos.First();
                    int? maxVideoSizeMb = ServiceHelper.GetService<Base.Session.ISession>()?.SchoolDataModel?.AppStyle?.AppConfigurationModel?.MaxVideoSizeMb;
                    using (Stream stream = await video.OpenReadAsync())
                    {
                        // Converts bytes to megabytes using 1024 × 1024; for example, 52,428,800
                        // bytes gives 50 MB. If the session has no limit, maxVideoSizeMb is null
                        // and the lifted comparison is false, so no size check applies.
                        float fileSizeMb = stream.Length / 1048576f;
                        if (fileSizeMb > maxVideoSizeMb)
                        {
                            // The busy indicator is hidden before the alert so the alert is not
                            // covered.
                            await busy.SafeHideAsync();
                            string errorText = string.Format(ResourceStrings.VideoSizeIsBiggerThanMaximumMBSize, maxVideoSizeMb);
                            await UserDialogs.Instance.AlertAsync(":( " + errorText, ResourceStrings.UploadError, ResourceStrings.OK);
                            return;
                        }

                        var extension = video.GetExtension();
                        var name = video.GetFileName("Video");

                        // Uploads under the current school ID, or 0 when none is set. A null
                        // result adds nothing to the list.
                        FileStorageModel fileStorageModel = await new StoreAzureHelper(SchoolHelper.SchoolId.GetValueOrDefault()).StoreStreamWithName(_ID, stream, _StoreFileType, name);
                        if (fileStorageModel != null)
                        {
                            if (Videos == null)
                            {
                                Videos = new ObservableCollection<ExtendedFileStorageModel>();
                            }

                            var newItem = fileStorageModel.ToExtended();
                            Videos.Add(newItem);

                            // Placeholders are fetched only for the new item; the videos already
                            // in the list are left alone.
                            VideoHelper.FetchPlaceholders(new List<ExtendedFileStorageModel>() { newItem });
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Failures are reported to Sentry only; the user gets no message.
            SentrySdk.CaptureException(ex);
        }
    }

    void OnDeleteVideo(ExtendedFileStorageModel model)
    {
        if (model != null)
        {
            try
            {
                if (model != null)
                {
                    // Removing an item fires CollectionChanged, which enables the save button.
                    Videos.Remove(model);
                }
            }
            catch (Exception e)
            {
                SentrySdk.CaptureException(e);
            }
        }
    }
}
