/*
 * Builds the home screen's list of summary cards and sends a tapped card to the matching part of
 * the app. When the view appears and the home page is on top of the detail navigation stack, it
 * asks the general service for the main info. The service calls back into Refresh, which turns
 * each returned card model into a MainCardInfo with text, colour and icon; some card types are
 * kept only when their section exists in the master-detail menu. Selecting a card runs OpenCard,
 * which opens the matching page model and then passes the card's id or custom data to that page's
 * view model, or shows a notifications popup. When the main info carries notifications, a page
 * header command is set that opens a popup for sending one.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using FreshMvvm;
using Microsoft.AppCenter.Crashes;
using Rg.Plugins.Popup.Extensions;
using SchoolApp.Base.Page;
using SchoolApp.Base.Popups;
using SchoolApp.Base.ViewModels;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.MasterDetailNavigation;
using SchoolApp.Base.RestService;
using SchoolApp.Models;
using SchoolApp.Pages;
using SchoolApp.RestService;
using SchoolApp.Resx;
using SchoolApp.Shared.Models;
using SchoolApp.ViewModels.Calendar;
using SchoolApp.ViewModels.Meals;
using SchoolApp.ViewModels.Messages;
using SchoolApp.ViewModels.News;
using SchoolApp.ViewModels.PupilDaybook;
using SchoolApp.Shared.Extensions;
using SchoolApp.Synchronization;
using Xamarin.Forms;

namespace SchoolApp.ViewModels
{
    public class HomeViewModel : BasePageModel
    {
        #region Fields

        private ObservableCollection<MainCardInfo> _Items;
        private string _UserFullName;
        private MainCardInfo _SelectedItem;

        /// <summary>
        /// Set only when a refresh returns a non-empty notification list, so a later refresh with
        /// none keeps the earlier list; OnSendNotification hands it to the send popup.
        /// </summary>
        private List<MainNotificationInfoModel> _Notifications;

        /// <summary>
        /// Called after a card has been opened so the view can reset its own list selection; it is
        /// null-checked, so the view may leave it unset.
        /// </summary>
        public Action ClearSelection;

        #endregion

        #region Properties

        /// <summary>
        /// Created on the first refresh and afterwards cleared and refilled in place, so the bound
        /// list keeps the same collection instance.
        /// </summary>
        public ObservableCollection<MainCardInfo> Items
        {
            get { return _Items; }
            set
            {
                _Items = value; 
                RaisePropertyChanged();
            }

        }

        public string UserFullName
        {
            get { return _UserFullName; }
            set { _UserFullName = value; RaisePropertyChanged(); }
        }

        public MainCardInfo SelectedItem
        {
            get { return _SelectedItem; }
            set
            {
                _SelectedItem = value;

                RaisePropertyChanged();
                
                // Assigning a card opens it and then resets the property to null; the nested set
                // sees null and does not open again. OpenCard is async void, so the reset runs
                // once OpenCard reaches its first await, not after navigation has finished.
                if (SelectedItem != null)
                {
                    OpenCard(SelectedItem.CardModel);
                    SelectedItem = null;
                    ClearSelection?.Invoke();
                }
            }
        }
        #endregion

        #region Methods

        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            // The busy state covers reading the user name and awaiting the refresh, and ends when
            // the using block disposes the helper.
            using (new BusyHelper(this, ResourceStrings.Downloading))
            {

                // Falls back to an empty string when there is no current user or the name is null.
                UserFullName = AccountManager.Instance.CurrentUser?.FullName ?? "";
                // Cards are reloaded only while the home page is the current page of the detail
                // stack; the cast expects MainPage to be the custom master-detail container.
                if ((((CustomMasterDetailNavigationContainer)Application.Current.MainPage).Detail as NavigationPage).GetCurrentPage() is HomePage)
                {
                    await refreshItems();
                }
            }
        }

        private async Task refreshItems()
        {
            // Refresh is passed as the callback, so the cards are rebuilt there rather than from a
            // return value.
            await FreshIOC.Container.Resolve<IGeneralService>().GetMainInfo(Refresh);
        }

        #region Open Card
        /// <summary>
        /// Any exception from navigation or service calls is reported to App Center Crashes and
        /// swallowed; as an async void method it has no caller that could observe the failure.
        /// </summary>
        private async void OpenCard(MainCardModel card)
        {
            try
            {
                switch (card.CardListType)
                {
                    case CardListType.News:
                        await (Application.Current.MainPage as CustomMasterDetailNavigationContainer)?.OpenPageModel(typeof(NewsListViewModel));
                        // Once OpenPageModel completes, the new current page of the detail stack
                        // is read back to reach its view model, which then opens the card's news
                        // item by id.
                        var model = (((CustomMasterDetailNavigationContainer)Application.Current.MainPage).Detail as NavigationPage)?.GetCurrentPage()?.BindingContext as NewsListViewModel;
                        await model?.OpenNews(card.Id);
                        break;
                    case CardListType.Messages:
                        {
                            await (Application.Current.MainPage as CustomMasterDetailNavigationContainer)?.OpenPageModel(typeof(MessageMainListViewModel));
                            var messageModel = (((CustomMasterDetailNavigationContainer)Application.Current.MainPage).Detail as NavigationPage)?.GetCurrentPage()?.BindingContext as MessageMainListViewModel;
                            // A single message opens only when custom data holds both keys and
                            // both values parse as integers; otherwise just the message list is
                            // shown. Keys are the hash codes of the CustomDataType members.
                            if (card.CustomData != null && card.CustomData.Keys.Contains(CustomDataType.MessageId.GetHashCode()) && card.CustomData.Keys.Contains(CustomDataType.MessageUserId.GetHashCode()))
                            {
                                if (int.TryParse(card.CustomData[CustomDataType.MessageId.GetHashCode()], out var messageId) && int.TryParse(card.CustomData[CustomDataType.MessageUserId.GetHashCode()], out var messageUserId))
                                {
                                    messageModel?.OpenMessage(messageId, messageUserId);
                                }
                            }

                            break;
                        }
                    case CardListType.Menus:
                        await (Application.Current.MainPage as CustomMasterDetailNavigationContainer)?.OpenPageModel(typeof(MenuPupilOverviewViewModel));
                        if (card.CustomData != null && card.CustomData.Keys.Contains(CustomDataType.MenuDate.GetHashCode()))
                        {
                            // FromFormattedString gives a nullable date; if it has no value, only
                            // the menu overview page is opened.
                            var date = card.CustomData[CustomDataType.MenuDate.GetHashCode()].FromFormattedString();
                            if (date.HasValue)
                            {
                                var menuModel = (((CustomMasterDetailNavigationContainer)Application.Current.MainPage).Detail as NavigationPage)?.GetCurrentPage()?.BindingContext as MenuPupilOverviewViewModel;
                                await menuModel?.OpenMenuEdit(date.Value);
                            }
                        }

                        break;
                    case CardListType.Notifications:
                        // Notification cards do not navigate; the latest notifications are fetched
                        // and shown in a popup, and nothing is shown when the response or its
                        // content is null.
                        var response = await FreshIOC.Container.Resolve<IMessageService>().GetLatestNotifications();

                        if (response?.Content != null)
                        {
                            // Each notification is mapped for display with its time formatted as
                            // 24-hour hours and minutes, for example 14:05.
                            var page = new NotificationListPopupPage(new NotificationListViewModel(response.Content.Select(x => new NotificationInfo
                            {
                                Parent = x.ParentFullName,
                                Pupil = x.PupilFullName,
                                Text = x.Text,
                                Time = x.Time.ToString("HH:mm"),
                                ID = x.ID,
                                IsApproved = x.IsApproved
                            }).ToList())
                            );



                            await Application.Current.MainPage.Navigation.PushPopupAsync(page);
                        }

                        break;

                    case CardListType.Calendar:
                        await (Application.Current.MainPage as CustomMasterDetailNavigationContainer)?.OpenPageModel(typeof(CalendarViewModel));
                        break;
                    case CardListType.Groups:
                        await (Application.Current.MainPage as CustomMasterDetailNavigationContainer)?.OpenPageModel(typeof(PupilDaybookViewModel));
                        break;
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }
        #endregion

        /// <summary>
        /// Does nothing for a null model. Otherwise stores the external login flag on the session's
        /// school, builds the card list, swaps it into Items and, if notifications are present,
        /// installs the send command.
        /// </summary>
        private void Refresh(MainModel model)
        {
            if (model != null)
            {
                FreshIOC.Container.Resolve<Base.Session.ISession>().School.HasExternalLogin = model.HasExternalLogin;
                var listItems = new List<MainCardInfo>();
                // Menu item types of the container's pages; if MainPage is not the container the
                // list is empty and every card type that needs a menu entry is dropped.
                var pagesList = (Application.Current.MainPage as CustomMasterDetailNavigationContainer)?.Pages.Select(x => x.AppMenuItemType).ToList() ?? new List<AppMenuType?>();
                if (model.Models != null)
                {
                    foreach (var card in model.Models)
                    {
                        var info = new MainCardInfo()
                        {
                            Header = card.Header,
                            CardListType = card.CardListType,
                            CardModel = card,
                            IsMainTextAuto = card.IsMainTextAuto,
                        };

                        if (card.Lines?.Any() == true)
                        {


                            if (card.Lines.Count > 0)
                            {
                                info.MainText1 = card.Lines[0].MainText;
                                // One line gets two rows for its main text; with two or more lines
                                // each shown line gets one row. For example, one line gives
                                // MainText1Lines 2, while three lines give 1 and 1 for the first
                                // two and the third is not shown.
                                info.MainText1Lines = card.Lines.Count == 1 ? 2 : 1;
                                info.AdditionalText1 = card.Lines[0].AdditionalText;
                            }
                            
                            if (card.Lines.Count > 1)
                            {
                                info.MainText2 = card.Lines[1].MainText;
                                info.MainText2Lines = 1;
                                info.AdditionalText2 = card.Lines[1].AdditionalText;
                            }
                        }


                        // News, Notifications and any other type are always added; Messages,
                        // Menus, Calendar and Groups are added only when the menu has the matching
                        // page.
                        switch (card.CardListType)
                        {
                            case CardListType.News:
                                info.CardColor = Color.FromHex("#caffbf");
                                info.Icon = "\uF1EA";
                                listItems.Add(info);
                                break;
                            case CardListType.Messages:
                                info.CardColor = Color.FromHex("#fdffb6");
                                info.Icon = "\uF075";
                                if (pagesList.Contains(AppMenuType.Messages))
                                {
                                    listItems.Add(info);
                                }
                                break;
                            case CardListType.Menus:
                                info.CardColor = Color.FromHex("#ffadad");
                                info.Icon = "\uF2E7";
                                if (pagesList.Contains(AppMenuType.Menu))
                                {
                                    listItems.Add(info);
                                }
                                break;
                            case CardListType.Notifications:
                                info.CardColor = Color.FromHex("#bdb2ff");
                                info.Icon = "\uF0F3";
                                listItems.Add(info);
                                break;
                            case CardListType.Calendar:
                                info.CardColor = Color.FromHex("#a0c4ff");
                                info.Icon = "\uF133";
                                if (pagesList.Contains(AppMenuType.Calendar))
                                {
                                    listItems.Add(info);
                                }
                                break;
                            case CardListType.Groups:
                                info.CardColor = Color.FromHex("#ffd6a5");
                                info.Icon = "\uF0AE";
                                if (pagesList.Contains(AppMenuType.PupilDaybook))
                                {
                                    listItems.Add(info);
                                }
                                break;
                            // Card types without their own case still appear, with a shared colour
                            // and icon.
                            default:
                                info.CardColor = Color.FromHex("#ffc6ff");
                                info.Icon = "\uF249";
                                listItems.Add(info);
                                break;
                        }
                    }
                }

                if (Items == null)
                {
                    Items = new ObservableCollection<MainCardInfo>(listItems);
                }
                else
                {
                    // Clearing and re-adding raises collection change notifications on the
                    // existing instance instead of replacing the property value.
                    Items.Clear();
                    foreach (var info in listItems)
                    {
                        Items.Add(info);
                    }
                }

                // An empty or null notification list leaves any earlier header command and stored
                // list unchanged.
                if (model.Notifications?.Any() == true)
                {
                    _Notifications = model.Notifications;
                    PageHeaderCommand = new PageHeaderCommand("Paper_plane.png", ResourceStrings.SendNotification, OnSendNotification);
                }
            }
        }

        /// <summary>
        /// Opens the send popup with the notifications stored by the last refresh that had any.
        /// </summary>
        public async void OnSendNotification()
        {
            var page = new SendNotificationPopupPage(new SendNotificationViewModel(_Notifications));
            await Application.Current.MainPage.Navigation.PushPopupAsync(page);
        }

        #endregion
    }
}
