/*
 * Changes the signed-in user's password from two validated entry fields. Init creates the fields
 * and attaches a non-empty rule to each. OnSave checks both fields, requires an exact match
 * between them, sends the update, saves the new credential to the session on success and navigates
 * back.
 */
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Page;
using SchoolApp.Base.Session;
using SchoolApp.Base.Validations;
using SchoolApp.Base.ViewModels;
using SchoolApp.Resx;
using SchoolApp.RestService;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;
using System;

namespace SchoolApp.ViewModels.Users;

internal class UserChangePasswordViewModel : BasePageModel
{
    #region Fields

    private ValidatableObject<string> _Password;

    private ValidatableObject<string> _PasswordConfirmation;

    #endregion 

    #region Overrided Methods

    public override void Init(object initData)
    {
        base.Init(initData);

        Password = new ValidatableObject<string>();
        PasswordConfirmation = new ValidatableObject<string>();
        AddValidations();
    }

    public override void ViewIsAppearing(object? sender, EventArgs e)
    {
        base.ViewIsAppearing(sender, e);
    }

    #endregion

    #region Properties

    public ValidatableObject<string> Password
    {
        get { return _Password; }
        set
        {
            _Password = value;
            RaisePropertyChanged("Password");
        }
    }

    public ValidatableObject<string> PasswordConfirmation
    {
        get { return _PasswordConfirmation; }
        set
        {
            _PasswordConfirmation = value;
            RaisePropertyChanged("PasswordConfirmation");
        }
    }

    #endregion

    #region Menthods

    protected async override void OnSave()
    {
        using (new BusyHelper(this, ""))
        {
            if (Validate())
            {
                // The match check runs only after both fields pass validation; a mismatch shows an
                // error and sends nothing.
                if (String.Equals(Password.Value, PasswordConfirmation.Value, StringComparison.InvariantCulture))
                {
                    var model = new UserUpdateModel()
                    {
                        ID = AccountManager.Instance.CurrentUser.ID,
                        PasswordChanged = true,
                        Password = Password.Value
                    };

                    var updateResult = await ServiceHelper.GetService<IUserService>().UpdateUser(model);
                    // On success, the new password becomes the authentication Token and the
                    // session is saved; the page navigates back whether or not the update
                    // succeeded.
                    if (updateResult.Content)
                    {
                        AccountManager.Instance.CurrentUserAuthentication.Token = model.Password;

                        await AccountManager.Instance.SaveUserToSession(false);
                    }

                    await PageNavigation.BackAsync();
                }
                else
                {
                    ShowValidationError(ResourceStrings.PasswordsDoNotMatch);
                }
            }
        }
    }

    /// <summary>
    /// Each field gets only a non-empty rule, each with its own message.
    /// </summary>
    private void AddValidations()
    {
        this.Password.Validations.Add(new NotNullOrEmptyRule<string>() { ValidationMessage = ResourceStrings.EnterPassword });
        this.PasswordConfirmation.Validations.Add(new NotNullOrEmptyRule<string>() { ValidationMessage = ResourceStrings.EnterPasswordConfirmation });
    }

    #endregion
}
