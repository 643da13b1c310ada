/*
 * Loads the school news feed, keeps the full list in _AllItems and shows a filtered copy in Items,
 * split into fixed information and ordinary news. Each time the view appears, refreshItems reloads
 * from INewsService, chooses the filter from what came back and refills Items. For teachers and
 * parent contacts who hold the send right and have at least one class, it also adds a top-menu
 * button that opens the send page. Picking an item pushes the detail page. The mark-all command
 * asks for confirmation first, then clears the new flags on every item. Init must run first,
 * because it creates the lock, the collections and the default filter.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Locks;
using SchoolApp.Base.Page;
using SchoolApp.Base.Popups;
using SchoolApp.Base.RestService;
using SchoolApp.Models;
using SchoolApp.Pages.News;
using SchoolApp.RestService;
using SchoolApp.Resx;
using SchoolApp.Shared.Helpers;
using SchoolApp.Shared.Models;

namespace SchoolApp.ViewModels.News;
public class NewsListViewModel : Base.ViewModels.BasePageModel
{
    /// <summary>
    /// Created in Init but not used by any of the methods in this class.
    /// </summary>
    private PreventMultipleOpenLock _PreventMultipleOpenLock;
    private ObservableCollection<Models.News> _Items;
    public ObservableCollection<Models.News> Items
    {
        get { return _Items; }
        set
        {
            _Items = value;
            RaisePropertyChanged("Items");
        }
    }

    private Models.News _SelectedItem;
    public Models.News SelectedItem
    {
        get { return _SelectedItem; }
        set
        {
            _SelectedItem = value;
            RaisePropertyChanged("SelectedItem");

            // Opens the detail page for the chosen item and then resets the selection, so tapping
            // the same item again still triggers a change. The reset re-enters this setter with
            // null, which only raises the change notice.
            if (SelectedItem != null)
            {
                this.PushPageModel<NewsViewModel, NewsPage>(SelectedItem);
                SelectedItem = null;
            }
        }
    }

    private bool _ShowFilterButtons;
    public bool ShowFilterButtons
    {
        get => _ShowFilterButtons;
        set
        {
            _ShowFilterButtons = value;
            RaisePropertyChanged("ShowFilterButtons");
        }
    }

    private SchoolNewsFilterType _FilterType;
    public SchoolNewsFilterType FilterType
    {
        get => _FilterType;
        set
        {
            _FilterType = value;
            RaisePropertyChanged("FilterType");
        }
    }

    private List<Class> _Classes;
    /// <summary>
    /// Holds every item from the last load, both fixed and ordinary; GetNews filters it into Items,
    /// and mark-all changes these same instances.
    /// </summary>
    public List<Models.News> _AllItems;

    public ICommand ChangeFilterTypeCommand
    {
        get
        {
            // Creates a new command on every get, bound to OnChangeFilterType, which takes the
            // filter value as its parameter.
            return new Command<SchoolNewsFilterType>(OnChangeFilterType);
        }
    }


    public override void Init(object initData = null)
    {
        _PreventMultipleOpenLock = new PreventMultipleOpenLock();
        Items = new ObservableCollection<Models.News>();
        ShowFilterButtons = false;
        _AllItems = new List<Models.News>();

        // A caller can choose the starting tab with NewsInitModel; otherwise the ordinary news tab
        // is used. refreshItems may still override this once the data arrives.
        if (initData is NewsInitModel param)
        {
            FilterType = param.SchoolNewsFilterType;
        }
        else
        {
            FilterType = SchoolNewsFilterType.News;
        }

        // Only mark-all is offered at first; ViewIsAppearing replaces this list when the user is
        // allowed to send news.
        TopMenuCommands = new List<TopMenuCommand>()
        {
            new TopMenuCommand("\uF06E", new Command(OnMarkAllAsSeend)),
        };

        base.Init(initData);
    }

    public async override void ViewIsAppearing(object sender, EventArgs e)
    {
        base.ViewIsAppearing(sender, e);

        using (new BusyHelper(this, ResourceStrings.View_Loading))
        {
            await refreshItems();

            // The send button is added only if all of these hold: the user group is teacher or
            // parent contact, the user has the SendSchoolApp right, the class service returns a
            // list, and that list has at least one class. If the service returns null, _Classes
            // keeps its earlier value.
            if (UserGroup == UserGroupType.ParentContact ||
                UserGroup == UserGroupType.Teacher)
            {
                if (HasRight(Right.SendSchoolApp))
                {
                    var classes = await ServiceHelper.GetService<IClassService>().GetTeacherClasses();
                    if (classes != null)
                    {
                        // The mapped list cannot be null here because classes is not null, so the
                        // Any check below is valid.
                        _Classes = classes.Select(x => new Models.Class()
                        {
                            Id = x.ID,
                            Grade = x.Grade,
                            Name = x.Name,
                        })?.ToList();

                        
                        if (_Classes.Any())
                        {
                            TopMenuCommands = new List<TopMenuCommand>()
                            {
                                new TopMenuCommand("\uF067", new Command(OnNewsSend)),
                                new TopMenuCommand("\uF06E", new Command(OnMarkAllAsSeend)),
                            };
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reloads the list and then opens the news item with this ID, if it is in the current filtered
    /// Items.
    /// </summary>
    public async Task OpenNews(int newsId)
    {
        await refreshItems(newsId);
    }

    async Task refreshItems(int? newsId = null)
    {
        // The callback does all of its work only when the service passes a non-null list; on null,
        // the filter, Items and IsEmpty are left unchanged.
        await ServiceHelper.GetService<INewsService>().GetNewsList(false, (news) =>
        {
            if (news != null)
            {
                _AllItems = news.Select(x => new Models.News()
                {
                    Id = x.ID,
                    Title = x.Title,
                    Message = x.Message,
                    CreatedDate = x.CreatedDate,
                    CreatedDateString = x.CreatedDate.ToShortDateString(),
                    IsNew = !x.IsReceived,
                    IsFixed = x.IsFixed,
                    Model = x
                })?.ToList();

                if (_AllItems != null)
                {
                    foreach (var card in news.Where(x => x.ImageList != null))
                    {
                        // Single expects exactly one mapped item per ID, so an ID that appears
                        // twice in the response would throw here.
                        var cardViewModel = _AllItems.Single(x => x.Id == card.ID);
                        cardViewModel.AllImages = new List<FileStorageModel>();

                        foreach (var file in card.ImageList)
                        {
                            cardViewModel.AllImages.Add(file);
                        }
                        // The first image, if there is one, becomes the thumbnail URL; the full
                        // list stays in AllImages.
                        cardViewModel.ImageURL = cardViewModel.AllImages.FirstOrDefault()?.StorageURL;
                    }
                }

                // The filter buttons appear only when at least one fixed item exists. If every
                // item is fixed, the view switches to the fixed tab so it is not empty; for
                // example, 3 fixed and 0 ordinary items give FixedInformation. If nothing is
                // fixed, the view is forced back to News.
                ShowFilterButtons = _AllItems.Any(x => x.IsFixed);
                if (ShowFilterButtons)
                {
                    if (!_AllItems.Any(x => !x.IsFixed))
                    {
                        FilterType = SchoolNewsFilterType.FixedInformation;
                    }
                }
                else
                {
                    FilterType = SchoolNewsFilterType.News;
                }

                InitializeItems();

                if (newsId != null)
                {
                    // The ID is searched only in Items, which is already filtered, so an item
                    // hidden by the current tab is not opened.
                    var item = Items?.FirstOrDefault(x => x.Id == newsId); // NOTE: load news if notifications are off

                    if (item != null)
                    {
                        // Navigation is moved to the main thread because this callback may run
                        // elsewhere. The check skips the push when a NewsPage is already the
                        // current page.
                        MainThread.BeginInvokeOnMainThread(async () =>
                        {
                            if (!(PageNavigation.CurrentPage is NewsPage)) // prevent duble opening 
                            {
                                await this.PushPageModel<NewsViewModel, NewsPage>(item);
                            }
                        });
                    }
                }
                // IsEmpty is true when Items is null or has no items.
                IsEmpty = !(Items?.Any()).GetValueOrDefault();
            }
        }, false);
    }

    public async void OnNewsSend()
    {
        // Does nothing when there is no connection; the verification is given a message action, or
        // the class list has not been loaded yet.
        if (RestServiceClient.VerifyConnection(ConnectionMissingAction.ConnectionMessage, true, nameof(OnNewsSend)) && _Classes != null)
        {
            NewsSendViewModelInitData parameter = new NewsSendViewModelInitData() { Classes = _Classes };
            await this.PushPageModel<NewsSendViewModel, NewsSendPage>(parameter);
        }
    }

    public async void OnMarkAllAsSeend()
    {
        if (_AllItems != null && RestServiceClient.VerifyConnection(ConnectionMissingAction.ConnectionMessage, true, nameof(OnMarkAllAsSeend)))
        {
            // The service call runs only after the user confirms in the question popup.
            var page = new QuestionPopupPage(
                new QuestionViewModel(
                    async () =>
                    {
                        using (new BusyHelper(this, ResourceStrings.View_Loading))
                        {
                            var response = await ServiceHelper.GetService<INewsService>().MarkAllAsSeen();
                            // Local flags and notification counts change only when the server
                            // reports success with true. A null response or false leaves
                            // everything as it was.
                            if (response?.Content == true)
                            {
                                // Items holds these same instances, so the flags shown in the list
                                // change too.
                                foreach (var news in _AllItems)
                                {
                                    news.IsNew = false;
                                }

                                ServiceHelper.GetService<Base.Session.ISession>().UpdateNotificationNumbers(false, ConnectionMissingAction.InternetConnectionPage, false);
                            }
                        }
                    },
                    ResourceStrings.WouldYouLikeToMarkAllNewsAsSeen,
                    ResourceStrings.Yes,
                    null));

            await PopupPageNavigation.NavigateAsync<QuestionPopupPage>(page);
        }
    }

    void OnChangeFilterType(SchoolNewsFilterType type)
    {
        FilterType = type;
        InitializeItems();
    }

    /// <summary>
    /// Refills the existing collection instead of replacing it, so views bound to Items keep the
    /// same instance. It creates a new collection only when Items is null.
    /// </summary>
    void InitializeItems()
    {
        if (Items == null)
        {
            Items = new ObservableCollection<Models.News>(GetNews());
        }
        else
        {
            Items.Clear();
            foreach (var news in GetNews())
            {
                Items.Add(news);
            }
        }
    }

    List<Models.News> GetNews()
    {
        // Any value other than FixedInformation, News included, gives the ordinary, non-fixed
        // items.
        return FilterType switch
        {
            SchoolNewsFilterType.FixedInformation => _AllItems.Where(x => x.IsFixed).ToList(),
            _ => _AllItems.Where(x => !x.IsFixed).ToList()
        };
    }
}
