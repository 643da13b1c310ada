using CommunityToolkit.Mvvm.ComponentModel;

namespace SchoolApp.ViewModels;

/// <summary>
/// Base of the side screens' view models (Views/Admin, Student, Teacher, Login): a title, a busy
/// flag, an empty-list flag and one error message.
/// </summary>
public partial class BaseViewModel : ObservableObject
{
    [ObservableProperty] private string title = string.Empty;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(IsNotBusy))] private bool isBusy;
    [ObservableProperty] private bool isEmpty;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasError))] private string errorMessage = string.Empty;

    public bool IsNotBusy => !IsBusy;

    public bool HasError => !string.IsNullOrEmpty(ErrorMessage);

    protected void SetError(string message) => ErrorMessage = message;

    protected void ClearError() => ErrorMessage = string.Empty;

    /// <summary>Runs work while busy; if it throws, the given message becomes the error.</summary>
    protected async Task RunAsync(Func<Task> work, string errorMessage)
    {
        IsBusy = true;
        ClearError();
        try
        {
            await work();
        }
        catch
        {
            SetError(errorMessage);
        }
        finally
        {
            IsBusy = false;
        }
    }
}
