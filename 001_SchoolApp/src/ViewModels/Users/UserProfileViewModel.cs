/*
 * Backs the user profile screen. Init reads the session, stored preferences and the signed-in
 * account to fill display properties, visibility flags and the language and time-zone labels, and
 * RefreshAsync reloads the name, photo and location plus either the parent's pupils or the
 * teacher's custom data from services. Commands open pickers, popups or pushed pages; picker
 * results come back through callbacks that write preferences or switch location, and their toasts
 * say the language or time zone changes after restart. Saving the email or photo passes validation
 * and a connection check, then updates the cached AccountManager user only when the service
 * reports success. Init must run before the other members, since it creates Email and loads the
 * language and time-zone lists they read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Localization;
using SchoolApp.Base.Page;
using SchoolApp.Base.Popups;
using SchoolApp.Base.RestService;
using SchoolApp.Base.Session;
using SchoolApp.Base.Validations;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.Models.PickerModels;
using SchoolApp.Pages.Library;
using SchoolApp.Pages.Pupils;
using SchoolApp.Pages.Users;
using SchoolApp.RestService;
using SchoolApp.Resx;
using SchoolApp.Shared.Helpers;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;
using ZXing.Net.Maui;
using ZXing.Net.Maui.Controls;

namespace SchoolApp.ViewModels.Users;

/// <summary>
/// Uses inherited members it does not define, such as HasRight, Validate, IsBusy, UserGroup,
/// PushPageModel and TopMenuCommands.
/// </summary>
class UserProfileViewModel : BasePageModel
{
    #region Fields

    private List<Pupil> _Pupils;
    /// <summary>
    /// Language choices built in Init. applySelectedLanguageResult maps a picked ItemID back to a
    /// name through this list, so its IDs must match the ones OnChangeLanguage builds (1 English, 2
    /// Ukrainian, 3 Russian).
    /// </summary>
    List<SimpleInfo> _Languages = new List<SimpleInfo>();
    /// <summary>
    /// Time zones loaded in Init. OnChangeTimeZone builds its picker items from this list, and
    /// applySelectedTimeZoneResult resolves the pick by Id against it.
    /// </summary>
    List<TimeZoneModel> _TimeZones = new List<TimeZoneModel>();
    private List<CustomDataBaseModel> _CustomData;
    private bool _ShowChangePassword = false;
    private bool _HasDeactivate = false;
    private bool _IsNewVersionAvailable = false;
    private bool _AllowEditingProfileImage = false;
    private bool _IsNotificationVisible = false;
    private bool _IsSiteVisible = false;
    private bool _IsAnonymousMessageVisible;
    private string _AppVersion = "";
    private string _FullName;
    private ValidatableObject<string> _Email;
    private string _SelectedLanguageName;
    private string _SelectedTimeZoneName;
    private FileStorageModel _Photo;
    private string _Location;
    private bool _IsNotTestUser;
    private int? _libraryResourceID;

    #endregion

    #region Constructors

    public UserProfileViewModel() : base()
    {

    }

    #endregion

    #region Methods

    public override void Init(object initData = null)
    {
        base.Init(initData);

        // Init creates a new ValidatableObject each time it runs. AddValidations, called at the
        // end, therefore attaches its two rules to a fresh object and never adds them twice to the
        // same one.
        Email = new ValidatableObject<string>();
        AppVersion = App.AppVersion;

        var school = ServiceHelper.GetService<ISession>().School?.SchoolSettings;

        // school may be null here. The flag is true only when CompareVersion returns Greater for
        // the school's configured version against AppVersion.
        var versionCompire = (school?.Version).CompareVersion(AppVersion);
        IsNewVersionAvailable = versionCompire == VersionCompareType.Greater;

        // These "*" values stay only when there is no current authentication or no current user.
        // The blocks further down overwrite them otherwise.
        FullName = "*";
        Email.Value = "*";
        _Languages = new List<SimpleInfo>()
            {
                new SimpleInfo() { Id = 1, Name = "English" },
                new SimpleInfo() { Id = 2, Name = "Українська" }
            };

        // Russian is offered unless the school sets HideRuLanguage. With no school settings at
        // all, it is offered.
        if (!(school?.HideRuLanguage ?? false))
        {
            _Languages.Add(new SimpleInfo() { Id = 3, Name = "Русский" });
        }
        // The saved locale defaults to SchoolHelper.DefaultLocale. A locale that matches none of
        // the three cases leaves SelectedLanguageName unset.
        string saveLocale = Preferences.Default.Get(AccountManager.LOCALE_KEY, SchoolHelper.DefaultLocale);
        switch (saveLocale)
        {
            case var locale when locale == SchoolHelper.DefaultLocale:
                SelectedLanguageName = _Languages.FirstOrDefault(x => x.Id == 1).Name;
                break;
            case "uk":
                SelectedLanguageName = _Languages.FirstOrDefault(x => x.Id == 2).Name;
                break;
            case "ru":
                // Id 3 is absent when Russian is hidden. The lookup can then yield null, and the
                // label becomes null.
                SelectedLanguageName = _Languages.FirstOrDefault(x => x.Id == 3)?.Name;
                break;
        }



        // Loaded from ITimeZoneService on each Init, replacing the empty list from the field
        // initializer.
        _TimeZones = ServiceHelper.GetService<ITimeZoneService>().GetTimeZones();

        // Label rule: use ShortName when it is non-empty, otherwise Name. A missing key, or a
        // stored Id not found in _TimeZones, shows NoInformation. Example: a stored Id whose zone
        // has an empty ShortName shows that zone's Name.
        if (Preferences.Default.ContainsKey(AccountManager.TIMEZONE_KEY))
        {
            var timeZoneId = Preferences.Default.Get<string>(AccountManager.TIMEZONE_KEY, "");
            var currentTimeZone = _TimeZones.Where(x => x.Id == timeZoneId).FirstOrDefault();
            if (currentTimeZone != null)
            {
                SelectedTimeZoneName = string.IsNullOrEmpty(currentTimeZone.ShortName) ? currentTimeZone.Name : currentTimeZone.ShortName;
            }
            else
            {
                SelectedTimeZoneName = SchoolApp.Resx.ResourceStrings.NoInformation;
            }
        }
        else
        {
            SelectedTimeZoneName = SchoolApp.Resx.ResourceStrings.NoInformation;
        }

        // Change password is shown only for identifier logins that also hold the
        // ShowChangePasswordMenu right. Email takes the login identifier.
        if (AccountManager.Instance.CurrentUserAuthentication != null)
        {
            ShowChangePassword = AccountManager.Instance.CurrentUserAuthentication.LoginType == LoginType.Identifier && HasRight(Right.ShowChangePasswordMenu);
            Email.Value = AccountManager.Instance.CurrentUserAuthentication.Identifier;
        }

        if (AccountManager.Instance.CurrentUser != null)
        {
            // The notification entry is visible only to parents.
            IsNotificationVisible = AccountManager.Instance.CurrentUser.UserType == UserGroupType.Parent;
            FullName = AccountManager.Instance.CurrentUser.FullName;
            Photo = AccountManager.Instance.CurrentUser.Photo;

            FilterLocations();
        }

        // Must follow the Email assignment above, because CheckIsSiteVisible compares Email.Value
        // against a fixed demo address.
        CheckIsSiteVisible();

        var session = ServiceHelper.GetService<ISession>();
        // This is the only place the flag is set. It is never reset, so it keeps its initial false
        // when the right is missing.
        if (HasRight(Right.ShowAnotherSendNotMenu))
        {
            IsAnonymousMessageVisible = true;
        }

        // A missing current user counts as not a test user.
        IsNotTestUser = !(AccountManager.Instance.CurrentUser?.IsTestUser() ?? false);

        // The QR top-menu button appears only when the app configuration enables pupil QR codes,
        // the user is not a test user, and PersonCode is non-empty. OnQRCode checks PersonCode
        // again before opening the popup.
        if (session?.SchoolDataModel?.AppStyle?.AppConfigurationModel?.ShowPupilQRCode == true && IsNotTestUser)
        {
            if (!string.IsNullOrEmpty(AccountManager.Instance.CurrentUser?.PersonCode))
            {
                TopMenuCommands = new List<TopMenuCommand>() { new TopMenuCommand("\uf029", new Command(OnQRCode))};
            }
        }

        // Missing settings fall back to the enum's default value. Pupils may edit only under
        // Allow; every other group may edit under any type except ForParentsOnly; test users never
        // may. Example: a pupil with ForParentsOnly gets false, and a teacher with Allow gets
        // true.
        var personPhotoEditingType = (session?.School?.SchoolSettings?.PersonSettings?.PhotoEditingType).GetValueOrDefault();
        AllowEditingProfileImage = (UserGroup == UserGroupType.Pupil ? personPhotoEditingType == PhotoEditingType.Allow : personPhotoEditingType != PhotoEditingType.ForParentsOnly) && IsNotTestUser;

        // Deactivation is offered only when the school's person settings enable it.
        HasDeactivate = session?.School?.SchoolSettings?.PersonSettings?.HasDeactivate ?? false;

        AddValidations();

    }

    /// <summary>
    /// Does nothing without a current user. Simple properties are set on the calling thread. The
    /// pupil and custom-data lists, filled after awaited service calls, are assigned through
    /// MainThread. Only parents and teachers load extra data.
    /// </summary>
    public async Task RefreshAsync()
    {
        if (AccountManager.Instance.CurrentUser != null)
        {
            CheckIsSiteVisible();
            IsNotificationVisible = AccountManager.Instance.CurrentUser.UserType == UserGroupType.Parent;
            FullName = AccountManager.Instance.CurrentUser.FullName;

            // IsNotTestUser is computed in Init, so Init must have run first. Test users get a
            // fixed placeholder image instead of their own photo.
            if (IsNotTestUser)
            {
                Photo = AccountManager.Instance.CurrentUser.Photo;
            }
            else
            {
                Photo = new FileStorageModel() { StorageURL = "https://assets.example/0-icons/User.png" };
            }

            FilterLocations();


            if (AccountManager.Instance.CurrentUser.UserType == UserGroupType.Parent)
            {
                // If the call returns null or no classes, Pupils keeps its previous value.
                var allPupil = await ServiceHelper.GetService<IPupilService>().GetAllByUser(false, ClassPupilGetType.Default);
                if (allPupil != null && allPupil.Any())
                {
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        // Flattens classes into pupils, each carrying its class's ID and name.
                        // Example: classes with 2 and 3 pupils give 5 entries, in class order.
                        // Missing custom data or documents become empty lists.
                        Pupils = allPupil.SelectMany(x => x.PupilList.Select(p => new { Class = x, Pupil = p }))
                         .Select(x => new Pupil
                         {
                             Birthday = x.Pupil.Birthday,
                             Class = new Class { Id = x.Class.ClassID, Name = x.Class.Name },
                             ClassId = x.Pupil.ClassID,
                             FullName = x.Pupil.FullName,
                             Id = x.Pupil.ID,
                             Photo = x.Pupil.Photo,
                             PersonCode = x.Pupil.PersonCode,
                             CustomData = x.Pupil.CustomData?.Select(c => new PupilCustomData(c.Name, c.Value.GetCustomDataValue())).ToList() ?? new List<PupilCustomData>(),
                             Documents = x.Pupil.Documents?.Select(d => new PupilDocument { Name = d.Name, Url = d.StorageURL }).ToList() ?? new List<PupilDocument>(),
                             RequirePayment = x.Pupil.RequirePayment
                         })
                         .ToList();
                    });
                }
            }
            else if (AccountManager.Instance.CurrentUser.UserType == UserGroupType.Teacher)
            {
                var teacherProfile = await ServiceHelper.GetService<ITeacherService>().GetProfileByUser();
                // With no profile or no custom data, the else branch sets CustomData to an empty
                // list, so entries from an earlier refresh do not remain.
                if (teacherProfile != null && teacherProfile.CustomData != null && teacherProfile.CustomData.Any())
                {
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        List<CustomDataBaseModel> customData = new List<CustomDataBaseModel>();

                        // Null entries are dropped before ordering. OrderBy is stable, so items
                        // with the same Type keep their server order.
                        teacherProfile.CustomData = teacherProfile.CustomData.Where(x => x != null).ToList();

                        foreach (var item in teacherProfile.CustomData.OrderBy(x => x.Type))
                        {
                            // A Files item holds a JSON list of files. Each file with a non-empty
                            // URL becomes its own row under the item's Name. Example: two valid
                            // files under one item give two rows with the same Name. JSON that
                            // cannot be parsed makes GetFileModel return null and adds nothing.
                            if (item.Type == CustomDataValueType.Files.GetHashCode())
                            {
                                var fileList = GetFileModel(item.Value);
                                if (fileList != null && fileList.Any())
                                {
                                    foreach (var file in fileList)
                                    {
                                        if (file != null && !string.IsNullOrEmpty(file.StorageURL))
                                        {
                                            customData.Add(new CustomDataFileModel() { Name = item.Name, FileUrl = file.StorageURL });
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Other items are shown only when their value is non-empty,
                                // formatted through GetCustomDataValue.
                                if (!string.IsNullOrEmpty(item.Value))
                                {
                                    customData.Add(new CustomDataTextModel() { Name = item.Name, Value = item.Value.GetCustomDataValue() });
                                }
                            }
                        }

                        CustomData = customData;
                    });
                }
                else
                {
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        CustomData = new List<CustomDataBaseModel>();
                    });
                }
            }
        }
    }            

    /// <summary>
    /// The site link shows only when sync reports online and authenticated, the email is not the
    /// demo address, and the school enables ShowSiteOnMobile. Missing settings hide it.
    /// </summary>
    private void CheckIsSiteVisible()
    {
        var session = ServiceHelper.GetService<ISession>();
        IsSiteVisible = SyncManager.Instance.IsOnlineAndAuthenticated && 
            Email?.Value != "demo@user.example" && 
            (session.School?.SchoolSettings?.PersonSettings?.ShowSiteOnMobile ?? false);
    }

    /// <summary>
    /// Location is shown only for users with more than one location, as the name of the location
    /// matching LocationID. Example: a single location, or a LocationID not in the list, gives
    /// null, which also clears any earlier value.
    /// </summary>
    private void FilterLocations()
    {
        var user = AccountManager.Instance.CurrentUser;
        if(user?.Locations?.Count > 1)
        {
            var location = user.Locations.FirstOrDefault(x => x.ID == user.LocationID);
            if(location != null)
            {
                Location = location.Name;
            }
            else
            {
                Location = null;
            }
        }
        else
        {
            Location = null;
        }
    }

    #endregion

    #region ICommand

    /// <summary>
    /// Each of these getters builds a new Command on every read. The async ones wrap a
    /// Task-returning handler in a lambda.
    /// </summary>
    public ICommand SignOutCommand
    {
        get { return new Command(OnSignOut); }
    }

    public ICommand DeactivateCommand
    {
        get { return new Command(OnDeactivate); }
    }

    public ICommand ChangePasswordCommand
    {
        get { return new Command(OnChangePassword); }
    }

    public ICommand ChangeLanguageCommand
    {
        get { return new Command(async () => await OnChangeLanguage()); }
    }

    public ICommand ChangeTimeZoneCommand
    {
        get { return new Command(async () => await OnChangeTimeZone()); }
    }

    public ICommand OpenNotificationMessagesCommand
    {
        get { return new Command(OnOpenNotificationMessages); }
    }

    public ICommand ChangeNotificationCommand
    {
        get { return new Command(OnChangeNotification); }
    }

    public ICommand OpenPupilProfileCommand
    {
        get { return new Command<Pupil>(OnOpenPupilProfile); }
    }

    public ICommand EditPhotoCommand
    {
        get { return new Command(OnEditPhoto); }
    }

    public ICommand GoToSiteCommand
    {
        get { return new Command(OnGoToSite); }
    }

    public ICommand OpenAnonymousMessageCommand
    {
        get { return new Command(OnOpenAnonymousMessage); }
    }

    public ICommand ChangeLocationCommand
    {
        get { return new Command(async () => await OnChangeLocation()); }
    }

    public ICommand ConnectUserCommand
    {
        get { return new Command(async () => await OnConnectUser());  }
    }

    public ICommand ScanQRCodeCommand
    {
        get { return new Command(async () => await OnScanQRCode()); }
    }

    public ICommand VersionInfoCommand
    {
        get { return new Command(OnVersionInfo); }
    }

    #endregion

    #region Command Event

    /// <summary>
    /// Rebuilds its own picker list with the same IDs and the same HideRuLanguage rule as Init, so
    /// a picked ItemID maps back through _Languages. Unlike Init, a saved locale that matches no
    /// case preselects Ukrainian. If Russian is saved but hidden, no item is preselected.
    /// </summary>
    private async Task OnChangeLanguage()
    {
        var school = ServiceHelper.GetService<ISession>().School?.SchoolSettings;

        var languages = new List<ItemModel>()
            {
                new ItemModel() { ItemID = 1, ItemName = "English" },
                new ItemModel() { ItemID = 2, ItemName = "Українська" }
            };

        if (!(school?.HideRuLanguage ?? false))
        {
            languages.Add(new ItemModel() { ItemID = 3, ItemName = "Русский" });
        }

        ItemModel currentItem;
        switch (Preferences.Default.Get(AccountManager.LOCALE_KEY, SchoolHelper.DefaultLocale))
        {
            case var locale when locale == SchoolHelper.DefaultLocale:
                currentItem = languages.FirstOrDefault(x => x.ItemID == 1);
                break;
            case "ru":
                currentItem = languages.FirstOrDefault(x => x.ItemID == 3);
                break;
            case "uk":
            default:
                currentItem = languages.FirstOrDefault(x => x.ItemID == 2);
                break;
        }

        if (languages.Any())
        {
            ItemFilterPickerModel pickerModel = new ItemFilterPickerModel();
            pickerModel.Init(languages, currentItem, ResourceStrings.Language, ResourceStrings.Language, applySelectedLanguageResult);

            await pickerModel.ShowPicker();
        }
    }

    /// <summary>
    /// Picker callback. It stores the locale code for ItemID 1, 2 or 3 and leaves the preference
    /// unchanged for any other ID. It then shows a toast saying the language changes after restart.
    /// </summary>
    async Task applySelectedLanguageResult(ItemModel selectedItem)
    {

        SelectedLanguageName = _Languages.FirstOrDefault(x => x.Id == selectedItem.ItemID).Name;
        switch (selectedItem.ItemID)
        {
            case 1:
                Preferences.Default.Set(AccountManager.LOCALE_KEY, SchoolHelper.DefaultLocale);

                break;
            case 2:
                Preferences.Default.Set(AccountManager.LOCALE_KEY, "uk");

                break;
            case 3:
                Preferences.Default.Set(AccountManager.LOCALE_KEY, "ru");

                break;
        }

        Acr.UserDialogs.UserDialogs.Instance.Toast(ResourceStrings.LanguageWillBeChangedAfterRestart, TimeSpan.FromSeconds(Session.USERDIALOGS_TOAST_DURATION));
    }

    /// <summary>
    /// Picker items get sequential ItemIDs starting at 1, and ExternalID carries the time-zone Id
    /// used for matching. Example: three zones become ItemIDs 1, 2 and 3. With no stored key
    /// nothing is preselected, and with an empty list no picker opens.
    /// </summary>
    private async Task OnChangeTimeZone()
    {
        var customSources = new List<ItemModel>();
        var id = 1;
        foreach (var item in _TimeZones)
        {
            customSources.Add(new ItemModel() { ItemID = id++, ExternalID = item.Id, ItemName = item.DisplayName });
        }

        ItemModel currentItem = null;
        if (Preferences.Default.ContainsKey(AccountManager.TIMEZONE_KEY))
        {
            var timeZoneId = Preferences.Default.Get<string>(AccountManager.TIMEZONE_KEY, "");
            currentItem = customSources.Where(x => x.ExternalID == timeZoneId).FirstOrDefault();
        }

        if (customSources.Any())
        {
            ItemFilterPickerModel pickerModel = new ItemFilterPickerModel();
            pickerModel.Init(customSources, currentItem, ResourceStrings.TimeZone, ResourceStrings.TimeZone, applySelectedTimeZoneResult);

            await pickerModel.ShowPicker();
        }
    }

    /// <summary>
    /// Resolves the pick by ExternalID. An unmatched pick changes nothing and shows no toast. On a
    /// match, the label follows Init's ShortName-else-Name rule, and the zone's Id is stored.
    /// </summary>
    async Task applySelectedTimeZoneResult(ItemModel selectedItem)
    {
        var selectedTimeZone = _TimeZones.Where(x => x.Id == selectedItem.ExternalID).FirstOrDefault();
        if (selectedTimeZone != null)
        {
            SelectedTimeZoneName = string.IsNullOrEmpty(selectedTimeZone.ShortName) ? selectedTimeZone.Name : selectedTimeZone.ShortName;
            Preferences.Default.Set<string>(AccountManager.TIMEZONE_KEY, selectedTimeZone.Id);

            Acr.UserDialogs.UserDialogs.Instance.Toast(ResourceStrings.TimeZoneWillBeChangedAfterRestart, TimeSpan.FromSeconds(Session.USERDIALOGS_TOAST_DURATION));
        }
    }


    /// <summary>
    /// Runs inside BusyHelper, which is disposed when the block ends. Saves only when Email passes
    /// its rules and a connection is available, and sends an email-only update with EmailChanged
    /// set.
    /// </summary>
    protected override async void OnSave()
    {
        using (new BusyHelper(this, ""))
        {
            if (Validate() && RestServiceClient.VerifyConnection(ConnectionMissingAction.ConnectionMessage, true, "ProfileSave"))
            {
                UserUpdateModel model = new UserUpdateModel()
                {
                    ID = AccountManager.Instance.CurrentUser.ID,
                    EmailChanged = true,
                    Email = Email.Value
                };

                var result = await ServiceHelper.GetService<IUserService>().UpdateUser(model);

                // The cached user changes only after the service reports success. For identifier
                // logins the identifier is the email, so it is updated too and the session is
                // saved with it.
                if (result.Content)
                {
                    AccountManager.Instance.CurrentUser.Email = model.Email;

                    if (AccountManager.Instance.CurrentUserAuthentication.LoginType == LoginType.Identifier)
                    {
                        AccountManager.Instance.CurrentUserAuthentication.Identifier = model.Email;

                        await AccountManager.Instance.SaveUserToSession(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sign-out is attempted only when a connection is available.
    /// </summary>
    async void OnSignOut()
    {
        if (RestServiceClient.VerifyConnection(ConnectionMissingAction.ConnectionMessage, true, "OnSignOut"))
        {
            await AccountManager.Instance.SignOut(true, true);
        }
    }

    async void OnDeactivate()
    {
        // Deactivation runs inside the action passed to the confirmation popup. Its connection
        // check therefore runs when that action runs, not when the popup opens.
        await PopupPageNavigation.NavigateAsync(new QuestionPopupPage(new QuestionViewModel(async () =>
        {
            if (RestServiceClient.VerifyConnection(ConnectionMissingAction.ConnectionMessage, true, "OnDeactivate"))
                await AccountManager.Instance.DeactivateUser(true);
        }, ResourceStrings.DeleteUserMessage, ResourceStrings.Delete, ResourceStrings.DeleteUserNote)));

    }

    async void OnChangePassword()
    {
        // The password page opens only when a connection is available; notification settings below
        // are guarded the same way.
        if (RestServiceClient.VerifyConnection(ConnectionMissingAction.ConnectionMessage, true, "OnChangePassword"))
        {
            await PushPageModel<UserChangePasswordViewModel, UserChangePasswordPage>();
        }
    }

    async void OnOpenNotificationMessages()
    {
        await PushPageModel<NotificationMessagesViewModel, NotificationMessagesPage>();
    }

    async void OnChangeNotification()
    {
        if (RestServiceClient.VerifyConnection(ConnectionMissingAction.ConnectionMessage, true, "OnChangeNotificationCommand"))
        {
            await PushPageModel<UserNotificationViewModel, UserNotificationPage>();
        }
    }

    async void OnOpenPupilProfile(Pupil pupil)
    {
        // Any pupil picked from the list opens with photo editing enabled.
        await PushPageModel<Pupils.PupilProfileViewModel, PupilProfilePage>(
            new Pupils.PupilProfileInitialData()
            {
                Pupil = pupil, 
                IsPhotoEditable = true
            });
    }

    async void OnQRCode()
    {
        if (!string.IsNullOrEmpty(AccountManager.Instance.CurrentUser?.PersonCode))
        {
            // PersonCode is checked again because the QR button could be built in one Init and
            // used later.
            await PopupPageNavigation.NavigateAsync(new QRCodePopupPage(new QRCodeViewModel(AccountManager.Instance.CurrentUser.PersonCode)));
        }
    }

    /// <summary>
    /// Called at the end of Init, after Email is created. The empty-value rule is added before the
    /// format rule.
    /// </summary>
    void AddValidations()
    {
        Email.Validations.Add(new NotNullOrEmptyRule<string> { ValidationMessage = ResourceStrings.InputEMail });
        Email.Validations.Add(new EmailRule<string> { ValidationMessage = ResourceStrings.EMailIsNotCorrect });
    }

    async void OnEditPhoto()
    {
        // Guarded by AllowEditingProfileImage as computed in Init. The selector receives the
        // current photo as an image from its StorageURL, or null when there is no photo, and
        // reports the chosen photo through OnPhotoSaved.
        if (AllowEditingProfileImage)
        {
            await PopupPageNavigation.NavigateAsync(new PhotoSelectorPopupPage(new PhotoSelectorViewModel(AccountManager.Instance.CurrentUser.ID, Photo != null ? ImageSource.FromUri(new Uri(Photo.StorageURL)) : null, OnPhotoSaved)));
        }
    }

    async void OnPhotoSaved(FileStorageModel photo)
    {
        using (new BusyHelper(this, ""))
        {
            // Also requires Validate() to pass, so an invalid email field blocks the photo upload.
            // A null result or false Content leaves both the cached user and Photo unchanged.
            if (Validate() && RestServiceClient.VerifyConnection(ConnectionMissingAction.ConnectionMessage, true, "ProfileSave") && AccountManager.Instance.CurrentUser != null)
            {
                UserPhotoUpdateModel model = new UserPhotoUpdateModel()
                {
                    UserID = AccountManager.Instance.CurrentUser.ID,
                    Photo = photo,
                    UserType = AccountManager.Instance.CurrentUser.UserType
                };

                var result = await ServiceHelper.GetService<IUserService>().UpdateUserPhoto(model);

                if (result?.Content ?? false)
                {
                    AccountManager.Instance.CurrentUser.Photo = photo;

                    Photo = photo;
                }
            }
        }
    }

    async void OnGoToSite()
    {
        // With a token, the browser opens the site's LoginWithToken address with the token in the
        // query. Without one, it opens the site root. Failures go to Sentry, and nothing is shown
        // to the user.
        try
        {
            var tokenResult = await ServiceHelper.GetService<IGeneralService>().GetAuthToken();
            if (tokenResult != null && tokenResult.Content?.Token != null)
            {
                var url = RestServiceClient.GetOriginalSiteURL() + "/Account/LoginWithToken?token=" + tokenResult.Content.Token;

                await Microsoft.Maui.ApplicationModel.Browser.Default.OpenAsync(url, BrowserLaunchMode.SystemPreferred);
            }
            else
            {
                var url = RestServiceClient.GetOriginalSiteURL();
                await Microsoft.Maui.ApplicationModel.Browser.Default.OpenAsync(url, BrowserLaunchMode.SystemPreferred);
            }
        }
        catch (Exception ex)
        {
            Sentry.SentrySdk.CaptureException(ex);
        }
    }

    async void OnOpenAnonymousMessage()
    {
        await PopupPageNavigation.NavigateAsync(new AnonymousMessagePopupPage(new AnonymousMessageViewModel()));
    }

    async Task OnChangeLocation()
    {
        // Offers every location of the current user and preselects the one matching LocationID.
        // Without a locations list, no picker opens.
        var locations = AccountManager.Instance.CurrentUser?.Locations;
        if (locations != null)
        {
            var locationList = locations.Select(x => new ItemModel() { ItemID = x.ID, ItemName = x.Name }).ToList();

            var selectedLocation = locationList.FirstOrDefault(x => x.ItemID == AccountManager.Instance.CurrentUser?.LocationID);

            ItemFilterPickerModel pickerModel = new ItemFilterPickerModel();
            pickerModel.Init(locationList, selectedLocation, SchoolApp.Resx.ResourceStrings.ChooseLocation, SchoolApp.Resx.ResourceStrings.ChooseLocation, applyLocationSelectedResult);

            await pickerModel.ShowPicker();
        }
    }

    async Task OnConnectUser()
    {
        // Fetches connected accounts before checking the connection. It then marks the entry for
        // the current user as selected and passes the list, with the result's Code, to the next
        // page.
        var result = await ServiceHelper.GetService<IUserService>().GetConnectUsers();
        if (result?.Content != null)
        {
            var currentUser = AccountManager.Instance.CurrentUser;

            var connectUsers = result.Content.ConnectUsers.Select(x =>
                new ConnectUser
                {
                    UserId = x.UserID,
                    Name = x.Name,
                    SchoolID = x.SchoolID,
                    SchoolName = x.SchoolName,
                    IsSelected = x.UserID == currentUser.ID
                }).ToList();

            var initData = new ConnectUsersInitData()
            {
                ConnectUsers = connectUsers,
                Code = result.Content.Code
            };


            if (RestServiceClient.VerifyConnection(ConnectionMissingAction.ConnectionMessage, true, "OnChangePassword"))
            {
                await PushPageModel<ConnectUsersViewModel, ConnectUsersPage>(initData);
            }
        }
    }

    async Task OnScanQRCode()
    {
        // IsBusy stops a second scan from starting while one is opening. It is reset in finally as
        // soon as the scanner page is pushed, not when scanning ends. Without camera permission
        // nothing opens.
        if (IsBusy) return;

        IsBusy = true;

        try
        {
            var cameraStatus = await ScanHelper.CheckAndRequestCameraPermission();
            if (cameraStatus == PermissionStatus.Granted)
            {
                // On iOS only, waits 500 ms after the permission check before the scanner page is
                // pushed.
                if (Microsoft.Maui.Devices.DeviceInfo.Platform == Microsoft.Maui.Devices.DevicePlatform.iOS)
                {
                    // Delay
                    await Task.Delay(500);
                }

                // Scanner set to return a single result and read only QR codes.
                var newProcess = new BarcodeScanPage(new BarcodeReaderOptions { Multiple = false, Formats = BarcodeFormat.QrCode });
                // The handler runs on the main thread and pops the scanner page before
                // ProcessQRCode navigates anywhere.
                newProcess.OnScanResult += (result) =>
                {
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        await (Microsoft.Maui.Controls.Application.Current.MainPage as NavigationPage).PopAsync();
                        await ProcessQRCode(result);
                    });
                };
                await (Microsoft.Maui.Controls.Application.Current.MainPage as NavigationPage).PushAsync(newProcess);
            }
        }
        catch (Exception ex)
        {
            Sentry.SentrySdk.CaptureException(ex);
        }
        finally
        {
            IsBusy = false;
        }
    }

    async Task ProcessQRCode(string qrCodeText)
    {
        // A non-empty ErrorMessage takes precedence and only shows an error popup. None, an
        // unlisted action or a null result does nothing. Exceptions from the service or from
        // navigation go to Sentry.
        try
        {
            var result = await ServiceHelper.GetService<IScanService>().VerifyQRCode(qrCodeText);
            if (result?.Content != null)
            {
                var qrCode = result.Content;
                if (!string.IsNullOrEmpty(qrCode.ErrorMessage))
                {
                    await PopupPageNavigation.NavigateAsync(new InformationPopupPage(new InformationViewModel(SchoolApp.Resx.ResourceStrings.Error, qrCode.ErrorMessage, true)));
                }
                else
                {
                    if (qrCode.QRCodeReturnAction != QRCodeReturnAction.None)
                    {
                        if (qrCode.QRCodeReturnAction == QRCodeReturnAction.MyLibraryTake)
                        {
                            // Take, Return and Display open MyLibraryPage. The two Borrowed
                            // actions open BorrowedLibraryPage, and only Return passes the code's
                            // Parameter, as the user ID of the return.
                            await PageNavigation.NavigateAsync(new MyLibraryPage(qrCode.ID, action: ToLibraryResourceInfoAction(qrCode.QRCodeReturnAction)));
                        }
                        else if (qrCode.QRCodeReturnAction == QRCodeReturnAction.BorrowedResourcesReturn)
                        {
                            await PageNavigation.NavigateAsync(new BorrowedLibraryPage(qrCode.ID, userID: qrCode.Parameter, action: ToLibraryResourceInfoAction(qrCode.QRCodeReturnAction)));
                        }
                        else if (qrCode.QRCodeReturnAction == QRCodeReturnAction.MyLibraryReturn ||
                            qrCode.QRCodeReturnAction == QRCodeReturnAction.MyLibraryDisplay)
                        {
                            await PageNavigation.NavigateAsync(new MyLibraryPage(qrCode.ID, action: ToLibraryResourceInfoAction(qrCode.QRCodeReturnAction)));
                        }
                        else if (qrCode.QRCodeReturnAction == QRCodeReturnAction.BorrowedResourcesConfirm)
                        {
                            await PageNavigation.NavigateAsync(new BorrowedLibraryPage(qrCode.ID, action: ToLibraryResourceInfoAction(qrCode.QRCodeReturnAction)));
                        }
                    }
                }
            }
        } 
        catch (Exception ex)
        {
            Sentry.SentrySdk.CaptureException(ex);
        }
    }

    async Task applyLocationSelectedResult(ItemModel selectedLocation)
    {
        // A null pick changes nothing. Otherwise AccountManager switches to the picked location
        // ID.
        if (selectedLocation != null)
        {
            await AccountManager.Instance.SwichToLocation(selectedLocation.ItemID);
        }
    }

    async void OnVersionInfo()
    {
        // Shows fixed resource text only and does not compare versions itself.
        await PopupPageNavigation.NavigateAsync(new InformationPopupPage(new InformationViewModel(ResourceStrings.ProgramVersion, ResourceStrings.NewVersionAvailable, true)));
    }

    /// <summary>
    /// Any parse exception is swallowed and null is returned, including for null input. Callers
    /// treat null the same as an empty list.
    /// </summary>
    List<FileStorageModel> GetFileModel(string fileJson)
    {
        try
        {
            return JsonConvert.DeserializeObject<List<FileStorageModel>>(fileJson);
        }
        catch
        {
        }

        return null;
    }

    /// <summary>
    /// Display opens in take mode, like Take. Both Return actions map to return mode. Any other
    /// action maps to None. Example: MyLibraryDisplay gives LibraryResourceTake.
    /// </summary>
    LibraryResourceInfoAction ToLibraryResourceInfoAction(QRCodeReturnAction action)
    {
        switch (action)
        {
            case QRCodeReturnAction.MyLibraryDisplay:
            case QRCodeReturnAction.MyLibraryTake:
                return LibraryResourceInfoAction.LibraryResourceTake;
            case QRCodeReturnAction.BorrowedResourcesReturn:
            case QRCodeReturnAction.MyLibraryReturn:
                return LibraryResourceInfoAction.LibraryResourceReturn;
            case QRCodeReturnAction.BorrowedResourcesConfirm:
                return LibraryResourceInfoAction.LibraryResourceConfirm;
            default:
                return LibraryResourceInfoAction.None;
        }
    }

    #endregion

    #region Properties
    /// <summary>
    /// Replaced as a whole list from RefreshAsync on the main thread. Each set raises a change
    /// notification.
    /// </summary>
    public List<Pupil> Pupils
    {
        get
        {
            return _Pupils;
        }
        set
        {
            _Pupils = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Filled only for teachers. It is either the built rows or an empty list, never cleared to
    /// null by RefreshAsync.
    /// </summary>
    public List<CustomDataBaseModel> CustomData
    {
        get
        {
            return _CustomData;
        }
        set
        {
            _CustomData = value;
            RaisePropertyChanged();
        }
    }

    public bool ShowChangePassword
    {
        get
        {
            return _ShowChangePassword;
        }
        set
        {
            _ShowChangePassword = value;
            RaisePropertyChanged();
        }

    }

    public bool HasDeactivate
    {
        get
        {
            return _HasDeactivate;
        }
        set
        {
            _HasDeactivate = value;
            RaisePropertyChanged();
        }

    }

    /// <summary>
    /// Set once in Init from the version comparison against the school's settings.
    /// </summary>
    public bool IsNewVersionAvailable
    {
        get
        {
            return _IsNewVersionAvailable;
        }
        set
        {
            _IsNewVersionAvailable = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Read by OnEditPhoto as its guard, in addition to any binding.
    /// </summary>
    public bool AllowEditingProfileImage
    {
        get
        {
            return _AllowEditingProfileImage;
        }
        set
        {
            _AllowEditingProfileImage = value;
            RaisePropertyChanged();
        }
    }

    public bool IsNotificationVisible
    {
        get
        {
            return _IsNotificationVisible;
        }
        set
        {
            _IsNotificationVisible = value;
            RaisePropertyChanged();
        }
    }

    public bool IsSiteVisible
    {
        get
        {
            return _IsSiteVisible;
        }
        set
        {
            _IsSiteVisible = value;
            RaisePropertyChanged();
        }
    }

    public bool IsAnonymousMessageVisible
    {
        get
        {
            return _IsAnonymousMessageVisible;
        }
        set
        {
            _IsAnonymousMessageVisible = value;
            RaisePropertyChanged();
        }
    }

    public string AppVersion
    {
        get
        {
            return _AppVersion;
        }
        set
        {
            _AppVersion = value;
            RaisePropertyChanged("AppVersion");
        }
    }

    public string FullName
    {
        get
        {
            return _FullName;
        }
        set
        {
            _FullName = value;
            RaisePropertyChanged("FullName");
        }
    }

    public ValidatableObject<string> Email
    {
        get
        {
            return _Email;
        }
        set
        {
            _Email = value;
            RaisePropertyChanged("Email");
        }
    }

    public string SelectedLanguageName
    {
        get
        {
            return _SelectedLanguageName;
        }
        set
        {
            _SelectedLanguageName = value;
            RaisePropertyChanged("SelectedLanguageName");
        }
    }

    public string SelectedTimeZoneName
    {
        get
        {
            return _SelectedTimeZoneName;
        }
        set
        {
            _SelectedTimeZoneName = value;
            RaisePropertyChanged("SelectedTimeZoneName");
        }
    }

    /// <summary>
    /// Set by Init, by RefreshAsync and by a successful OnPhotoSaved. OnEditPhoto builds a Uri from
    /// its StorageURL.
    /// </summary>
    public FileStorageModel Photo
    {
        get
        {
            return _Photo;
        }
        set
        {
            _Photo = value;
            RaisePropertyChanged("Photo");
        }
    }

    /// <summary>
    /// Null whenever FilterLocations finds at most one location or no location matching LocationID.
    /// </summary>
    public string Location
    {
        get
        {
            return _Location;
        }
        set
        {
            _Location = value;
            RaisePropertyChanged("Location");
        }
    }

    /// <summary>
    /// Computed in Init. RefreshAsync, the photo-editing rule and the QR button condition all read
    /// it.
    /// </summary>
    public bool IsNotTestUser
    {
        get
        {
            return _IsNotTestUser;
        }
        set
        {
            _IsNotTestUser = value;
            RaisePropertyChanged("IsNotTestUser");
        }
    }
    #endregion
}
