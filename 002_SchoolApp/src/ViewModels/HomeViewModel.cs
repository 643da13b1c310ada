/*
 * Builds the home screen's groups of cards from the server's main-list data and sends card taps to
 * the matching section. Each time the view appears, a loading dialog stays up while the user's
 * name is read from the session. During that time refreshItems fetches the groups, turns each one
 * into a CardList with alternating caption colours, resolves card image URLs and replaces Items.
 * Every card carries an Action that calls OpenCard. OpenCard switches the master-detail container
 * to the page for the group's type and, for news and mail, passes the card's data to that page's
 * view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using FreshMvvm;
using SchoolApp.Base.Controls.CardView;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.MasterDetailNavigation;
using SchoolApp.Base.RestService;
using SchoolApp.Base.Session;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.Pages.Meals;
using SchoolApp.Pages.Messages;
using SchoolApp.Pages.News;
using SchoolApp.RestService;
using SchoolApp.Shared.Models;
using SchoolApp.ViewModels.Messages;
using SchoolApp.ViewModels.News;
using SchoolApp.ViewModels.Users;
using SchoolApp.ViewModels.Workshops;
using Xamarin.Forms;
using DatetimeHelper = SchoolApp.Base.Helpers.DatetimeHelper;
using SchoolApp.Base.Controls;
using SchoolApp.ViewModels.Lessons;

namespace SchoolApp.ViewModels
{
    public class HomeViewModel : BaseListPageModel<CardList>
    {
        #region Fields

        #endregion

        #region Properties

        private string _UserFullName;
        public string UserFullName
        {
            get => _UserFullName;
            set
            {
                _UserFullName = value;
                RaisePropertyChanged("UserFullName");
            }
        }

        #endregion

        #region Init

        protected async override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            using (UserDialogs.Instance.Loading("Завантаження"))
            {
                // Selection is switched off before loading, and OnSelectedItemChanged is left
                // empty. Taps reach OpenCard only through each card's Action delegate.
                IsSelectionDisabled = true;
                // Falls back to an empty string when there is no account or current user, so the
                // bound name never receives null.
                UserFullName = FreshIOC.Container.Resolve<ISession>().Account?.CurrentUser?.FullName ?? "";
                // Awaited inside the using block, so the loading dialog stays visible until Items
                // has been replaced.
                await refreshItems();
                PageHeaderCommandList = null;
            }
        }

        #endregion

        #region Methods

        #region Overrides of BaseListPageModel<CardList>

        /// <summary>
        /// Does nothing: navigation from this page goes through the Action delegate that
        /// refreshItems gives each Card.
        /// </summary>
        protected override void OnSelectedItemChanged(CardList item)
        {
        }

        /// <summary>
        /// Fetches the groups from IGeneralService and rebuilds Items from scratch. When the
        /// response, its Content or its Models is null, Items becomes an empty list instead of
        /// keeping the previous groups.
        /// </summary>
        private async Task refreshItems()
        {
            var result = await FreshIOC.Container.Resolve<IGeneralService>().GetMainListInfo();
            List<CardList> itemsList = new List<CardList>();
            if (result?.Content?.Models != null)
            {
                // Starts at orange so the first flip below gives green. Groups therefore come out
                // green, orange, green and so on, and every card in a group shares its caption
                // colour.
                string lastColor = "OrangeColor";
                foreach (var item in result.Content.Models)
                {
                    lastColor = lastColor == "OrangeColor" ? "GreenColor" : "OrangeColor";
                    // Status icons are orange whatever the group colour. The status icon is the
                    // calendar image only for the Calendar icon type and the classroom image for
                    // any other value.
                    var cardList = new CardList()
                    {
                        Caption = item.Caption,
                        CaptionColor = (Color) Application.Current.Resources[lastColor],
                        CardListType = item.CardListType,
                        Cards = item.Cards.Select(x => new Card()
                        {
                            Id = x.Id,
                            Description = x.Description,
                            CardColor = (Color) Application.Current.Resources[lastColor],
                            ActionMessage = x.ActionMessage,
                            ActionMessageFileSource = new FileImageSource { File = "Right_Arrow" },
                            StatusIconsColor = (Color) Application.Current.Resources["OrangeColor"],
                            StatusMessage = x.StatusMessage,
                            StatusMessageFileSource = x.StatusMessageIconType == CardStatusMessageIconType.Calendar ? new FileImageSource { File = "Calendar" } : new FileImageSource { File = "Classroom" },
                            Title = x.Title,
                            TitleFormatted = new FormattedString
                            {
                                Spans =
                                {
                                    new Span { Text = x.Title }
                                }
                            },
                            TitleRight = x.TitleRight,
                            Action = () =>
                            {
                                // Captures the server card model and its group's type, so OpenCard
                                // works from the original data rather than from the display Card.
                                OpenCard(x, item.CardListType);
                            }
                        }).ToList()
                    };

                    // Image URLs are filled in after all cards of the group exist. Cards whose
                    // Images is null are skipped, and only the first image of each card is used.
                    foreach (var card in item.Cards.Where(x => x.Images != null))
                    {
                        var img = card.Images.FirstOrDefault();

                        if (img != null)
                        {
                            // Finds the display card by Id, so ids must be unique within a group:
                            // a duplicate id makes Single throw.
                            var cardInfo = cardList.Cards.Single(x => x.Id == card.Id);
                            // Each lookup is awaited in turn, so a group's images resolve one
                            // after another before the group is added. Every card is looked up as
                            // a News image, whatever the group type.
                            string url = await new StoreImagesHelper().GetImageURL(StoreImageType.News, card.Id.ToString(), img);

                            // An empty or null URL leaves ImageURL unset.
                            if (!string.IsNullOrEmpty(url))
                            {
                                cardInfo.ImageURL = url;
                            }
                        }
                    }

                    itemsList.Add(cardList);
                }
            }

            Items = itemsList;
        }

        /// <summary>
        /// The method is async void so the synchronous card Action can call it. It opens the page
        /// for the group type first and only then reads the detail NavigationPage's current page,
        /// so the view model it finds belongs to the page just opened. Types other than the three
        /// handled do nothing.
        /// </summary>
        private async void OpenCard(CardInfoModel card, CardListType type)
        {
            switch (type)
            {
                case CardListType.News:
                    (Application.Current.MainPage as CustomMasterDetailNavigationContainer)?.OpenPage(
                        typeof(NewsListPage));
                    // If the current page's binding context is not a NewsListViewModel, the
                    // null-conditional chain skips OpenNews.
                    await ((((MasterDetailPage)(Application.Current.MainPage as CustomMasterDetailNavigationContainer)).Detail as NavigationPage)?.CurrentPage?.BindingContext as NewsListViewModel)
                        ?.OpenNews(card.Id);
                    break;
                case CardListType.Mail:
                    (Application.Current.MainPage as CustomMasterDetailNavigationContainer)?.OpenPage(
                          typeof(MessageMainListPage));
                    var viewModel = (((MasterDetailPage)(Application.Current.MainPage as CustomMasterDetailNavigationContainer)).Detail as NavigationPage)?.CurrentPage?.BindingContext as MessageMainListViewModel;
                    // A mail card opens a specific conversation only when CustomData holds both
                    // keys and both values parse as integers. Otherwise the message list is left
                    // showing.
                    if (card.CustomData != null)
                    {
                        // Keys are the enum members' hash codes, which for an int-based enum equal
                        // their numeric values. For example, "1" under OpenUnread and "42" under
                        // MessageUserId lead to OpenMessage(1, 42).
                        if (card.CustomData.Keys.Contains(CustomDataType.OpenUnread.GetHashCode()) && card.CustomData.Keys.Contains(CustomDataType.MessageUserId.GetHashCode()))
                        {
                            if (int.TryParse(card.CustomData[CustomDataType.OpenUnread.GetHashCode()], out var openUnread) && int.TryParse(card.CustomData[CustomDataType.MessageUserId.GetHashCode()], out var id))
                            {
                                await viewModel?.OpenMessage(openUnread, id);
                            }
                        }
                    }
                    break;
                // Workshop cards only open the overview page; the card itself is not passed on.
                case CardListType.Workshop:
                    (Application.Current.MainPage as CustomMasterDetailNavigationContainer)?.OpenPage(
                        typeof(MenuPupilOverviewPage));
                    break;
            }
        }

        #region Test

        private async Task addTestItems()
        {
            List<CardList> testItemsList = new List<CardList>();

            testItemsList.Add(new CardList()
            {
                Caption = "Новини",
                CaptionColor = (Color)Application.Current.Resources["GreenColor"],
                CardListType =  CardListType.News,
                Cards = new List<Card>() { new Card() { Id = 1, CardColor = (Color)Application.Current.Resources["GreenColor"], StatusIconsColor = (Color)Application.Current.Resources["OrangeColor"], Title = "Новина", Description = "Тратата", TitleFormatted = new FormattedString { Spans = { new Span { Text = "Новина" } } }, StatusMessage = DateTime.Now.ToShortDateString(), StatusMessageFileSource = new FileImageSource { File = "Calendar" }, ActionMessage = "Більше", ActionMessageFileSource = new FileImageSource { File = "Right_Arrow" } } }
            });

            testItemsList.Add(new CardList()
            {
                Caption = "Нові повідомлення",
                CaptionColor = (Color)Application.Current.Resources["OrangeColor"],
                CardListType = CardListType.News,
                Cards = new List<Card>() { new Card() { Id = 1, CardColor = (Color)Application.Current.Resources["OrangeColor"], StatusIconsColor = (Color)Application.Current.Resources["OrangeColor"], Title = "Повідомлення!", Description = "Тратата1", TitleFormatted = new FormattedString { Spans = { new Span { Text = "Повідомлення!" } } }, StatusMessage = DateTime.Now.ToShortDateString(), StatusMessageFileSource = new FileImageSource { File = "Calendar" }, ActionMessage = "Більше", ActionMessageFileSource = new FileImageSource { File = "Right_Arrow" } } }
            });

            testItemsList.Add(new CardList()
            {
                Caption = "Учні",
                CaptionColor = (Color)Application.Current.Resources["GreenColor"],
                CardListType = CardListType.News,
                Cards = new List<Card>() { new Card() { Id = 1, CardColor = (Color)Application.Current.Resources["GreenColor"], StatusIconsColor = (Color)Application.Current.Resources["OrangeColor"], Title = "Іван Петренко", Description = "Тратата1", TitleFormatted = new FormattedString { Spans = { new Span { Text = "Іван Петренко" } } }, StatusMessage = "1-А", StatusMessageFileSource = new FileImageSource { File = "Classroom" }, ActionMessage = "Більше", ActionMessageFileSource = new FileImageSource { File = "Right_Arrow" } }, new Card() { Id = 1, CardColor = (Color)Application.Current.Resources["GreenColor"], StatusIconsColor = (Color)Application.Current.Resources["OrangeColor"], Title = "Олена Коваленко", Description = $"Меню: ОК{Environment.NewLine}Наступне заняття: Математика", TitleFormatted = new FormattedString { Spans = { new Span { Text = "Олена Коваленко" } } }, StatusMessage = "3-Б", StatusMessageFileSource = new FileImageSource { File = "Classroom" }, ActionMessage = "Більше", ActionMessageFileSource = new FileImageSource { File = "Right_Arrow" } } }
            });


            Items = testItemsList;
        }

        #endregion

        #endregion

        #endregion
    }
}
