/*
 * Shows the user's notification messages, with a full reload each time the view appears and
 * ID-based paging for older messages. refreshItems and GetModeItems both feed processMessages,
 * which merges a batch into the bound collection and sets the paging cursor. Listeners learn of
 * full reloads through OnItemsRefreshed.
 */
using SchoolApp.Base.Helpers;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.Resx;
using SchoolApp.RestService;
using SchoolApp.Shared.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace SchoolApp.ViewModels.Users;

public class NotificationMessagesViewModel : BasePageModel
{
    #region Fields

    /// <summary>
    /// Invoked only after a full refresh, never after a page of older messages is merged in.
    /// </summary>
    public Action OnItemsRefreshed;

    private ObservableCollection<NotificationMessageItem> _Messages;

    private bool _IndicatorIsVisible;

    /// <summary>
    /// Paging cursor: the smallest message ID of the last batch when that batch held at least 20
    /// messages, otherwise null, which makes HasMoreMessages false and GetModeItems do nothing.
    /// </summary>
    private int? lastID;

    #endregion

    #region Properties

    public DateTime ItemRefreshedTime { get; set; }

    public bool HasMoreMessages => lastID.HasValue;

    public ObservableCollection<NotificationMessageItem> Messages
    {
        get { return _Messages; }
        set { _Messages = value; RaisePropertyChanged(nameof(Messages)); }
    }

    public bool IndicatorIsVisible
    {
        get { return _IndicatorIsVisible; }
        set { _IndicatorIsVisible = value; RaisePropertyChanged(nameof(IndicatorIsVisible)); }
    }

    #endregion

    #region Overrided Methods

    public override void Init(object initData = null)
    {
        this.Messages = new ObservableCollection<NotificationMessageItem>();

        base.Init(initData);
    }

    public async override void ViewIsAppearing(object sender, EventArgs e)
    {
        base.ViewIsAppearing(sender, e);
        using (new BusyHelper(this, ResourceStrings.Downloading))
        {
            await refreshItems();
        }
    }

    private async Task refreshItems()
    {
        await ServiceHelper.GetService<IUserService>().GetNotificationMessages((messages) =>
        {
            processMessages(messages, true);
            ItemRefreshedTime = DateTime.Now;
        });
    }

    public async Task GetModeItems()
    {
        if (lastID != null)
        {
            await ServiceHelper.GetService<IUserService>().GetAdditionalNotificationMessages(lastID.Value, (messages) =>
            {
                processMessages(messages, false);
            });
        }
    }

    /// <summary>
    /// When refresh is true, the list is cleared first. Messages whose ID is already shown are
    /// skipped; the rest are sorted newest first and each is inserted at index 0, so a batch ends
    /// up oldest first at the top. For example, dates 3, 2, 1 are shown as 1, 2, 3.
    /// </summary>
    private void processMessages(List<NotificationMessageModel> messages, bool refresh)
    {
        if (messages != null)
        {
            var refreshItems = false;
            if (refresh || this.Messages == null)
            {
                if (this.Messages == null)
                {
                    this.Messages = new ObservableCollection<NotificationMessageItem>();
                }
                else
                {
                    this.Messages.Clear();
                }

                refreshItems = true;
            }

            foreach(var message in messages.Where(x => !Messages.Any(m => m.Id == x.ID))
                .OrderByDescending(x => x.Date)
                .Select(x => new NotificationMessageItem()
                {
                    Id = x.ID,
                    Message = x.Message,
                    Date = x.Date.ToString("MMM dd | HH:mm"),
                    Title = x.Title
                }).ToList() ?? new List<NotificationMessageItem>())
            {
                this.Messages.Insert(0, message);
            }

            if(messages.Count >= 20)
            {
                lastID = messages.Min(x => x.ID);
            }
            else
            {
                lastID = null;
            }

            if (refreshItems)
            {
                OnItemsRefreshed?.Invoke();
            }
        }
    }

    #endregion
}
