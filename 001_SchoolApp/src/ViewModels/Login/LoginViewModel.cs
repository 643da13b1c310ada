/*
 * Drives the login screen. The user picks one of three roles, fills in that role's fields, and the
 * login command sends the request to a per-role routine. Each routine checks its inputs and calls
 * the auth API against the session's base URL. On success it saves the user into the session,
 * initializes notifications, registers the device and navigates to that role's home. A reset
 * command wipes secure storage and returns to the token screen. The school caption is built once,
 * in the constructor, from session values.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Collections.ObjectModel;
using SchoolApp.Services;

namespace SchoolApp.ViewModels.Login;

public partial class LoginViewModel : BaseViewModel
{
    private readonly AuthApiService _authApi;
    private readonly SessionService _session;
    private readonly NotificationService _notifications;
    private readonly NotificationPoller _poller;
    private readonly DeviceRegistrationService _devices;

    /// <summary>
    /// These strings must match the switch cases in LoginAsync and the IsStudent, IsTeacher and
    /// IsAdmin checks exactly, because the role is compared as a plain string.
    /// </summary>
    public ObservableCollection<string> Roles { get; } = new(new[] { "Student", "Teacher", "Admin" });

    [ObservableProperty] private string selectedRole = "Student";
    [ObservableProperty] private string admissionNo = string.Empty;
    [ObservableProperty] private string mobile = string.Empty;
    [ObservableProperty] private string username = string.Empty;
    [ObservableProperty] private string password = string.Empty;
    [ObservableProperty] private string schoolDisplayName = string.Empty;

    public bool IsStudent => SelectedRole == "Student";
    public bool IsTeacher => SelectedRole == "Teacher";
    public bool IsAdmin => SelectedRole == "Admin";

    public LoginViewModel(
        AuthApiService authApi,
        SessionService session,
        NotificationService notifications,
        NotificationPoller poller,
        DeviceRegistrationService devices)
    {
        _authApi = authApi;
        _session = session;
        _notifications = notifications;
        _poller = poller;
        _devices = devices;

        Title = "Login";
        SchoolDisplayName = BuildSchoolDisplayName(
            _session.SchoolCompanyName,
            _session.SchoolCity,
            _session.BaseUrl);
    }

    [RelayCommand]
    private async Task LoginAsync()
    {
        // Returns early while IsBusy is set, so a repeated tap does not start a second login.
        if (IsBusy)
            return;

        await RunAsync(async () =>
        {
            // A role that matches none of the cases runs no login routine at all.
            switch (SelectedRole)
            {
                case "Student":
                    await LoginStudentAsync();
                    break;
                case "Teacher":
                    await LoginTeacherAsync();
                    break;
                case "Admin":
                    await LoginAdminAsync();
                    break;
            }
        }, "Login failed.");
    }

    private async Task LoginStudentAsync()
    {
        if (string.IsNullOrWhiteSpace(AdmissionNo) || string.IsNullOrWhiteSpace(Mobile))
        {
            SetError("Enter admission number and mobile.");
            return;
        }

        // Students are identified by admission number and mobile, passed by position. No password
        // is sent.
        var (success, user, error) = await _authApi.LoginAsync(
            _session.BaseUrl, "Student", AdmissionNo, Mobile);

        // A false flag and a null user both count as failure. The API's error text wins over the
        // local fallback message.
        if (!success || user == null)
        {
            SetError(error ?? "No student found with this admission number and mobile.");
            return;
        }

        // The user is saved before the welcome toast reads AccountName from the session.
        await _session.SaveFromApiAsync(user);
        await _notifications.InitializeAsync();
        await _devices.RegisterAsync();
        // The student path is the only one that starts the poller. The teacher and admin paths
        // skip it.
        _poller.Start();
        await Navigation.ShowToastAsync($"Welcome, {_session.AccountName}!");
        Navigation.GoToStudent();
    }

    private async Task LoginTeacherAsync()
    {
        if (string.IsNullOrWhiteSpace(Mobile) || string.IsNullOrWhiteSpace(Password))
        {
            SetError("Enter mobile and password.");
            return;
        }

        // The named arguments send only mobile and password for teachers.
        var (success, user, error) = await _authApi.LoginAsync(
            _session.BaseUrl, "Teacher", mobile: Mobile, password: Password);

        if (!success || user == null)
        {
            SetError(error ?? "Invalid teacher credentials.");
            return;
        }

        await _session.SaveFromApiAsync(user);
        await _notifications.InitializeAsync();
        await _devices.RegisterAsync();
        await Navigation.ShowToastAsync($"Welcome, {_session.AccountName}!");
        Navigation.GoToTeacher();
    }

    private async Task LoginAdminAsync()
    {
        if (string.IsNullOrWhiteSpace(Username) || string.IsNullOrWhiteSpace(Password))
        {
            SetError("Enter username and password.");
            return;
        }

        // Admins log in with username and password, passed by name.
        var (success, user, error) = await _authApi.LoginAsync(
            _session.BaseUrl, "Admin", username: Username, password: Password);

        if (!success || user == null)
        {
            SetError(error ?? "Invalid admin credentials.");
            return;
        }

        await _session.SaveFromApiAsync(user);
        await _notifications.InitializeAsync();
        await _devices.RegisterAsync();
        await Navigation.ShowToastAsync($"Welcome, {_session.AccountName}!");
        Navigation.GoToAdmin();
    }

    /// <summary>
    /// The three role flags are computed and have no backing field, so their change events are
    /// raised here. Clearing the error stops a message from the previous role's checks from
    /// lingering.
    /// </summary>
    partial void OnSelectedRoleChanged(string value)
    {
        OnPropertyChanged(nameof(IsStudent));
        OnPropertyChanged(nameof(IsTeacher));
        OnPropertyChanged(nameof(IsAdmin));
        ClearError();
    }

    [RelayCommand]
    private async Task ResetTokenAsync()
    {
        var confirmed = await Application.Current!.Windows[0].Page!.DisplayAlert(
            "Reset Token",
            "This will return you to the token screen. Continue?",
            "Yes", "No");

        if (!confirmed)
            return;

        // RemoveAll clears every SecureStorage entry the app holds, not only the token.
        Microsoft.Maui.Storage.SecureStorage.Default.RemoveAll();
        Navigation.GoToToken();
    }

    private static string BuildSchoolDisplayName(string? companyName, string? city, string? baseUrl)
    {
        // Null inputs become empty strings, so the checks below need no null handling.
        var cleanedCompanyName = (companyName ?? string.Empty).Trim();
        var cleanedCity = (city ?? string.Empty).Trim();

        if (!string.IsNullOrWhiteSpace(cleanedCompanyName))
        {
            // For example, company " Green Valley " and city "Pune" give "Green Valley, Pune". An
            // empty city gives just "Green Valley".
            return string.IsNullOrWhiteSpace(cleanedCity)
                ? cleanedCompanyName
                : $"{cleanedCompanyName}, {cleanedCity}";
        }

        if (string.IsNullOrWhiteSpace(baseUrl))
            return "Selected School";

        var trimmedUrl = baseUrl.Trim();
        // A value that is not an absolute URI, such as "myschool", is shown trimmed and otherwise
        // unchanged.
        if (!Uri.TryCreate(trimmedUrl, UriKind.Absolute, out var uri))
            return trimmedUrl;

        var host = uri.Host;
        if (host.StartsWith("www.", StringComparison.OrdinalIgnoreCase))
            host = host[4..];

        var path = uri.AbsolutePath?.Trim('/') ?? string.Empty;
        return string.IsNullOrWhiteSpace(path) ? host : $"{host}/{path}";
    }
}
