/*
 * Registers a user from an email, password and access code. Init creates the three fields and
 * their rules. On sign-up, once validation passes, a UserModel holding the email is placed on the
 * session account. A manual UserLoginModel, with the email as identifier and the password as
 * token, is placed there too. Only then is VerifyUser called with the code, and any message it
 * returns is shown as a validation error.
 */
using FreshMvvm;
using SchoolApp.Base.Session;
using SchoolApp.Base.Validations;
using SchoolApp.Base.ViewModels;
using SchoolApp.RestService;
using SchoolApp.Shared.Models;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Xamarin.Forms;

namespace SchoolApp.ViewModels.Users
{
    class UserSignUpViewModel : BasePageModel
    {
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

        private ValidatableObject<string> _Password;

        public ValidatableObject<string> Password
        {
            get => _Password;
            set
            {
                _Password = value;
                RaisePropertyChanged(nameof(Password));
            }
        }

        private ValidatableObject<string> _Code;

        public ValidatableObject<string> Code
        {
            get => _Code;
            set
            {
                _Code = value;
                RaisePropertyChanged(nameof(Code));
            }
        }

        public override void Init(object initData)
        {
            base.Init(initData);
            Email = new ValidatableObject<string>();
            Password = new ValidatableObject<string>();
            Code = new ValidatableObject<string>();
            AddValidations();
        }

        public ICommand SignUpCommand => new Command(OnSignUp);

        /// <summary>
        /// IsBusy is set before validation and cleared after verification returns, also when
        /// validation fails.
        /// </summary>
        private async void OnSignUp()
        {
            IsBusy = true;
            if(Validate())
            {
                var _Session = FreshIOC.Container.Resolve<ISession>();
                
                var user = new UserModel
                {
                    Email = Email.Value,
                };
                // The email doubles as the identifier for manual login.
                var login = new UserLoginModel
                {
                    Identifier = Email.Value,
                    Token = Password.Value,
                    LoginType = LoginType.Manual
                };
                // The session keeps these values whatever VerifyUser returns; this handler does
                // not reset them.
                _Session.Account.CurrentUser = user;
                _Session.Account.CurrentUserAuthentication = login;

                await SignIn(Code.Value);
            }
            IsBusy = false;
        }

        private async Task SignIn(string code)
        {
            var session = FreshIOC.Container.Resolve<ISession>();
            var response = await session.Account.VerifyUser(code);
            // Only a non-null Message is shown; nothing else happens here on success.
            if (response.Message != null)
            {
                ShowValidationError(response.Message);
            }
        }

        private void AddValidations()
        {
            Email.Validations.Add(new NotNullOrEmptyRule<string> { ValidationMessage = "Введіть E-mail" });
            Email.Validations.Add(new EmailRule<string> { ValidationMessage = "Невірні дані E-mail" });
            Password.Validations.Add(new NotNullOrEmptyRule<string> { ValidationMessage = "Введіть пароль" });
            // The code is only checked for being non-empty here; checking its correctness is left
            // to VerifyUser.
            Code.Validations.Add(new NotNullOrEmptyRule<string> { ValidationMessage = "Введіть код доступу" });
        }
    }
}
