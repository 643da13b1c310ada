/*
 * Loads the people whose tasks can be viewed, fills a filter picker with them and shows the task
 * list for the picked person. When the view first appears, the person list is fetched once and the
 * first person is preselected. The map from picker item ID to person is shared state: refreshing,
 * commenting and status changes all read the selected key from it to find the UserID they send.
 * Comment and status actions report back through ProcessResult, which reloads the list on success
 * or shows a toast on failure. Each reload rebuilds the bound collection in place.
 */
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Session;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.Models.PickerModels;
using SchoolApp.Resx;
using SchoolApp.RestService;
using SchoolApp.Synchronization;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace SchoolApp.ViewModels.UserTasks;

public class UserTaskListViewModel : BasePageModel
{
    #region Fields

    /// <summary>
    /// Set after the first load attempt whether or not any persons came back, so later appearances
    /// of the view never fetch the person list again.
    /// </summary>
    private bool _IsInitialized = false;

    private ObservableCollection<UserTask> _UserTasks;

    /// <summary>
    /// Keys are zero-based positions in the server's person list and double as picker ItemIDs; for
    /// example, the third person returned is stored under key 2, and its UserID is what the task
    /// queries send.
    /// </summary>
    private Dictionary<int, Shared.Models.UserTaskPersonModel> _FilterUserTaskPersonMap = new Dictionary<int, Shared.Models.UserTaskPersonModel>();

    /// <summary>
    /// Stays null until persons load, and refreshItems does nothing while it is null.
    /// </summary>
    private SelectedFilter SelectedFilter;

    private double _ActionTextWidth;

    private double _CommentActionTextWidth;

    #endregion 

    #region Properties

    public ObservableCollection<UserTask> UserTasks 
    {
        get { return _UserTasks; }
        set { _UserTasks = value; RaisePropertyChanged(nameof(UserTasks)); }
    }

    public double ActionTextWidth
    {
        get { return _ActionTextWidth; }
        set { _ActionTextWidth = value; RaisePropertyChanged(nameof(ActionTextWidth)); }
    }

    public double CommentActionTextWidth
    {
        get { return _CommentActionTextWidth; }
        set { _CommentActionTextWidth = value; RaisePropertyChanged(nameof(CommentActionTextWidth)); }
    }

    #endregion

    #region Commands

    /// <summary>
    /// Each read of the property builds a new Command, which receives the task from the bound item.
    /// </summary>
    public ICommand CommentCommand => new Command<UserTask>( async (userTask) =>
    {
        await OnComment(userTask);
    });

    public ICommand ActionCommand => new Command<UserTask>(async (userTask) =>
    {
        await OnAction(userTask);
    });

    #endregion

    #region Overrided Methods

    public override void Init(object initData)
    {
        UserTasks = new ObservableCollection<UserTask>();

        base.Init(initData);

        FilterModel = new ItemFilterPickerModel();

        // Each label width is the measured size of a sample string plus 20, so bound views can
        // reserve a fixed width.
        var actionTextSize = ServiceHelper.GetService<Base.Services.ITextMeterService>().MeasureTextSize("Aaaaaaaaaaa", 400, 12);
        ActionTextWidth = actionTextSize.Width + 20;

        var commentTextSize = ServiceHelper.GetService<Base.Services.ITextMeterService>().MeasureTextSize("99aa", 400, 14);
        CommentActionTextWidth = commentTextSize.Width + 20;
    }

    public async override void ViewIsAppearing(object? sender, EventArgs e)
    {
        base.ViewIsAppearing(sender, e);

        if (!_IsInitialized)
        {
            using (new BusyHelper(this, ResourceStrings.View_Loading))
            {
                // The callback only acts on a non-empty person list: it rebuilds the map and
                // picker items, preselects the first person and loads that person's tasks.
                await ServiceHelper.GetService<IUserTaskService>().GetUserTaskPersonList(async (data) =>
                {
                    if (data?.UserTaskPersons != null && data.UserTaskPersons.Any())
                    {
                        _FilterUserTaskPersonMap.Clear();

                        var i = 0;
                        List<ItemModel> items = new List<ItemModel>();
                        foreach (var person in data.UserTaskPersons)
                        {
                            _FilterUserTaskPersonMap.Add(i, person);
                            items.Add(new ItemModel() { ItemID = i, ItemName = person.FullName, FilterType = FilterType.None });
                            i++;
                        }

                        // The first item is key 0 with FilterType.None, so applySelection later
                        // compares against that pair.
                        var selection = items.First();
                        SelectedFilter = new SelectedFilter() { SelectedID = selection.ItemID, SelectedType = selection.FilterType };

                        (FilterModel as ItemFilterPickerModel).Init(items, selection, ResourceStrings.Task, ResourceStrings.Task, applySelection);

                        await refreshItems();
                    }
                });
            }

            _IsInitialized = true;
        }
    }

    /// <summary>
    /// Looks up the selected key, resolves the person's UserID and asks the service for that user's
    /// tasks; a null selection or unknown key leaves the list untouched.
    /// </summary>
    private async Task refreshItems()
    {
        if (SelectedFilter != null)
        {
            var userTaskPersonID = SelectedFilter.SelectedID;
            if (_FilterUserTaskPersonMap.ContainsKey(userTaskPersonID))
            {
                var userTaskPerson = _FilterUserTaskPersonMap[userTaskPersonID];
                var userID = userTaskPerson.UserID;

                await ServiceHelper.GetService<IUserTaskService>().GetUserTaskList(userID, (data) =>
                {
                    if (data != null)
                    {
                        processMessages(data);
                    }
                });
            }
        }
    }

