/*
 * Teacher registration screen. It takes an email, password and access code, plus acceptance of the
 * privacy policy. After validation it stores the user and a teacher login in AccountManager, then
 * verifies the access code with AccountManager.VerifyUser. A failure message is shown as a
 * validation error; in unbranded builds it also names the school currently selected in the cache.
 */
using SchoolApp.Base;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Page;
using SchoolApp.Base.Validations;
using SchoolApp.Resx;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;
using System.Windows.Input;

namespace SchoolApp.ViewModels.Users;

class UserSignUpViewModel : Base.ViewModels.BasePageModel
{
	private bool _IsPolicyAccepted;
	private ValidatableObject<string> _Email;
	private ValidatableObject<string> _Password;
	private ValidatableObject<string> _Code;

	#region Contructors

	public UserSignUpViewModel()
	{
		Email = new ValidatableObject<string>();
		Password = new ValidatableObject<string>();
		Code = new ValidatableObject<string>();

		IsPolicyAccepted = false;
		AddValidations();
	}

	#endregion Contructors

	#region Commands

	public ICommand SignUpCommand => new Command(OnSignUp);
	public ICommand PolicyLinkCommand => new Command(OnPolicyLink);


	#endregion Commands

	#region Properties
	public bool IsPolicyAccepted
	{
		get { return _IsPolicyAccepted; }
		set
		{
			_IsPolicyAccepted = value;
			RaisePropertyChanged(nameof(IsPolicyAccepted));
		}
	}
	public ValidatableObject<string> Email
	{
		get { return _Email; }
		set
		{
			_Email = value;
			RaisePropertyChanged(nameof(Email));
		}
	}

	public ValidatableObject<string> Password
	{
		get { return _Password; }
		set
		{
			_Password = value;
			RaisePropertyChanged(nameof(Password));
		}
	}

	public ValidatableObject<string> Code
	{
		get { return _Code; }
		set
		{
			_Code = value;
			RaisePropertyChanged(nameof(Code));
		}
	}

	#endregion Properties

	#region Methods

	private async void OnSignUp()
	{
		// Without policy acceptance the command returns silently: no busy state, no validation and
		// no message.
		if (IsPolicyAccepted)
		{
			using (new BusyViewModelHelper())
			{
				// Fields are trimmed before Validate so whitespace-only input fails the not-empty
				// rules.
				Email.Trim();
				Password.Trim();
				Code.Trim();

				if (Validate())
				{
					var user = new UserModel
					{
						Email = Email.Value
					};

					// The password is stored as the login Token, and the email doubles as the
					// login Identifier.
					var userLogin = new UserLoginModel
					{
						Identifier = Email.Value,
						Token = Password.Value,
						LoginType = Shared.Models.LoginType.Teacher
					};

					// Both are assigned before verification is awaited, so they hold the entered
					// details whatever VerifyUser returns.
					AccountManager.Instance.CurrentUser = user;
					AccountManager.Instance.CurrentUserAuthentication = userLogin;


					// Arguments go code first, then email, matching the SignIn parameter order.
					await SignIn(Code.Value, Email.Value);
				}
			}
		}
	}
   
	private async Task SignIn(string code, string email)
	{
		var result = await AccountManager.Instance.VerifyUser(code, email);
		// A non-null Message means verification failed; success is not handled further here.
		if (result.Message is not null)
		{
			var message = result.Message;

			if (!SchoolHelper.IsBranded)
			{
                // In unbranded builds the selected school is read from secure storage. If none is
                // stored, the message is left unchanged; otherwise it becomes, for example, the
                // server text, a blank line, then "SelectedSchool: <school name>".
                var schoolData = await CacheManager.Instance.GetSecureValue<SchoolData>(Base.Session.Session.SCHOOL_KEY);
                if (schoolData is not null)
                {
                    message += $"{Environment.NewLine}{Environment.NewLine}{ResourceStrings.SelectedSchool}: {schoolData.Name}";
                }
            }

			ShowValidationError(message);
		}
	}
    private void AddValidations()
    {
        // Email rules run in order: empty first, then format. The access code only has to be
        // non-empty.
        Email.Validations.Add(new NotNullOrEmptyRule<string> { ValidationMessage = ResourceStrings.PleaseInputEMail });
        Email.Validations.Add(new EmailRule<string> { ValidationMessage = ResourceStrings.IncorrectEMail });
        Password.Validations.Add(new NotNullOrEmptyRule<string> { ValidationMessage = ResourceStrings.PleaseInputPassword });
        Code.Validations.Add(new NotNullOrEmptyRule<string> { ValidationMessage = ResourceStrings.PleaseInputAccessCode });
    }

    private async void OnPolicyLink()
    {
        // Opens the same privacy policy document as the sign-in screen in the platform's preferred
        // browser.
        await Browser.Default.OpenAsync("https://learnhub.example/assets/%D0%9F%D0%BE%D0%BB%D1%96%D1%82%D0%B8%D0%BA%D0%B0%20%D0%BA%D0%BE%D0%BD%D1%84%D1%96%D0%B4%D0%B5%D0%BD%D1%86%D1%96%D0%B9%D0%BD%D0%BE%D1%81%D1%82%D1%96.pdf", BrowserLaunchMode.SystemPreferred);
    }
    #endregion
}
