/*
 * Signs a user in with email and password. Init creates both fields and their rules. The sign-in
 * command validates them, then asks the session account to log in manually, passing the email both
 * as the identifier and as the last argument. Any returned message is shown as a validation error.
 * The other commands show a contact-the-administrator alert or open the sign-up page.
 */
using FreshMvvm;
using SchoolApp.Base.Session;
using SchoolApp.Base.Validations;
using SchoolApp.Base.ViewModels;
using SchoolApp.Shared.Models;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace SchoolApp.ViewModels.Users
{
    class UserSignInViewModel : BasePageModel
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

        public override void Init(object initData)
        {
            base.Init(initData);
            Email = new ValidatableObject<string>();
            Password = new ValidatableObject<string>();
            AddValidations();
        }


        public ICommand SignInCommand => new Command(OnSignIn);

        public ICommand ForgotPasswordCommand => new Command(OnForgotPassword);
        public ICommand RegisterNowCommand => new Command(OnRegisterNow);


        private async void OnSignIn()
        {
            // The busy flag is set before validation and cleared after the login attempt
            // completes, whether or not validation passed.
            IsBusy = true;
            if (Validate())
            {
                await SignIn(Email.Value, Password.Value);
            }
            IsBusy = false;
        }

        private async Task SignIn(string emailOrPhone, string password)
        {
            var session = FreshIOC.Container.Resolve<ISession>();
            var response = await session.Account.ManualLoginUser(emailOrPhone, password, LoginType.Manual, emailOrPhone);
            // A non-null Message is treated as failure; a null Message shows nothing here.
            if(response.Message != null)
            {
                ShowValidationError(response.Message);
            }
        }

        private void OnForgotPassword()
        {
            CoreMethods.DisplayAlert("Повідомлення", "Зверніться будь ласка до Адміністратора для генерування нового коду приватного доступу", "ОК");
        }

        private void OnRegisterNow()
        {
            // The call is not awaited, so the handler returns before navigation finishes.
            CoreMethods.PushPageModel<UserSignUpViewModel>(true);
        }

        private void AddValidations()
        {
            // Email needs a non-empty value in email form; the password only needs to be
            // non-empty.
            Email.Validations.Add(new NotNullOrEmptyRule<string> { ValidationMessage = "Введіть E-mail" });
            Email.Validations.Add(new EmailRule<string> { ValidationMessage = "Невірні дані E-mail" });
            Password.Validations.Add(new NotNullOrEmptyRule<string> { ValidationMessage = "Введіть пароль" });
        }
    }
}
