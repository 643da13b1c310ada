/*
 * Keeps the signed-in account in one shared instance: the stored login credentials
 * (CurrentUserAuthentication) and the user profile fetched from the server (CurrentUser), both
 * kept in CacheManager secure storage under separate keys. Initialize restores them at start-up.
 * The manual, external-provider and code-verification logins call the security service, then
 * refresh the profile, save the credentials and open the main page, while SignOut, DeactivateUser
 * and ClearUserDataFromSession tear that state down. Location and acting-as-another-user switches
 * sign out and sign in again with the saved credentials, and background re-authentication in
 * authenticateUser is driven by the Changed* properties and the _IsAuthenticationUpdated flag.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Sentry;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.RestService;
using SchoolApp.Base.Session;
using SchoolApp.RestService;
using SchoolApp.Resx;
using SchoolApp.Shared.Models;
using SchoolApp.ViewModels;
using Acr.UserDialogs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Net;

using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Authentication;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;

namespace SchoolApp.Synchronization
{
    /// <summary>
    /// Singleton: the private constructor and static Instance mean every caller shares the same
    /// credentials and profile, so a change made by one flow (for example ClearManager) is seen by
    /// all the others.
    /// </summary>
    public class AccountManager
    {

        /// <summary>
        /// Secure-storage key for the serialized UserLoginModel. It is also checked in plain
        /// Preferences, where an AES-encrypted copy may exist; Initialize copies that into secure
        /// storage and SaveUserToSession removes it.
        /// </summary>
        public static string ACCOUNT_KEY = "SchoolAppAccount";
        /// <summary>
        /// Secure-storage key for the cached UserModel profile; being private, only this class
        /// reads or writes it.
        /// </summary>
        static string USER_KEY = "SchoolAppUser";
        public static string LOCALE_KEY = "SchoolAppLocale";
        public static string TIMEZONE_KEY = "SchoolAppTimeZone";

        public static AccountManager Instance { get; }
        static AccountManager()
        {
            Instance = new AccountManager();
        }

        private AccountManager()
        {
        }

        /// <summary>
        /// Pending change requests set from elsewhere. authenticateUser reads them to decide
        /// whether to sign in again and resets all three to null in its finally block once a
        /// sign-in attempt has run, so each request is applied at most once.
        /// </summary>
        public int? ChangedSchoolId { get; set; }
        public int? ChangedLocationId { get; set; }
        public string ChangedUserId { get; set; }

        /// <summary>
        /// CurrentUser is the server profile; CurrentUserAuthentication holds the identifier,
        /// token, login type and user ids used to sign in again. The two flags below only test
        /// these for null, so IsAuthenticated means a profile is loaded, not that a server session
        /// was just confirmed.
        /// </summary>
        public UserModel CurrentUser { get; set; }
        public UserLoginModel CurrentUserAuthentication { get; set; }
        public bool IsUserStoredInSession { get { return CurrentUserAuthentication != null; } }
        public bool IsAuthenticated { get { return CurrentUser != null; } }
        /// <summary>
        /// Set while authenticateUser runs its sign-in block; it keeps a second run from
        /// overlapping unless a location change is pending.
        /// </summary>
        public bool IsAuthenticating { get; private set; }

        /// <summary>
        /// Restores the session at app start and returns true only when both credentials and a
        /// profile are available; with no culture cookie in the cache it returns false before
        /// reading any stored account.
        /// </summary>
        public async Task<bool> Initialize()
        {
            if (CacheManager.Instance.CultureCookie == null)
                return false;

            //Here initialize the current user in session if it exists
            CurrentUserAuthentication = await CacheManager.Instance.GetSecureValue<UserLoginModel>(ACCOUNT_KEY);
            if (CurrentUserAuthentication == null)
            {
                //Although we should reverse this code, we need to keep actual code to be able to communicate with older versions
                if (Microsoft.Maui.Storage.Preferences.Default.ContainsKey(ACCOUNT_KEY))
                {
                    // The stored value is an AES-encrypted JSON string; the empty default means a
                    // key that exists but holds nothing is skipped.
                    string value = Microsoft.Maui.Storage.Preferences.Default.Get(ACCOUNT_KEY, "");
                    if (!string.IsNullOrEmpty(value))
                    {
                        string objectString = AESHelper.Decrypt(value);
                        CurrentUserAuthentication = JsonConvert.DeserializeObject<UserLoginModel>(objectString);
                        // Copying into secure storage lets the next start find the credentials on
                        // the first lookup; the Preferences entry itself is removed later in
                        // SaveUserToSession.
                        CacheManager.Instance.PutSecureValue(ACCOUNT_KEY, CurrentUserAuthentication);
                    }
                }
            }
            //Here initialize the current user logged in session if it exists
            CurrentUser = await CacheManager.Instance.GetSecureValue<UserModel>(USER_KEY);
            if (CurrentUser != null) //This means that the user is logged in in the session and he can use the application
            {
                SentrySdk.AddBreadcrumb("Auto-SignIn Found", "Event", "Info", level: BreadcrumbLevel.Info);

                //Here we verify the current user information. It is just verification of the actual connected account in case that there are any changes in the rigths or group assigned to the user
                string chosenUserId = CurrentUserAuthentication.LoginType == LoginType.UserActingAsAnotherUser ? CurrentUserAuthentication.ConnectUserId : CurrentUserAuthentication.UserId;
                // When acting as another user the profile is fetched for ConnectUserId, otherwise
                // for UserId, so the refreshed rights belong to the account currently shown.
                var user = await ServiceHelper.GetService<IUserService>().GetUserData(SchoolHelper.AppId, chosenUserId);
                // Only a non-null AppModel that differs is written back, so a failed or offline
                // fetch that returns null leaves the cached profile untouched.
                if (user?.AppModel != null && !AreConfigsEqual(user.AppModel, CurrentUser.AppModel))
                {
                    CurrentUser.AppModel = user.AppModel;
                    CacheManager.Instance.PutSecureValue(USER_KEY, CurrentUser);
                }
                // School settings are initialised from the cached profile even when the server
                // could not be reached.
                updateUserDependantSettings(CurrentUser);

                // CurrentUser is non-null here, so the result depends on whether credentials were
                // found as well.
                return IsUserStoredInSession && IsAuthenticated;
            }
            return false;
        }

        /// <summary>
        /// Compares two app configurations by serializing both with Json.NET and comparing the
        /// text; two nulls both serialize to "null" and count as equal.
        /// </summary>
        bool AreConfigsEqual(SchoolApp.Shared.Models.App.AppModel config1, SchoolApp.Shared.Models.App.AppModel config2)
        {
            return JsonConvert.SerializeObject(config1) == JsonConvert.SerializeObject(config2);
        }

        /// <summary>
        /// Returns false rather than throwing when no user is loaded or the user has no rights
        /// list.
        /// </summary>
        public bool HasRight(Right right)
        {
            return CurrentUser?.UserRights?.Contains(right) == true;
        }

        /// <summary>
        /// With a cached profile and skipOffline false, this succeeds locally without contacting
        /// the server; skipOffline true forces a server sign-in with the stored credentials and the
        /// given location.
        /// </summary>
        public async Task<ClientSignInResponse> SignIn(bool skipOffline = false, int? locationID = null)
        {
            if (IsAuthenticated && !skipOffline)
            {
                SentrySdk.AddBreadcrumb("Auto-SignIn", "Event", "Info", level: BreadcrumbLevel.Info);

                updateUserDependantSettings(CurrentUser);

                return new ClientSignInResponse { Success = true };
            }

            SentrySdk.AddBreadcrumb("SignIn", "Event", "Info", level: BreadcrumbLevel.Info);

            var result = await ServiceHelper.GetService<ISecurityService>().SignIn(CurrentUserAuthentication, true, locationID);
            if (result.Success)
            {
                // The server can return a user id that is not yet in the stored credentials; it is
                // copied in and persisted so later sign-ins and profile fetches use it.
                if (!string.IsNullOrEmpty(result.UserId) && result.UserId != CurrentUserAuthentication.UserId)
                {
                    CurrentUserAuthentication.UserId = result.UserId;
                    // This means that this is first time logging in and we need to store the value
                    CacheManager.Instance.PutSecureValue(ACCOUNT_KEY, CurrentUserAuthentication);
                }
                await updateUserInformationInSession();
            }
            else
            {
                // A connection error keeps the stored credentials so the user stays signed in
                // offline; any other failure wipes them and forces a fresh login.
                if (!result.ConnectionError)
                {
                    ClearUserDataFromSession();
                }
            }

            return result;
        }

        /// <summary>
        /// Asks the server to end the session. Local credentials are cleared only if the server
        /// confirms, but subscriptions and the cache are cleared in every case, and the loading
        /// page is shown only after a confirmed sign-out when requested.
        /// </summary>
        public async Task SignOut(bool showLoadingPage = true, bool unregisterDevice = true)
        {
            bool result = await ServiceHelper.GetService<ISecurityService>().SignOut(unregisterDevice);
            if (result)
            {
                ClearUserDataFromSession();
            }

            // Subscriptions are dropped even when the server call failed, so handlers registered
            // for this session do not outlive it.
            MessagingCenterUnSubscribe();
            await CacheManager.Instance.Clear();
            if (result && showLoadingPage)
            {
                // Page changes must run on the UI thread; BeginInvokeOnMainThread queues the
                // change, so the method can return before the page is replaced.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    Application.Current.MainPage = new NavigationPage(new Pages.LoadingPage());
                });
            }
        }

        /// <summary>
        /// Same flow as SignOut, but it calls the server's deactivate operation and leaves
        /// messaging subscriptions registered.
        /// </summary>
        public async Task DeactivateUser(bool showLoadingPage = true)
        {
            bool result = await ServiceHelper.GetService<ISecurityService>().DeactivateUser();
            if (result)
            {
                ClearUserDataFromSession();
            }

            await CacheManager.Instance.Clear();
            if (result && showLoadingPage)
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    Application.Current.MainPage = new NavigationPage(new Pages.LoadingPage());
                });
            }
        }

        /// <summary>
        /// Registers the in-memory CurrentUser with the server, then signs in as that new user;
        /// VerifyUser sets its Code first. With no CurrentUser, nothing is attempted and a success
        /// result is returned.
        /// </summary>
        public async Task<ExecuteResult> CreateUserAndSignIn()
        {
            ExecuteResult result = new ExecuteResult { Success = true };
            if (CurrentUser != null)
            {
                UserSaveModel userSave = new UserSaveModel { UserModel = CurrentUser, UserLoginModel = CurrentUserAuthentication };
                var resultUser = await ServiceHelper.GetService<ISecurityService>().CreateUserWithSecurity(userSave);
                // Proceeds only when the response has content, reports no errors and has status
                // UserCouldBeAdded; two other statuses map to specific messages below, and
                // anything else returns the server's message.
                if (resultUser?.Content != null && !resultUser.Content.ContainErrors && resultUser.Content.Result?.Status == UserSaveResultStatus.UserCouldBeAdded)
                {
                    // The new credentials keep the existing token, switch to a normal login with
                    // the profile email as identifier, and take the user id the server just
                    // created.
                    CurrentUserAuthentication = new UserLoginModel { Token = CurrentUserAuthentication.Token, LoginType = LoginType.Normal, Identifier = CurrentUser.Email, UserId = resultUser.Content.Result.UserId };
                    if (CurrentUserAuthentication != null)
                    {
                        var signinResult = await ServiceHelper.GetService<ISecurityService>().SignIn(CurrentUserAuthentication, true);
                        if (signinResult.Success)
                        {
                            // The profile is refreshed before the credentials are saved and the
                            // main page is opened, and sync starts last so it runs for the new
                            // user.
                            await updateUserInformationInSession();
                            await SaveUserToSession(true);
                            SyncManager.Instance.Start();
                        }
                        else
                        {
                            result = new ExecuteResult { Success = false, Message = signinResult.Message };
                        }
                    }
                }
                else if (resultUser?.Content?.Result?.Status == UserSaveResultStatus.UserWithTokenNotFound)
                {
                    result = new ExecuteResult { Success = false, Message = ResourceStrings.YourEmailNotFoundInTheSystem };
                }
                else if (resultUser?.Content?.Result?.Status == UserSaveResultStatus.EmailIsAlreadyInUse)
                {
                    result = new ExecuteResult { Success = false, Message = ResourceStrings.YourCodeOrEmailIsNotRecognized };
                }
                else
                {
                    result = new ExecuteResult { Success = false };
                    result.Message = resultUser?.Content?.Message;
                }
            }
            return result;
        }

        /// <summary>
        /// Signs in with an identifier and password; credentials are stored only after the server
        /// accepts them, so a failed attempt leaves the current session unchanged.
        /// </summary>
        public async Task<ExecuteResult> ManualLoginUser(string emailOrPhone, string password, LoginType loginType, string setupIdentifier)
        {
            var result = new ExecuteResult { Success = false };
            UserLoginModel login = new UserLoginModel() { LoginType = loginType, Identifier = emailOrPhone, Token = password };
            var resultLogin = await ServiceHelper.GetService<ISecurityService>().SignIn(login, false);
            if (resultLogin.Success)
            {
                // The credentials are rebuilt with the UserId returned by the server, so later
                // profile fetches and automatic sign-ins can use it.
                CurrentUserAuthentication = new UserLoginModel { Identifier = emailOrPhone, LoginType = loginType, Token = password, UserId = resultLogin.UserId };
                await updateUserInformationInSession();
                await SaveUserToSession(true);

                // Refreshes the notification counters; without a connection, the
                // internet-connection page is the chosen fallback.
                ServiceHelper.GetService<ISession>().UpdateNotificationNumbers(true, ConnectionMissingAction.InternetConnectionPage);
                result.Success = true;
                SyncManager.Instance.Start();
            }
            else
            {
                result.Message = resultLogin.Message;
            }
            return result;
        }

        /// <summary>
        /// Runs a native or browser sign-in with the given provider, reads the returned email and
        /// provider key, and hands them to ExternalSignInUser. Any exception, including the user
        /// cancelling the web flow, is reported to Sentry and returned as a failed result carrying
        /// its message.
        /// </summary>
        public async Task<ExecuteResult> ExternalLoginUser(string scheme)
        {
            ExecuteResult result = new ExecuteResult { Success = false };
            try
            {
                WebAuthenticatorResult webAuthResult = null;

                // Apple's native authenticator is used only on iOS 13 or later; every other case,
                // including Apple on other platforms, goes through the web authenticator.
                if (scheme.Equals("Apple")
                    && DeviceInfo.Platform == DevicePlatform.iOS && DeviceInfo.Version.Major >= 13)
                {
                    // Make sure to enable Apple Sign In in both the
                    // entitlements and the provisioning profile.
                    webAuthResult = await AppleSignInAuthenticator.AuthenticateAsync(
                        new AppleSignInAuthenticator.Options { IncludeEmailScope= true , IncludeFullNameScope= true });
                }
                else
                {
                    // The provider name is appended to the auth endpoint path. The callback scheme
                    // must match the one registered for the app so the browser hands the result
                    // back here.
                    var authUrl = new Uri("https://app.example/api/Auth/" + scheme);
                    var callbackUrl = new Uri("exampleapp://");

                    webAuthResult = await WebAuthenticator.AuthenticateAsync(authUrl, callbackUrl);
                }

                // A missing property yields null instead of throwing; without an email the user
                // cannot be matched, so the flow stops with a message.
                var email = webAuthResult.Properties.ContainsKey("email") ? webAuthResult.Properties["email"] : null;
                if (!String.IsNullOrEmpty(email))
                {
                    var nameIdentifier = webAuthResult.Properties.ContainsKey("name_identifier") ? webAuthResult.Properties["name_identifier"] : null;
                    String userId = webAuthResult.Properties.ContainsKey("user_id") ? webAuthResult.Properties["user_id"] : null;
                    // name_identifier is preferred as the provider key, with user_id as the
                    // fallback.
                    if (nameIdentifier == null)
                        nameIdentifier = userId;

                    result = await ExternalSignInUser(scheme, WebUtility.UrlDecode(email), nameIdentifier);
                }
                else
                {
                    return new ExecuteResult { Success = false, Message = ResourceStrings.CanTTakeUserEmail };
                }
            }
            catch (Exception ex)
            {
                SentrySdk.CaptureException(ex);
                result.Message = ex.Message;
            }
            return result;
        }

        /// <summary>
        /// Creates or matches the user on the server from the external email, then signs in with
        /// the provider key as the token. Conflict and unknown-token statuses report the email as
        /// unrecognised, and any status not handled explicitly leads on to sign-in.
        /// </summary>
        private async Task<ExecuteResult> ExternalSignInUser(string loginProvider, string email, string providerKey)
        {
            UserSaveModel userSave = new UserSaveModel() { UserModel = new UserModel { Email = email }, UserLoginModel = new UserLoginModel { Identifier = email, LoginProvider = loginProvider, LoginType = LoginType.External, Token = providerKey } };
            var resultUser = await ServiceHelper.GetService<ISecurityService>().CreateUserWithSecurity(userSave);
            if (resultUser?.Content?.Result != null && !resultUser.Content.ContainErrors)
            {
                if (resultUser.Content.Result.Status == UserSaveResultStatus.UserWithConflicts || resultUser.Content.Result.Status == UserSaveResultStatus.UserWithTokenNotFound)
                {
                    return new ExecuteResult { Success = false, Message = String.Format(SchoolApp.Resx.ResourceStrings.YourEmailIsNotRecognized, email) };
                }
                else if (resultUser.Content.Result.Status == UserSaveResultStatus.EmailIsAlreadyInUse)
                {
                    return new ExecuteResult { Success = false, Message = ResourceStrings.YourCodeOrEmailIsNotRecognized };
                }
                else
                {

                    // Credentials are replaced only here, after the server returns a user id, so
                    // the earlier exits leave the previous ones intact.
                    CurrentUserAuthentication = new UserLoginModel { Token = providerKey, LoginType = LoginType.External, Identifier = email, UserId = resultUser.Content.Result.UserId, LoginProvider=loginProvider };
                    var sighinResult = await ServiceHelper.GetService<ISecurityService>().SignIn(CurrentUserAuthentication, true);
                    if (sighinResult.Success)
                    {
                        await updateUserInformationInSession();
                        await SaveUserToSession(true);
                        SyncManager.Instance.Start();
                        return new ExecuteResult { Success = true };
                    }
                    else
                    {
                        return new ExecuteResult { Success = false, Message = sighinResult.Message };
                    }
                }
            }

            // Reached when the response, its content or its result is missing, or the content
            // reports errors; the message may be null.
            string errorMessage = resultUser?.Content?.Message;

            return new ExecuteResult { Success = false, Message = errorMessage };
        }

        /// <summary>
        /// Checks an activation code for an email. A Correct status continues into
        /// CreateUserAndSignIn, whose result is returned as is; CannotTransfer explains who already
        /// uses the email; any other status, or a null response, asks the user to contact an
        /// administrator.
        /// </summary>
        public async Task<ExecuteResult> VerifyUser(string code, string email)
        {
            var result = new ExecuteResult();

            result.Success = false;
            var model = new VerifyUserRequestModel
            {
                Code = code,
                Email = email,
                AppID = SchoolHelper.AppId
            };

            var response = await ServiceHelper.GetService<ISecurityService>().VerifyUser(model);
            if (response != null)
            {
                if (response.Content?.UserStatus == UserStatus.Correct)
                {
                    // CurrentUser must already be set by the caller; its Code is updated so the
                    // create request carries the verified code.
                    CurrentUser.Code = code;
                    var createResult = await CreateUserAndSignIn();
                    result = createResult;
                }
                else if (response.Content?.UserStatus == UserStatus.CannotTransfer)
                {
                    string UserName = "";

                    // The duplicate user's group is named only when both a name and a type are
                    // present; a group outside the three cases leaves UserName empty, which gives
                    // a double space between label and name.
                    if (!String.IsNullOrEmpty(response?.Content?.DuplicateUserName) && response.Content.DuplicateUserType != null )
                    {
                        switch (response.Content.DuplicateUserType)
                        {
                            case UserGroupType.Parent:
                                UserName = ResourceStrings.Parent;
                                break;

                            case UserGroupType.Pupil:
                                UserName = ResourceStrings.Pupil;
                                break;

                            case UserGroupType.Teacher:
                                UserName = ResourceStrings.Teacher;
                                break;
                        }

                        result.Message = $"{ResourceStrings.EmailIsAlreadyInUseBy} {UserName} {response.Content.DuplicateUserName}";
                    }
                    else
                    {
                        result.Message = ResourceStrings.EmailIsAlreadyInUse;
                    }
                }
                else
                    result.Message = ResourceStrings.WeCannotFindThisCodePleaseContactYourAdministrator;
            }
            else
            {
                result.Message = ResourceStrings.WeCannotFindThisCodePleaseContactYourAdministrator;
            }

            return result;
        }

        /// <summary>
        /// Saves the credentials to secure storage and deletes any Preferences copy, so Initialize
        /// will not copy stale data in again; it can also replace the root page with the main page.
        /// </summary>
        public async Task SaveUserToSession(bool redirectToMainPage)
        {
            CacheManager.Instance.PutSecureValue(ACCOUNT_KEY, CurrentUserAuthentication);
            if (Microsoft.Maui.Storage.Preferences.Default.ContainsKey(ACCOUNT_KEY))
            {
                Microsoft.Maui.Storage.Preferences.Default.Remove(ACCOUNT_KEY);
            }
            if (redirectToMainPage)
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    Application.Current.MainPage = new NavigationPage(new Pages.AppMain.MainPage());
                });
            }
        }

        /// <summary>
        /// Resets in-memory state only; the cached secure values remain, so Initialize can restore
        /// them unless they are cleared as well. Clearing _IsAuthenticationUpdated makes the next
        /// authenticateUser run sign in again.
        /// </summary>
        public void ClearManager()
        {
            CurrentUser = null;
            CurrentUserAuthentication = null;
            _IsAuthenticationUpdated = false;
        }

        /// <summary>
        /// Switches the session to another location by signing out and back in with the same
        /// credentials; non-positive ids and the current location are ignored.
        /// </summary>
        public async Task SwichToLocation(int locationId)
        {
            if (locationId <= 0)
                return;

            if (locationId == Instance.CurrentUser?.LocationID)
                return;

            try
            {
                UserDialogs.Instance.ShowLoading(ResourceStrings.Loading, MaskType.Black);
                // SignOut clears CurrentUserAuthentication when the server confirms, so the
                // credentials are held in a local variable and restored before signing in again.
                var userLoginData = CurrentUserAuthentication;
                await SignOut(showLoadingPage: false, unregisterDevice: true);
                CurrentUserAuthentication = userLoginData;
                // skipOffline forces a real server sign-in even if the cached profile was not
                // cleared by SignOut.
                var result = await SignIn(skipOffline: true, locationID: locationId);
                if (result.Success)
                {
                    await SaveUserToSession(true);
                    ServiceHelper.GetService<ISession>().UpdateNotificationNumbers(true, ConnectionMissingAction.ConnectionMessage);
                }
                else
                {
                    // A rejected sign-in that is not a connection problem logs the user out
                    // completely and shows the loading page.
                    if (!result.ConnectionError)
                    {
                        await SignOut(showLoadingPage: true);
                    }
                }
            }
            catch (Exception ex)
            {
                SentrySdk.CaptureException(ex);
            }
            finally
            {
                // The loading overlay is hidden in finally, so it disappears even after an
                // exception.
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Switches to acting as another user, or back to the main account when connectUserID
        /// equals the stored UserId. Does nothing when no profile is loaded or the id is already
        /// the shown user.
        /// </summary>
        public async Task ConnectUserSignIn(string connectUserID, int? locationID = null)
        {
            var mainUser = Instance.CurrentUser;
            if (mainUser == null || mainUser.ID == connectUserID)
                return;

            try
            {
                UserDialogs.Instance.ShowLoading(ResourceStrings.Loading, MaskType.Black);
                var userLoginData = CurrentUserAuthentication;
                // The device stays registered here, unlike a location switch, which unregisters
                // it.
                await SignOut(showLoadingPage: false, unregisterDevice: false);
                CurrentUserAuthentication = userLoginData;
                // A separate model is built so the stored credentials change only after the server
                // accepts the new identity.
                UserLoginModel loginModel = new UserLoginModel()
                {
                    UserId = CurrentUserAuthentication.UserId,
                    Identifier = CurrentUserAuthentication.Identifier,
                    LoginProvider = CurrentUserAuthentication.LoginProvider,
                    Token = CurrentUserAuthentication.Token,
                };
                // Choosing the main account's own id returns to a normal login with no connect id.
                if (loginModel.UserId == connectUserID)
                {
                    loginModel.ConnectUserId = null;
                    loginModel.LoginType = LoginType.Normal;
                }
                else
                {
                    loginModel.ConnectUserId = connectUserID;
                    loginModel.LoginType = LoginType.UserActingAsAnotherUser;
                }
                var result = await ServiceHelper.GetService<ISecurityService>().SignIn(loginModel, true, locationID);
                if (result.Success)
                {
                    // The accepted identity is copied into the stored credentials before the
                    // profile is refreshed, because updateUserInformationInSession picks
                    // ConnectUserId or UserId by LoginType.
                    CurrentUserAuthentication.ConnectUserId = loginModel.ConnectUserId;
                    CurrentUserAuthentication.LoginType = loginModel.LoginType;

                    await updateUserInformationInSession();
                    await SaveUserToSession(true);

                    ServiceHelper.GetService<ISession>().UpdateNotificationNumbers(true, ConnectionMissingAction.ConnectionMessage);
                }
                else
                {
                    if (!result.ConnectionError)
                    {
                        await SignOut(showLoadingPage: true);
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

        // This method will remove all the information (caches, etc.) stored in session.
        // It will force the application to ask the user to sign in to use the application.
        private void ClearUserDataFromSession()
        {
            //First delete cache that will change from user to user
            CacheManager.Instance.ClearSecureValue(ACCOUNT_KEY);
            CacheManager.Instance.ClearSecureValue(USER_KEY);

            // The cached session token is dropped along with the stored credentials and profile.
            CacheManager.Instance.TokenCookie = null;

            ClearManager();
        }

        /// <summary>
        /// Fetches the profile for the current identity, caches it under USER_KEY and marks
        /// authentication as updated; it does nothing when no credentials are held, and a null
        /// profile from the server is stored as is.
        /// </summary>
        async Task updateUserInformationInSession()
        {
            if (CurrentUserAuthentication != null)
            {
                //First delete cache that will change from user to user             
                CacheManager.Instance.ReInitCache();

                string chosenUserId = CurrentUserAuthentication.LoginType == LoginType.UserActingAsAnotherUser ? CurrentUserAuthentication.ConnectUserId : CurrentUserAuthentication.UserId;
                var user = await ServiceHelper.GetService<IUserService>().GetUserData(SchoolHelper.AppId, chosenUserId);

                CurrentUser = user;
                _IsAuthenticationUpdated = true;
                CacheManager.Instance.PutSecureValue(USER_KEY, CurrentUser);

                updateUserDependantSettings(CurrentUser);

                // Tags later Sentry events with the user id, or with an empty string when no
                // profile came back; the old tag is removed first.
                SentrySdk.ConfigureScope(scope =>
                {

                    if (scope.Tags.ContainsKey("UserID"))
                        scope.UnsetTag("UserID");

                    scope.SetTag("UserID", CurrentUser?.ID ?? "");

                });

            }
        }

        /// <summary>
        /// Passes the user's school settings to the session's school object, or null when no user
        /// is given.
        /// </summary>
        void updateUserDependantSettings(UserModel user)
        {
            ServiceHelper.GetService<ISession>().School.Init(user?.SchoolSettings);
        }

        /// <summary>
        /// Schedules re-authentication as a sync job; AuthenticateUserNow runs the same check at
        /// once on the caller's task.
        /// </summary>
        public void VerifyAuthentication()
        {
            // Queued on the sync manager so the refresh runs with other sync jobs.
            SyncManager.Instance.AddSync(new SyncJob("Authenticate", async () => { await authenticateUser(); }));
        }

        public async Task AuthenticateUserNow()
        {
            await authenticateUser();
        }

        /// <summary>
        /// Signs in again with the stored credentials when needed: once per session until
        /// _IsAuthenticationUpdated is set, or whenever a location or user change is pending. A run
        /// is skipped while another is in progress unless a location change is pending, and sign-in
        /// is attempted only online with the server reachable. Errors are reported to Sentry and
        /// not thrown to the caller.
        /// </summary>
        private async Task authenticateUser()
        {
            try
            {
                if (!_IsAuthenticationUpdated || ChangedLocationId != null || !String.IsNullOrEmpty(ChangedUserId))
                {
                    if (!IsAuthenticating || ChangedLocationId != null)
                    {
                        IsAuthenticating = true;
                        try
                        {
                            if (ChangedLocationId != null)
                            {
                                SentrySdk.AddBreadcrumb($"ChangedLocationId - {ChangedLocationId.Value}.", "Event", "Custom", level: BreadcrumbLevel.Info);
                            }

                            SentrySdk.AddBreadcrumb($"Auto-SignIn-Start", "Event", "Custom", level: BreadcrumbLevel.Info);
                            if (SyncManager.Instance.NetworkStatus == NetworkStatus.Online && RestServiceClient.GetNetworkAndServerState() == ServerState.OK)
                            {
                                if (SchoolHelper.SchoolId != null)
                                {
                                    // A different requested school is saved with a blank name,
                                    // made current for requests, and initialised before signing
                                    // in.
                                    if (ChangedSchoolId != null && ChangedSchoolId != SchoolHelper.SchoolId)
                                    {
                                        SchoolData school = new SchoolData()
                                        {
                                            ShoolID = ChangedSchoolId.Value,
                                            Name = ""
                                        };

                                        CacheManager.Instance.PutSecureValue<SchoolData>(Session.SCHOOL_KEY, school);
                                        SchoolHelper.SchoolId = school.ShoolID;
                                        ServiceHelper.GetService<IRestServiceClient>().SetSchoolID(SchoolHelper.SchoolId.Value);
                                        await ServiceHelper.GetService<ISession>().InitializeSchool();
                                    }
                                    else
                                    {
                                        ServiceHelper.GetService<IRestServiceClient>().SetSchoolID(SchoolHelper.SchoolId.Value);
                                    }
                                }
                                // Without stored credentials no sign-in happens, but the pending
                                // changes are still reset in finally.
                                if (IsUserStoredInSession)
                                {
                                    if (!string.IsNullOrEmpty(ChangedUserId))
                                    {
                                        SentrySdk.AddBreadcrumb($"ChangedUserId - {ChangedUserId}.", "Event", "Custom", level: BreadcrumbLevel.Info);
                                        CurrentUserAuthentication.ConnectUserId = ChangedUserId;
                                        CurrentUserAuthentication.LoginType = LoginType.UserActingAsAnotherUser;
                                    }
                                    // A pending location takes precedence over the user's current
                                    // one.
                                    var result = await Instance.SignIn(true, locationID: ChangedLocationId ?? CurrentUser?.LocationID);
                                    if (result.Success)
                                    {
                                        if (!string.IsNullOrEmpty(ChangedUserId))
                                        {
                                            // Only a user switch reloads the main page; a plain
                                            // refresh keeps the current page.
                                            await SaveUserToSession(true);
                                        }
                                        ServiceHelper.GetService<ISession>().UpdateNotificationNumbers(true, ConnectionMissingAction.ConnectionMessage);
                                    }
                                    else
                                    {
                                        if (!result.ConnectionError)
                                        {
                                            // Only a rejection, not a connection error, signs the
                                            // user out, and the sign-out is started on the UI
                                            // thread because it replaces the root page.
                                            MainThread.BeginInvokeOnMainThread(() =>
                                            {
                                                signout();
                                            });
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            SentrySdk.CaptureException(ex);
                        }
                        finally
                        {
                            ChangedLocationId = null;
                            ChangedUserId = null;
                            ChangedSchoolId = null;
                        }

                        // A one-shot action registered on the sync manager runs after the first
                        // run that leaves a user loaded, then is cleared so it runs only once.
                        if (SyncManager.Instance.AfterInitialiazaitionAction != null && IsAuthenticated)
                        {
                            SyncManager.Instance.AfterInitialiazaitionAction();
                            SyncManager.Instance.SetAfterInitialiazaitionAction(null);
                        }

                        SentrySdk.AddBreadcrumb($"Auto-SignIn-End", "Event", "Custom", level: BreadcrumbLevel.Info);
                        IsAuthenticating = false;
                    }
                }
                else
                {
                    SentrySdk.AddBreadcrumb("Auto-SignIn-Not-Needed", "Event", "Info", level: BreadcrumbLevel.Info);
                }
            }
            catch (Exception ex)
            {
                SentrySdk.CaptureException(ex);
            }
        }

        /// <summary>
        /// Set by updateUserInformationInSession and cleared by ClearManager; while it is true and
        /// no change is pending, authenticateUser skips signing in.
        /// </summary>
        bool _IsAuthenticationUpdated = false;

        /// <summary>
        /// Subscriptions collected for the current session; MessagingCenterUnSubscribe calls
        /// Unsubscribe on each and empties the list during SignOut.
        /// </summary>
        List<IMessagingCenterSubscribtion> _MessagingCenterSubscribtions = new List<IMessagingCenterSubscribtion>();
        public void RegisterMessagingCenterSubscribtion(IMessagingCenterSubscribtion obj)
        {
            _MessagingCenterSubscribtions.Add(obj);
        }
        public void MessagingCenterUnSubscribe()
        {
            if (_MessagingCenterSubscribtions != null)
            {
                // A failing Unsubscribe is swallowed so the remaining ones still run and the list
                // still gets cleared.
                foreach (var item in _MessagingCenterSubscribtions)
                {
                    try
                    {
                        item.Unsubscribe();
                    }
                    catch { }
                }
                _MessagingCenterSubscribtions.Clear();
            }
        }
        /// <summary>
        /// async void because it is queued as a fire-and-forget UI action, so its exceptions are
        /// not observed by any caller. SignOut sets the loading page only when the server
        /// confirmed, so setting it again afterwards shows the loading page either way.
        /// </summary>
        private async void signout()
        {
            await SignOut(showLoadingPage: true);
            Application.Current.MainPage = new NavigationPage(new Pages.LoadingPage());
        }
    }
}
