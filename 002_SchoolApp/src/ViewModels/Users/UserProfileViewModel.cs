/*
 * Shows and edits the signed-in user's profile. Init creates the Email field and attaches its
 * rules. Each time the view appears, the fields are refilled from the session's current user, and
 * IsManualLogin records whether that user logged in manually. Saving sends the new email to the
 * user service and, on success, writes it back into the session; the commands sign out or open the
 * change-password page.
 */
using FreshMvvm;
using SchoolApp.Base.Session;
using SchoolApp.Base.Validations;
using SchoolApp.Base.ViewModels;
using SchoolApp.Pages.Users;
using SchoolApp.RestService;
using SchoolApp.Shared.Models;
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace SchoolApp.ViewModels.Users
{
    class UserProfileViewModel : BasePageModel
    {
        private bool _IsManualLogin;
        public bool IsManualLogin
        {
            get => _IsManualLogin;
            set
            {
                _IsManualLogin = value;
                RaisePropertyChanged(nameof(IsManualLogin));
            }
        }

        private string _FullName;
        public string FullName
        {
            get => _FullName;
            set
            {
                _FullName = value;
                RaisePropertyChanged(nameof(FullName));
            }
        }

        private ValidatableObject<string> _Email;
        public ValidatableObject<string> Email
        {
            get => _Email;
            set
            {
                _Email = value;
                RaisePropertyChanged(nameof(Email));
            }
        }

        public override void Init(object initData)
        {
            base.Init(initData);
            // Must exist before AddValidations runs and before ViewIsAppearing sets Email.Value.
            Email = new ValidatableObject<string>();
            AddValidations();
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            var _Session = FreshIOC.Container.Resolve<ISession>();
            // Reloaded on each appearance, so unsaved edits are replaced by the session values.
            IsManualLogin = _Session.Account.CurrentUserAuthentication.LoginType == LoginType.Manual;
            FullName = _Session.Account.CurrentUser.FullName;
            Email.Value = _Session.Account.CurrentUser.Email;
        }


        /// <summary>
        /// A new Command is created on each read of the property.
        /// </summary>
        public ICommand SignOutCommand => new Command(OnSignOut);

        public ICommand ChangePasswordCommand => new Command(OnChangePassword);

        /// <summary>
        /// IsBusy stays true across the validation and the awaited update, and is cleared even when
        /// validation fails.
        /// </summary>
        protected override async void OnSave()
        {
            IsBusy = true;
            if (Validate())
            {
                var _Session = FreshIOC.Container.Resolve<ISession>();
                var userReq = new UserUpdateModel()
                {
                    ID = _Session.Account.CurrentUser.ID,
                    EmailChanged = true,
                    Email = Email.Value,
                };
                var res = await FreshIOC.Container.Resolve<IUserService>().UpdateUser(userReq);
                // The session changes only when the service reports success in Content.
                if (res.Content)
                {
                    _Session.Account.CurrentUser.Email = userReq.Email;
                    // For manual logins the email is also the login identifier, so it is replaced
                    // too and the account is saved back to the session.
                    if(_Session.Account.CurrentUserAuthentication.LoginType == LoginType.Manual){
                        _Session.Account.CurrentUserAuthentication.Identifier = userReq.Email;
                        await _Session.Account.SaveUserToSession(false);
                    }
                }
            }
            IsBusy = false;
        }

        private void OnSignOut()
        {
            FreshIOC.Container.Resolve<ISession>().Account.SignOut();
        }

        private async void OnChangePassword()
        {
            await CoreMethods.PushPageModel<UserChangePasswordViewModel>(true);
        }

        private void AddValidations()
        {
            Email.Validations.Add(new NotNullOrEmptyRule<string> { ValidationMessage = "Введіть E-mail" });
            Email.Validations.Add(new EmailRule<string> { ValidationMessage = "Невірні дані E-mail" });
        }
    }
}
