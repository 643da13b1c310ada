/*
 * Shows one pupil's profile, received through PupilProfileInitialData in Init. Init works out
 * whether the photo can be edited from the caller's flag, the school's photo setting and the
 * current user's group. It offers subscriptions only when editing is allowed and the school has
 * parent subscriptions. For parents and pupils it adds a QR code button when the app configuration
 * enables it and the pupil has a person code. Editing opens a photo selector whose save callback
 * uploads the photo and updates Pupil.Photo when the upload succeeds.
 */
using Microsoft.Maui.Controls;
using SchoolApp.Base;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Localization;
using SchoolApp.Base.Page;
using SchoolApp.Base.Popups;
using SchoolApp.Base.RestService;
using SchoolApp.Base.Session;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.Resx;
using SchoolApp.RestService;
using SchoolApp.Shared.Helpers;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Command = Microsoft.Maui.Controls.Command;

namespace SchoolApp.ViewModels.Pupils;

internal class PupilProfileViewModel : BasePageModel
{
    private Pupil _Pupil;
    private bool _IsPhotoEditable;
    private bool _HasParentSubscriptions;

    public override void Init(object initData)
    {
        base.Init(initData);

        var session = ServiceHelper.GetService<ISession>();

        // Init requires a PupilProfileInitialData; any other initData gives null here, and the
        // next line dereferences it.
        var data = initData as PupilProfileInitialData;
        Pupil = data.Pupil;

        // With no school settings loaded, the least restrictive mode, PupilAndParent, applies.
        var _photoEditType = session?.School?.SchoolSettings?.PersonSettings?.PhotoEditingType ?? PhotoEditingType.PupilAndParent;

        // A pupil user may edit only under PupilAndParent; any other group, null included, may
        // edit unless the mode is NoEdit.
        Func<UserGroupType?, bool> func = (type) =>
        {
            return type switch
            {
                UserGroupType.Pupil => _photoEditType == PhotoEditingType.PupilAndParent,
                _ => _photoEditType != PhotoEditingType.NoEdit,
            };
        };

        IsPhotoEditable = data.IsPhotoEditable && func(UserGroup);
        // Subscriptions follow photo editing, so a caller that passes IsPhotoEditable false also
        // hides subscriptions.
        HasParentSubscriptions = IsPhotoEditable && ServiceHelper.GetService<ISession>().School?.SchoolSettings?.HasParentSubscriptions == true;

        if (session?.SchoolDataModel?.AppStyle?.AppConfigurationModel?.ShowPupilQRCode == true)
        {
            if (UserGroup == UserGroupType.Parent || UserGroup == UserGroupType.Pupil)
            {
                // The QR code encodes the person code, so without one the button is not added.
                if (!string.IsNullOrEmpty(Pupil.PersonCode))
                {
                    TopMenuCommands = new List<TopMenuCommand>()
                    {
                        new TopMenuCommand("\uf029", new Command(OnQRCode))
                    };
                }
            }
        }
    }

    public ICommand EditPhotoCommand => new Command(OnEditPhoto);
    public ICommand OpenSubscriptionsCommand => new Command(OnOpenSubscriptions);

    public Pupil Pupil
    {
        get { return _Pupil; }
        set
        {
            _Pupil = value;
            RaisePropertyChanged(nameof(Pupil));
        }
    }

    public bool IsPhotoEditable
    {
        get { return _IsPhotoEditable; }
        set
        {
            _IsPhotoEditable = value;
            RaisePropertyChanged(nameof(IsPhotoEditable));
        }
    }

    public bool HasParentSubscriptions
    {
        get { return _HasParentSubscriptions; }
        set
        {
            _HasParentSubscriptions = value;
            RaisePropertyChanged(nameof(HasParentSubscriptions));
        }
    }

    private async void OnEditPhoto()
    {
        if(IsPhotoEditable)
        {
            // The popup gets the key "pupil" plus the pupil ID, the current photo loaded from its
            // storage URL (or none) and OnPhotoSaved as the save callback.
            await PopupPageNavigation.NavigateAsync<PhotoSelectorPopupPage>(new PhotoSelectorPopupPage(new PhotoSelectorViewModel("pupil" + Pupil.Id.ToString(), Pupil.Photo != null ? ImageSource.FromUri(new Uri(Pupil.Photo.StorageURL)) : null, OnPhotoSaved)));
        }
    }

    private async void OnPhotoSaved(FileStorageModel photo)
    {
        using var helper = new BusyHelper(this, "");

        // Nothing is uploaded unless validation passes and a connection is available; the
        // connection check shows a message when it fails.
        if (Validate() && RestServiceClient.VerifyConnection(ConnectionMissingAction.ConnectionMessage, true, "ProfileSave"))
        {
            var model = new UserPhotoUpdateModel()
            {
                ItemID = Pupil.Id,
                Photo = photo,
                UserType = UserGroupType.Pupil
            };

            var success = await ServiceHelper.GetService<IUserService>().UpdateUserPhoto(model);
            // Pupil.Photo changes only when the service reports success, so a failed upload leaves
            // the old photo shown.
            if (success.Content)
            {
                Pupil.Photo = photo;
            }
        }
    }

    private async void OnOpenSubscriptions()
    {
        // The page is opened in mobile mode for this pupil, and its callback clears the pupils
        // cache so changed subscriptions are loaded fresh.
        await PopupPageNavigation.NavigateAsync<WebPopupPage>(new WebPopupPage(new WebViewModel($"/Subscriptions?pupilID={Pupil.Id}&isMobile=true", ResourceStrings.Subscriptions, () => CacheManager.Instance.ClearPupilsCache())));
    }

    private async void OnQRCode()
    {
        // The person code is checked again because the button command can run after Pupil has
        // changed.
        if (!string.IsNullOrEmpty(Pupil?.PersonCode))
        {
            await PopupPageNavigation.NavigateAsync<QRCodePopupPage>(new QRCodePopupPage(new QRCodeViewModel(Pupil.PersonCode)));
        }
    }
}
