/*
 * Lets the user share an outgoing code, enter an incoming code to link another account, and switch
 * to one of the linked accounts. Picking an account through SelectedConnectUser updates every
 * item's selection flag and then starts the switch. The switch changes the active school first
 * when needed, then signs in as the chosen user and navigates back.
 */
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Page;
using SchoolApp.Base.RestService;
using SchoolApp.Base.Session;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.Resx;
using SchoolApp.RestService;
using SchoolApp.Synchronization;
using Sentry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace SchoolApp.ViewModels.Users;

/// <summary>
/// Passed to Init; it carries the linkable accounts and the outgoing code shown to the user.
/// </summary>
public class ConnectUsersInitData
{
    public List<ConnectUser> ConnectUsers { get; set; }

    public string Code { get; set; }
}

public class ConnectUsersViewModel : BasePageModel
{
    #region Fields

    private string _OutCode;

    private string _InCode;

    private string _ErrorMessage;

    private List<ConnectUser> _ConnectUsers;

    private ConnectUser _SelectedConnectUser;

    #endregion

    #region Commands

    public ICommand CopyCommand => new Command(async () => { await OnCopy(); });

    public ICommand ConnectUserCommand => new Command(async () => { await OnConnectUser(); });

    #endregion

    #region Properties

    public string OutCode
    {
        get { return _OutCode; }
        set { _OutCode = value; RaisePropertyChanged(nameof(OutCode)); }
    }

    public string InCode
    {
        get { return _InCode; }
        set { _InCode = value; RaisePropertyChanged(nameof(InCode)); }
    }

    public string ErrorMessage
    {
        get { return _ErrorMessage; }
        set { _ErrorMessage = value; RaisePropertyChanged(nameof(ErrorMessage)); }
    }

    public List<ConnectUser> ConnectUsers
    {
        get { return _ConnectUsers; }
        set { _ConnectUsers = value; RaisePropertyChanged(nameof(ConnectUsers)); }
    }

    public ConnectUser SelectedConnectUser
    {
        get { return _SelectedConnectUser; }
        set
        {
            _SelectedConnectUser = value;

            RaisePropertyChanged(nameof(SelectedConnectUser));

            // Only the item equal to the new value keeps IsSelected, and every other flag is
            // cleared; ConnectUsers must already be set, or this line throws.
            ConnectUsers.ForEach(x => x.IsSelected = x == value);

            // OnChangeUser is async void, so the setter returns before the switch finishes.
            OnChangeUser();
        }
    }

    #endregion

    #region Overrided Methods

    public override void Init(object initData)
    {
        base.Init(initData);

        if (initData is ConnectUsersInitData data)
        {
            // ConnectUsers is assigned first because the SelectedConnectUser setter iterates over
            // it. The preselected item then goes through OnChangeUser, which does nothing when it
            // is already the current user.
            ConnectUsers = data.ConnectUsers;
            SelectedConnectUser = ConnectUsers.Where(x => x.IsSelected).FirstOrDefault();
            OutCode = data.Code;
        }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Switches only to a different user. If that user belongs to another school, the school is
    /// stored in the secure cache, set on SchoolHelper and on the REST client, and the session
    /// school is reinitialized before the sign-in.
    /// </summary>
    private async void OnChangeUser()
    {
        var currentUser = AccountManager.Instance.CurrentUser;
        if(currentUser != null && SelectedConnectUser != null)
        {
            if(currentUser.ID != SelectedConnectUser.UserId)
            {
                if(SelectedConnectUser.SchoolID != SchoolHelper.SchoolId)
                {
                    SchoolData data = new SchoolData()
                    {
                        ShoolID = SelectedConnectUser.SchoolID,
                        Name = SelectedConnectUser.SchoolName,
                    };

                    CacheManager.Instance.PutSecureValue(Session.SCHOOL_KEY, data);
                    SchoolHelper.SchoolId = SelectedConnectUser.SchoolID;
                    ServiceHelper.GetService<IRestServiceClient>().SetSchoolID(SchoolHelper.SchoolId.Value);

                    await ServiceHelper.GetService<ISession>().InitializeSchool(true);
                }

                await AccountManager.Instance.ConnectUserSignIn(SelectedConnectUser.UserId);

                await Close();
            }
        }
    }

    /// <summary>
    /// Any clipboard or toast exception is reported to Sentry and not rethrown.
    /// </summary>
    private async Task OnCopy()
    {
        try
        {
            await Microsoft.Maui.ApplicationModel.DataTransfer.Clipboard.SetTextAsync(OutCode);
            Acr.UserDialogs.UserDialogs.Instance.Toast(ResourceStrings.CopiedToClipboard, TimeSpan.FromSeconds(Session.USERDIALOGS_TOAST_DURATION));
        }
        catch (Exception e)
        {
            SentrySdk.CaptureException(e);
        }
    }

    /// <summary>
    /// An unsuccessful response shows its ErrorMessage and success navigates back; a null result or
    /// content changes nothing.
    /// </summary>
    private async Task OnConnectUser()
    {
        var result = await ServiceHelper.GetService<IUserService>().ConnectUser(InCode);
        if(result?.Content != null)
        {
            if (!result.Content.Successful)
            {
                ErrorMessage = result.Content.ErrorMessage;
            }
            else
            {
                await Close();
            }
        }
    }

    private async Task Close()
    {
        await PageNavigation.BackAsync();
    }

    #endregion
}
