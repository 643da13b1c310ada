using System.ComponentModel;
using System.Runtime.CompilerServices;
using SchoolApp.Base.ViewModels;

namespace SchoolApp.Base.Popups;

/// <summary>
/// Represents a UI command with a title.
/// </summary>
public class UICommand : Command , INotifyPropertyChanged
{
    private string _Title;

    /// <summary>
    /// Gets or sets the title of the UI command.
    /// </summary>
    public string Title
    {
        get => _Title;
        set
        {
            // PropertyChanged is raised only when the title actually changes.
            if (_Title != value)
            {
                _Title = value;
                OnPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Title is set through the property, but no handler can be attached yet, so no event is
    /// observed.
    /// </summary>
    public UICommand(string title, Action<object> execute, Func<object, bool> canExecute) : base(execute, canExecute)
        => (Title) = (title);

    public UICommand(string title, Action<object> execute) : base(execute)
        => (Title) = (title);

    public UICommand(string title, Action execute, Func<bool> canExecute) : base(execute, canExecute)
        => (Title) = (title);

    public UICommand(string title, Action execute) : base(execute)
        => (Title) = (title);

    /// <summary>
    /// Separate from Command's CanExecuteChanged; it reports only Title changes.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}

/// <summary>
/// Represents the view model for the push notification popup with a command parameter of type <typeparamref name="T"/>.
/// </summary>
/// <typeparam name="T">The type of the command parameter.</typeparam>
public class PushNotificationPopupViewModel<T> : PushNotificationPopupViewModel
{
    /// <summary>
    /// The page passes the whole view model, not this value, as each button's parameter, so execute
    /// delegates reach it through the view model.
    /// </summary>
    T _CommandParameter;

    /// <summary>
    /// Gets or sets the command parameter.
    /// </summary>
    public T CommandParameter
    {
        get => _CommandParameter;
        set => SetField(ref _CommandParameter, value);
    }
}

/// <summary>
/// Represents the view model for the push notification popup.
/// </summary>
public class PushNotificationPopupViewModel : PropertyChangedBase
{
    bool _IsWorking;
    IEnumerable<UICommand> _ActionButtons;
    string _Title;
    string _Body;
    Microsoft.Maui.Controls.ImageSource _Icon;

    /// <summary>
    /// Gets or sets a value indicating whether the popup is currently working.
    /// </summary>
    public bool IsWorking
    {
        get => _IsWorking;
        set => SetField(ref _IsWorking, value);
    }

    /// <summary>
    /// Gets or sets the collection of action buttons.
    /// </summary>
    public IEnumerable<UICommand> ActionButtons
    {
        get => _ActionButtons;
        // The page rebuilds its buttons only when this property changes, so a new collection must
        // be assigned; items added to the current one are not shown.
        set => SetField(ref _ActionButtons, value);
    }

    /// <summary>
    /// Gets or sets the title of the popup.
    /// </summary>
    public string Title
    {
        get => _Title;
        set => SetField(ref _Title, value);
    }

    /// <summary>
    /// Gets or sets the body of the popup.
    /// </summary>
    public string Body
    {
        get => _Body;
        set => SetField(ref _Body, value);
    }

    /// <summary>
    /// Gets or sets the icon displayed in the popup.
    /// </summary>
    public Microsoft.Maui.Controls.ImageSource Icon
    {
        get => _Icon;
        set => SetField(ref _Icon, value);
    }
}