    /// <summary>
    /// Rebuilds the list in place: the collection is cleared or created, tasks are ordered newest
    /// date first with dates formatted as day.month.year, and each task's comments are ordered
    /// newest first with the time included. A null comment list becomes an empty one, and IsEmpty
    /// is set from the result.
    /// </summary>
    private void processMessages(Shared.Models.UserTaskListModel userTasks)
    {
        if (userTasks?.UserTasks != null)
        {
            if (UserTasks == null)
            {
                UserTasks = new ObservableCollection<UserTask>();
            }
            else
            {
                UserTasks.Clear();
            }

            foreach (var userTask in userTasks.UserTasks.Where(x => !UserTasks.Any(m => m.Id == x.ID))
                .OrderByDescending(x => x.Date)
                .Select(x => new UserTask()
                 {
                    Id = x.ID,
                    Name = x.Name,
                    Description = x.Description,
                    UserID = x.UserID,
                    UserFullName = x.UserFullName,
                    Date = x.Date.ToString("dd.MM.yyyy"),
                    CreatedDate = x.CreatedDate.ToString("dd.MM.yyyy"),
                    Status = x.Status,
                    Priority = x.Priority,
                    UserTaskComments = x.UserTaskComments?.OrderByDescending(y => y.CreatedDate).Select(y => new UserTaskComment()
                    {
                        Id = y.ID,
                        Text = y.Text,
                        CreatedDate = y.CreatedDate.ToString("dd.MM.yyyy HH:mm"),
                        UserID = y.UserID,
                        UserFullName = y.UserFullName
                    })?.ToList() ?? new List<UserTaskComment>(),
                }).ToList())
            {
                UserTasks.Add(userTask);
            }

            IsEmpty = !(UserTasks?.Any() ?? false);
        }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Picker callback that reloads only when the chosen ID or filter type differs; picking item 2
    /// while 0 is selected reloads for the person at key 2, while picking 0 again does nothing.
    /// </summary>
    private async Task applySelection(ItemModel item)
    {
        if (SelectedFilter.SelectedType != item.FilterType || SelectedFilter.SelectedID != item.ItemID)
        {
            SelectedFilter = new SelectedFilter() { SelectedID = item.ItemID, SelectedType = item.FilterType };
            await refreshItems();
        }
    }

    /// <summary>
    /// Opens the comment popup for the task on behalf of the selected person's UserID, passing the
    /// signed-in user's full name; the popup's result goes through ProcessResult.
    /// </summary>
    private async Task OnComment(UserTask userTask)
    {
        var userTaskPersonID = SelectedFilter.SelectedID;
        if (_FilterUserTaskPersonMap.ContainsKey(userTaskPersonID))
        {
            var userTaskPerson = _FilterUserTaskPersonMap[userTaskPersonID];
            var userID = userTaskPerson.UserID;

            await Base.Popups.PopupPageNavigation.NavigateAsync<Pages.UserTasks.Popups.CommentPopupPage>(new Pages.UserTasks.Popups.CommentPopupPage(new Pages.UserTasks.Popups.CommentViewModel(userID, AccountManager.Instance.CurrentUser?.FullName, userTask, async (result) =>
            {
                await ProcessResult(result);
            })));
        }
    }

    /// <summary>
    /// Moves the task one status step on through GetNextStatus and sends the change for the
    /// selected person's UserID.
    /// </summary>
    private async Task OnAction(UserTask userTask)
    {
        var userTaskPersonID = SelectedFilter.SelectedID;
        if (_FilterUserTaskPersonMap.ContainsKey(userTaskPersonID))
        {
            var userTaskPerson = _FilterUserTaskPersonMap[userTaskPersonID];
            var userID = userTaskPerson.UserID;

            var nextStatus = GetNextStatus(userTask.Status);
            var model = new Shared.Models.UserTaskChangeStatusModel()
            {
                UserTaskID = userTask.Id,
                NewStatus = nextStatus
            };

            var result = await ServiceHelper.GetService<IUserTaskService>().ChangeStatus(userID, model);

            await ProcessResult(result);
        }
    }

    /// <summary>
    /// A Content of true reloads the tasks; false, a missing Content or a null result shows a
    /// save-problem toast.
    /// </summary>
    private async Task ProcessResult(Base.RestService.ExchangeResult<bool> result)
    {
        if (result?.Content == true)
        {
            await refreshItems();
        }
        else
        {
            Acr.UserDialogs.UserDialogs.Instance.Toast(ResourceStrings.ProblemWithSaving, TimeSpan.FromSeconds(Session.USERDIALOGS_TOAST_DURATION));
        }
    }

    /// <summary>
    /// Incative becomes New, New becomes InProgress and InProgress becomes Done; Done and any other
    /// value are returned unchanged.
    /// </summary>
    private Shared.Models.MobileUserTaskStatus GetNextStatus(Shared.Models.MobileUserTaskStatus currentStatus)
    {
        switch (currentStatus)
        {
            case Shared.Models.MobileUserTaskStatus.Incative: return Shared.Models.MobileUserTaskStatus.New;
            case Shared.Models.MobileUserTaskStatus.New: return Shared.Models.MobileUserTaskStatus.InProgress;
            case Shared.Models.MobileUserTaskStatus.InProgress: return Shared.Models.MobileUserTaskStatus.Done;
            case Shared.Models.MobileUserTaskStatus.Done: return Shared.Models.MobileUserTaskStatus.Done;
            default: return currentStatus;
        }
    }

    #endregion
}
