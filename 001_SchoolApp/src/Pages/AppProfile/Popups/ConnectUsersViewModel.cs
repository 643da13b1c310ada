/*
 * Backs a popup for connecting users: it shows an outgoing code the user can copy, sends an
 * entered code to the user service, and lists connected users. Choosing a list entry makes it the
 * only selected one. If that entry is a different user from the one signed in, the code switches
 * school when needed, signs in as that user and closes the popup. Close pops only when a popup is
 * on the stack.
 */
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.RestService;
using SchoolApp.Base.Session;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.RestService;
using SchoolApp.Synchronization;
using TinyIoC;
using Xamarin.Essentials;
using Xamarin.Forms;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Extensions;

namespace SchoolApp.Pages.AppProfile.Popups
{
    public class ConnectUsersViewModel : PropertyChangedBase
    {
        string _OutCode;
        string _InCode;
        private string _ErrorMessage;
        List<ConnectUser> _ConnectUsers;
        ConnectUser _SelectedConnectUser;

        public ConnectUsersViewModel(List<ConnectUser> connectUsers, string code)
        {
            ConnectUsers = connectUsers;
            // This assignment runs the setter, so the initial selection also calls OnChangeUser.
            // ConnectUsers must not be null here, or Where throws.
            SelectedConnectUser = ConnectUsers.Where(x => x.IsSelected).FirstOrDefault();
            OutCode = code;
        }

        /// <summary>
        /// Each read of this property builds a new Command.
        /// </summary>
        public ICommand CopyCommand =>
            new Command(async () => await OnCopy());

        public ICommand ConnectUserCommand =>
         new Command(async () => await OnConnectUser());

        #region properties 
        public string OutCode
        {
            get => _OutCode;
            set => SetField(ref _OutCode, value);
        }
        public string InCode
        {
            get => _InCode;
            set => SetField(ref _InCode, value);
        }
        public string ErrorMessage
        {
            get => _ErrorMessage;
            set => SetField(ref _ErrorMessage, value);
        }
        public List<ConnectUser> ConnectUsers
        {
            get => _ConnectUsers;
            set => SetField(ref _ConnectUsers, value);
        }
        public ConnectUser SelectedConnectUser
        {
            get => _SelectedConnectUser;
            set
            {
                SetField(ref _SelectedConnectUser, value);
                // Clears IsSelected on every entry except the chosen one. A null value clears them
                // all.
                ConnectUsers.ForEach(x => x.IsSelected = x == value);
                OnChangeUser();
            }
        }

        /// <summary>
        /// Because this is async void, its exceptions never reach the setter that calls it.
        /// </summary>
        async void OnChangeUser()
        {
            if (SelectedConnectUser != null && AccountManager.Instance.CurrentUser is not null && AccountManager.Instance.CurrentUser.ID != SelectedConnectUser.UserId)
            {
                // The school switch must finish before sign-in. It stores the school in the secure
                // cache, updates SchoolHelper and the REST client's school ID, and then
                // reinitializes the session.
                if (SelectedConnectUser.SchoolID != SchoolHelper.SchoolId)
                {
                    var schoolInfo = new SchoolData
                    {
                        ShoolID = SelectedConnectUser.SchoolID,
                        Name = SelectedConnectUser.SchoolName
                    };
                    CacheManager.Instance.PutSecureValue(Session.SCHOOL_KEY, schoolInfo);

                    SchoolHelper.SchoolId = SelectedConnectUser.SchoolID;
                    TinyIoCContainer.Current.Resolve<IRestServiceClient>().SetSchoolID(SchoolHelper.SchoolId.Value);

                    await TinyIoCContainer.Current.Resolve<ISession>().InitializeSchool(true);
                }

                await AccountManager.Instance.ConnectUserSignIn(SelectedConnectUser.UserId, null);
                await Close();
            }

        }
        #endregion
        #region async methods

        async Task OnCopy()
        {
            try
            {
                await Clipboard.SetTextAsync(OutCode);
            }
            catch (Exception ex)
            {
                // Clipboard failures are reported and swallowed, so the command never throws.
                Crashes.TrackError(ex);
            }
        }

        async Task OnConnectUser()
        {
            var result = await TinyIoCContainer.Current.Resolve<IUserService>().ConnectUser(InCode);
            // A null result or null content leaves ErrorMessage as it was and keeps the popup
            // open.
            if (result?.Content != null)
            {
                if (!result.Content.Successful)
                    ErrorMessage = result.Content.ErrorMessage;
                else
                    await Close();
            }

        }

        #endregion

        async Task Close()
        {
            // The guard stops PopPopupAsync from running when no popup is shown.
            if (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                await Application.Current.MainPage.Navigation.PopPopupAsync();
            }
        }
    }
}
