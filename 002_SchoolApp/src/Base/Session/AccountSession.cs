/*
 * Keeps the signed-in user's login data and profile, and stores the login data AES-encrypted as
 * JSON under ACCOUNT_KEY in the application property store. Initialize restores that login data;
 * SignIn sends it to the security service. ManualLoginUser and CreateUserAndSignIn build new login
 * data instead; VerifyUser reaches CreateUserAndSignIn. After a successful sign-in, each path
 * fetches the profile with updateUserInformationInSession and writes the login data back with
 * SaveUserToSession. The main page is then switched to the signed-in state. The profile fetch
 * needs CurrentUserAuthentication to hold a UserId.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Newtonsoft.Json;

using Xamarin.Forms;
using FreshMvvm;
using static FreshMvvm.FreshIOC;

using SchoolApp.RestService;
using SchoolApp.Shared.Models;
using SchoolApp.Base.Exceptions;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.MasterDetailNavigation;
using SchoolApp.Base.PageModels;
using SchoolApp.Base.RestService;

namespace SchoolApp.Base.Session
{
    public class AccountSession
    {
        /// <summary>
        /// Key in Application.Current.Properties holding the encrypted JSON of
        /// CurrentUserAuthentication.
        /// </summary>
        public static string ACCOUNT_KEY = "SchoolAppAccount";

        public UserModel CurrentUser { get; set; }

        public UserLoginModel CurrentUserAuthentication { get; set; }

        public void Initialize()
        {
            // Cleared first so that a missing key leaves no login data from an earlier call in
            // this object.
            CurrentUserAuthentication = null;

            if (Application.Current.Properties.ContainsKey(ACCOUNT_KEY))
            {
                var accountAuthentication = AESHelper.Decrypt(Application.Current.Properties[ACCOUNT_KEY].ToString());
                // Stored JSON that does not parse as a UserLoginModel makes JsonConvert throw out
                // of Initialize.
                CurrentUserAuthentication = JsonConvert.DeserializeObject<UserLoginModel>(accountAuthentication);
            }
        }

        /// <summary>
        /// True once login data is restored or set, even before the server has accepted it;
        /// IsAuthenticated instead needs the fetched profile.
        /// </summary>
        public bool IsUserStoredInSession
        {
            get { return CurrentUserAuthentication != null; }
        }

        public bool IsAuthenticated
        {
            get { return CurrentUser != null; }
        }

        /// <summary>
        /// Precondition: CurrentUser must be set, that is, IsAuthenticated must be true.
        /// </summary>
        public bool HasRight(Right right)
        {
            return CurrentUser.UserRights.Contains(right);
        }

        /// <summary>
        /// Blocks the caller until the stored login data has been sent to the security service. On
        /// success the profile is fetched and the login data is saved without a redirect, and the
        /// page is switched afterwards. On failure the stored key, login data and profile are
        /// cleared.
        /// </summary>
        public ExecuteResult SignIn()
        {
            ExecuteResult result = null;

            // The async work runs on a pool thread, and Wait blocks until it ends, so result is
            // assigned before it is read below.
            Task.Run(async () =>
            {
                result = await Container.Resolve<ISecurityService>().SignIn(CurrentUserAuthentication);

                if (result.Success)
                {
                    // The user must be fetched before the page change below, because the main
                    // page reads the signed-in state.
                    await updateUserInformationInSession();
                    await SaveUserToSession(false);
                }
                else
                {
                    Task.Run(async () => await ClearUserDataFromSession()).Wait();
                }
            }).Wait();

            if (result.Success)
            {
                // The state change runs after Wait, on the calling thread; the cast expects
                // MainPage to be the master-detail container.
                var page = Application.Current.MainPage as CustomMasterDetailNavigationContainer;
                page.ChangeUserState(true);
            }

            return result;
        }

        /// <summary>
        /// Clears the stored login data only when the service reports the sign-out succeeded;
        /// otherwise the session stays as it was.
        /// </summary>
        public void SignOut()
        {
            bool result = false;

            Task.Run(async () =>
            {
                result = await Container.Resolve<ISecurityService>().SignOut();

                if (result)
                {
                    await this.ClearUserDataFromSession();
                }
            }).Wait();

            if (result)
            {
                var page = Application.Current.MainPage as CustomMasterDetailNavigationContainer;
                page.ChangeUserState(true);
            }
        }

        /// <summary>
        /// Removes the key and persists only when it exists, but the in-memory login data and
        /// profile are cleared in both cases.
        /// </summary>
        private async Task ClearUserDataFromSession()
        {
            if (Application.Current.Properties.ContainsKey(ACCOUNT_KEY))
            {
                Application.Current.Properties.Remove(ACCOUNT_KEY);
                await Application.Current.SavePropertiesAsync();
            }

            CurrentUser = null;
            CurrentUserAuthentication = null;
        }

        /// <summary>
        /// Registers CurrentUser together with the current login data. With no CurrentUser it does
        /// nothing and reports success. On creation it signs in as email and password, using the
        /// user's email, the new UserId and the existing Token, then fetches the profile and saves
        /// with a redirect.
        /// </summary>
        public async Task<ExecuteResult> CreateUserAndSignIn()
        {
            if (CurrentUser != null)
            {
                ExchangeResult<ApiResult<UserSaveResult>> result = null;

                Task.Run(async () =>
                {
                    var userInputModel = new UserSaveModel()
                    {
                        UserModel = CurrentUser,
                        UserLoginModel = CurrentUserAuthentication
                    };

                    result = await Container.Resolve<ISecurityService>().CreateUserWithSecurity(userInputModel);
                }).Wait();


                // A null result falls through to the else branch and is reported as a failure.
                if (result != null && !result.Content.ContainErrors)
                {
                    CurrentUserAuthentication = new UserLoginModel()
                    {
                        Token = CurrentUserAuthentication.Token,
                        LoginType = LoginType.EmailAndPassword,
                        Identifier = CurrentUser.Email,
                        UserId = result.Content.Result.UserId
                    };

                    if (CurrentUserAuthentication != null)
                    {
                        // Uses the await directly, unlike the blocking Task.Run used for the
                        // create call above.
                        var loginResult = await Container.Resolve<ISecurityService>().SignIn(CurrentUserAuthentication);

                        if (loginResult.Success)
                        {
                            await this.updateUserInformationInSession();
                            await this.SaveUserToSession(true);
                        }
                        else
                        {
                            return new ExecuteResult()
                            {
                                Success = false,
                                Message = loginResult.Message
                            };
                        }
                    }
                }
                else
                {
                    return new ExecuteResult()
                    {
                        Success = false,
                        Message = result?.Content.Message
                    };
                }
            }

            return new ExecuteResult()
            {
                Success = true
            };
        }

        /// <summary>
        /// On success the session keeps a new login model carrying the UserId returned by the
        /// service, with the password as Token. SaveUserToSession then stores it encrypted; a
        /// failure leaves the session untouched and returns the service message.
        /// </summary>
        public async Task<ExecuteResult> ManualLoginUser(string emailOrPhone, string password, LoginType loginType, string setupIdentifier)
        {
            ExecuteResult result = new ExecuteResult()
            {
                Success = false
            };

            UserLoginModel user = new UserLoginModel()
            {
                LoginType = loginType,
                Identifier = emailOrPhone,
                Token = password
            };

            var signInResult = await Container.Resolve<ISecurityService>().SignIn(user);

            if (signInResult.Success)
            {
                CurrentUserAuthentication = new UserLoginModel()
                {
                    Identifier = emailOrPhone,
                    LoginType = loginType,
                    Token = password,
                    UserId = signInResult.UserId
                };

                await this.updateUserInformationInSession();
                await this.SaveUserToSession(true);

                result.Success = true;
            }
            else
            {
                result.Message = signInResult.Message;
            }

            return result;
        }

        public async Task<ExecuteResult> VerifyUser(string code)
        {
            ExecuteResult result = new ExecuteResult()
            {
                Success = false
            };

            var verifyResult = await Container.Resolve<ISecurityService>().VerifyUser(code);

            // A null response or null content counts as a failed verification.
            var isVerificationSuccess = verifyResult?.Content ?? false;

            if (isVerificationSuccess)
            {
                // CurrentUser must already be set here; the code is attached to it before the user
                // is created.
                CurrentUser.Code = code;
                await this.CreateUserAndSignIn();
                result.Success = true;
            }
            else
            {
                result.Message = "Ми не можемо знайти цей код. Будь ласка зверніться до адміністратора.";
            }

            return result;
        }

        public async Task SaveUserToSession(bool redirectToMainPage)
        {
            var encryptedToken = AESHelper.Encrypt(JsonConvert.SerializeObject(CurrentUserAuthentication));

            // The indexer covers an existing key because Add would throw on a duplicate.
            if (Application.Current.Properties.ContainsKey(ACCOUNT_KEY))
            {
                Application.Current.Properties[ACCOUNT_KEY] = encryptedToken;
            }
            else
            {
                Application.Current.Properties.Add(ACCOUNT_KEY, encryptedToken);
            }

            // Persists the property dictionary so Initialize can restore the login data on a later
            // start.
            await Application.Current.SavePropertiesAsync();

            // With true, the container is switched to the signed-in state; SignIn passes false and
            // switches the page itself.
            if (redirectToMainPage)
            {
                var page = Application.Current.MainPage as CustomMasterDetailNavigationContainer;
                page.ChangeUserState(true);
            }
        }

        public async Task updateUserInformationInSession()
        {
            // Needs CurrentUserAuthentication with a UserId; the response content replaces
            // CurrentUser, so null content makes IsAuthenticated false.
            var currentUserResult = await Container.Resolve<IUserService>().GetUser(CurrentUserAuthentication.UserId);
            this.CurrentUser = currentUserResult.Content;
        }
    }
}
