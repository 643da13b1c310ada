/*
 * Teacher sign-in screen. It trims and validates the email and password, then requires the privacy
 * policy to be accepted before calling AccountManager.ManualLoginUser with the teacher login type.
 * An error message from the login is shown as a validation error. Separate commands open the
 * forgot-password page, the sign-up page or the policy document.
 */
using SchoolApp.Base;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Page;
using SchoolApp.Base.Validations;
using SchoolApp.Pages.Users;
using SchoolApp.Resx;
using SchoolApp.Synchronization;
using System.Windows.Input;

namespace SchoolApp.ViewModels.Users;

class UserSignInViewModel : Base.ViewModels.BasePageModel
{
	private string _AppVersion;
	private bool _IsPolicyAccepted;
	private ValidatableObject<string> _Email;
	private ValidatableObject<string> _Password;

	#region Contructors

	/// <summary>
	/// The validatable objects must exist before AddValidations attaches rules to them.
	/// </summary>
	public UserSignInViewModel()
	{
		Email = new ValidatableObject<string>();
		Password = new ValidatableObject<string>();

		AppVersion = App.AppVersion;
		IsPolicyAccepted = false;

		AddValidations();
	}

	#endregion Contructors

	#region Commands

	public Command SignInCommand => new Command(OnSignIn);
	public ICommand ForgotPasswordCommand => new Command(OnForgotPassword);
    public ICommand RegisterNowCommand => new Command(OnRegisterNow);
	public ICommand PolicyLinkCommand => new Command(OnPolicyLink);

	#endregion Commands

	#region Properties

	public string AppVersion
	{
		get { return _AppVersion; }
		set
		{
			_AppVersion = value;
			RaisePropertyChanged(nameof(AppVersion));
		}
	}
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

	#endregion Properties

	#region Methods

	private async void OnSignIn()
	{
		// The busy helper spans the awaited login and is disposed when the block ends, including
		// when the login throws.
		using (new BusyViewModelHelper())
		{
			// Trimming before Validate makes whitespace-only input fail the not-empty rules.
			Email.Trim();
			Password.Trim();
			if (Validate())
			{
				// The policy check only runs once field validation has passed, so field errors are
				// reported first.
				if (IsPolicyAccepted)
				    await SignIn(Email.Value, Password.Value);
				else
					ShowValidationError(ResourceStrings.PrivacyPolicyError);
			}
		}
    }

	private async Task SignIn(string emailOrPhone, string password)
	{
		// The entered identifier is passed both as the login and as the last argument. A non-null
		// Message means the login failed; otherwise nothing more happens here.
		var loginResult = await AccountManager.Instance.ManualLoginUser(emailOrPhone, password, Shared.Models.LoginType.Teacher, emailOrPhone);
		if (loginResult.Message is not null)
		{
			ShowValidationError(loginResult.Message);
		}
	}

	private async void OnForgotPassword()
	{
		await PageNavigation.NavigateAsync<UserForgotPasswordViewModel, UserForgotPasswordPage>(null);
	}

	private async void OnRegisterNow()
	{
		// The page is built by hand: the view model becomes its binding context and keeps a
		// reference to the page through CurrentPage, then the page is pushed onto the main
		// navigation stack.
		var viewModel = new UserSignUpViewModel();
		var page = new UserSignUpPage();
		page.BindingContext = viewModel;
		viewModel.CurrentPage = page;
		await (Application.Current.MainPage as NavigationPage).PushAsync(page);
	}

	private void AddValidations()
	{
		// Rules run in the order added: an empty email gets the "please input" message first, and
		// a malformed one gets the format message.
		Email.Validations.Add(new NotNullOrEmptyRule<string> { ValidationMessage = ResourceStrings.PleaseInputEMail });
		Email.Validations.Add(new EmailRule<string> { ValidationMessage = ResourceStrings.IncorrectEMail });
		Password.Validations.Add(new NotNullOrEmptyRule<string> { ValidationMessage = ResourceStrings.PleaseInputPassword });
	}

    private async void OnPolicyLink()
    {
		// Opens the privacy policy document in the platform's preferred browser.
		await Browser.Default.OpenAsync("https://learnhub.example/assets/%D0%9F%D0%BE%D0%BB%D1%96%D1%82%D0%B8%D0%BA%D0%B0%20%D0%BA%D0%BE%D0%BD%D1%84%D1%96%D0%B4%D0%B5%D0%BD%D1%86%D1%96%D0%B9%D0%BD%D0%BE%D1%81%D1%82%D1%96.pdf", BrowserLaunchMode.SystemPreferred);
    }
    #endregion
}
