/*
 * Collects a comment on a task in a popup and submits it. The page builds a CommentViewModel from
 * the user ID, full name, task and callback. The view model enables saving only while the text is
 * non-empty. On add, it sends the comment through the task service, closes the top popup if one is
 * open, and then hands the service result to the callback.
 */
using Mopups.Pages;
using Mopups.Services;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.RestService;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.RestService;
using SchoolApp.Shared.Models;
using System.Windows.Input;

namespace SchoolApp.Pages.UserTasks.Popups;

public partial class TaskCommentPopup : PopupPage
{
    public TaskCommentPopup(string userID, string userFullName, UserTask? userTask, Action<ExchangeResult<bool>>? action)
    {
        InitializeComponent();
        BindingContext = new CommentViewModel(userID, userFullName, userTask, action);
    }
}

public class CommentViewModel : BasePageModel
{
    #region Fields

    private string _UserID;
    private string _UserFullName;
    private Action<ExchangeResult<bool>>? _Action;
    private string _Comment;
    private UserTask? _UserTask;

    #endregion
    #region Constructor

    public CommentViewModel(string userID, string userFullName, UserTask? userTask, Action<ExchangeResult<bool>>? action)
    {
        _UserID = userID;
        _UserFullName = userFullName;
        this.UserTask = userTask;
        _Action = action;
    }

    #endregion
    #region Properties

    /// <summary>
    /// Each read of this property builds a new Command that wraps OnAdd.
    /// </summary>
    public ICommand AddCommand => new Command(async () => { await OnAdd(); });

    public string Comment
    {
        get => _Comment;
        set
        {
            this._Comment = value;
            this.RaisePropertyChanged("Comment");

            // Null or empty text disables saving, but whitespace alone still enables it.
            if (string.IsNullOrEmpty(Comment))
                this.IsSaveButtonEnabled = false;
            else
                this.IsSaveButtonEnabled = true;
        }
    }

    public UserTask? UserTask
    {
        get => _UserTask;
        set
        {
            this._UserTask = value;
            this.RaisePropertyChanged("UserTask");
        }
    }

    #endregion
    #region Methods

    private async Task OnAdd()
    {
        UserTaskAddCommentModel model = new UserTaskAddCommentModel()
        {
            UserTaskID = this.UserTask.Id,
            Text = Comment,
        };
        var result = await ServiceHelper.GetService<IUserTaskService>().AddComment(_UserID, _UserFullName, model);

        // The popup is closed only when the stack holds one, and before the callback runs.
        if (MopupService.Instance.PopupStack.Any())
        {
            await MopupService.Instance.PopAsync(true);
        }

        // With no callback, the result is dropped.
        _Action?.Invoke(result);
    }

    #endregion
}
