/*
 * Loads the news list from INewsService, turns each item into a Card and resolves its image names
 * into URLs through StoreImagesHelper. Tapping a card passes that Card to NewsViewModel, which
 * builds its image collection from the card's AllImages when it appears. For teacher users the
 * list page also fetches their classes and, if there are any, adds a header command. That command
 * passes the classes in NewsSendViewModelInitData to NewsSendViewModel. NewsSendViewModel edits a
 * draft for one class, checks it and sends it as a NewsSendModel, then pops back to the list,
 * which reloads on reappearing.
 */
using Acr.UserDialogs;
using CarouselView.FormsPlugin.Abstractions;
using FreshMvvm;
using Rg.Plugins.Popup.Extensions;
using SchoolApp.Base.Controls.CardView;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Page;
using SchoolApp.Base.Popups;
using SchoolApp.Base.RestService;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.RestService;
using SchoolApp.Shared.Models;
using SchoolApp.ViewModels.Lessons;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace SchoolApp.ViewModels.News
{
    public class NewsListViewModel : BaseListPageModel<Card>
    {
        /// <summary>
        /// The teacher's classes are filled only in ViewIsAppearing for teacher users and stay null
        /// for anyone else, so OnNewsSend does nothing for them.
        /// </summary>
        List<Class> _Classes;
        protected override async void ViewIsAppearing(object sender, System.EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            using (UserDialogs.Instance.Loading("Завантаження"))
            {
                // The news is reloaded on every appearance, so coming back from the detail or send
                // page shows fresh data.
                await refreshItems();

                if (this.UserGroup == Shared.Models.UserGroupType.Teacher)
                {
                    var classResponse = await FreshIOC.Container.Resolve<IClassService>().GetTeacherClasses();
                    // With no content, _Classes keeps its earlier value, which is null on the
                    // first appearance, so no send command is added.
                    if (classResponse.Content != null)
                    {
                        _Classes = classResponse.Content.Select(x => new Class
                        {
                            Id = x.ID,
                            Grade = x.Grade,
                            Name = x.Name
                        }).ToList();
                    }

                    // The send command is offered only when at least one class exists, because
                    // NewsSendViewModel.Init takes the first class as the draft's default.
                    if(_Classes != null && _Classes.Any())
                    {
                        this.PageHeaderCommandList = new List<PageHeaderCommand>
                        {
                            new PageHeaderCommand("Plus_Math.png", "Надіслати новину", OnNewsSend)
                        };
                    }
                }
            }
        }

        /// <summary>
        /// The Card itself is the init data, and NewsViewModel.Init reads it back with an "as Card"
        /// cast.
        /// </summary>
        protected override void OnSelectedItemChanged(Card item)
        {
            if(item != null)
            {
                CoreMethods.PushPageModel<NewsViewModel>(item);
            }
        }

        /// <summary>
        /// Reloads first so a news id that arrived after the last load can still be found; if the
        /// id is not in the fresh list, nothing is opened.
        /// </summary>
        public async Task OpenNews(int newsId)
        {
            await refreshItems();

            var newsItem = this.Items?.FirstOrDefault(x => x.Id == newsId);
            if(newsItem != null)
            {
                await CoreMethods.PushPageModel<NewsViewModel>(newsItem);
            }            
        }

        /// <summary>
        /// Cards are built in two passes: every item is first mapped with fixed colours and icons,
        /// then image URLs are resolved only for items that list image names. With no content,
        /// Items keeps its previous value.
        /// </summary>
        private async Task refreshItems()
        {
            var newsResponse = await FreshIOC.Container.Resolve<INewsService>().GetNewsList();

            if(newsResponse.Content != null)
            {
                var items = newsResponse.Content.Select(x =>
                {
                    var newsItem = new Card
                    {
                        Id = x.ID,
                        CardColor = (Color)Application.Current.Resources["GreenColor"],
                        StatusIconsColor = (Color)Application.Current.Resources["OrangeColor"],
                        Title = x.Title,
                        TitleFormatted = new FormattedString { Spans = { new Span { Text = x.Title } } },
                        Description = x.Message,
                        StatusMessage = x.CreatedDate.ToShortDateString(),
                        StatusMessageFileSource = new FileImageSource { File = "Calendar" },
                        ActionMessage = "Відкрити",
                        ActionMessageFileSource = new FileImageSource { File = "Right_Arrow" }
                    };

                    return newsItem;
                }).ToList();

                foreach(var card in newsResponse.Content.Where(x => x.Images != null))
                {
                    // Single expects exactly one card per news ID, so a response containing
                    // duplicate IDs would throw here.
                    var cardInfo = items.Single(x => x.Id == card.ID);
                    cardInfo.AllImages = new List<string>();
                    // Images are resolved one at a time in the listed order, and names that yield
                    // a null or empty URL are dropped; for three names with the second unresolved,
                    // AllImages holds two URLs.
                    foreach(var imageName in card.Images)
                    {
                        var imageURL = await (new StoreImagesHelper()).GetImageURL(StoreImageType.News, card.ID.ToString(), imageName);
                        if(!string.IsNullOrEmpty(imageURL))
                        {
                            cardInfo.AllImages.Add(imageURL);
                        }
                    }

                    // The first resolved URL is the card's thumbnail, or null when none resolved.
                    cardInfo.ImageURL = cardInfo.AllImages.FirstOrDefault();
                }

                // Items is assigned only after every URL is resolved, so the list never binds to
                // half-built cards.
                this.Items = items;
            }
        }

        public void OnNewsSend()
        {
            if(_Classes != null)
            {
                var initData = new NewsSendViewModelInitData
                {
                    Classes = _Classes
                };
                CoreMethods.PushPageModel<NewsSendViewModel>(initData);
            }
        }
    }

    /// <summary>
    /// Edits and sends one class news item; Init must receive NewsSendViewModelInitData before the
    /// view is used.
    /// </summary>
    public class NewsSendViewModel : BasePageModel
    {
        SchoolApp.Models.News _NewsItem;
        public SchoolApp.Models.News NewsItem
        {
            get
            {
                return _NewsItem;
            }
            set
            {
                _NewsItem = value;
                RaisePropertyChanged("NewsItem");
            }
        }

        List<Class> _Classes;
        public List<Class> Classes
        {
            get
            {
                return _Classes;
            }
            set
            {
                _Classes = value;
                RaisePropertyChanged("Classes");
            }
        }

        public ICommand SendCommand
        {
            get
            {
                // Each read of the property creates a new Command wrapping the handler.
                return new Command(OnSend);
            }
        }

        public ICommand SelectClassCommand
        {
            get
            {
                return new Command(OnSelectClass);
            }
        }

        public override void Init(object initData)
        {
            base.Init(initData);
            var timetableInitData = initData as NewsSendViewModelInitData;
            this.Classes = timetableInitData.Classes;
            // The draft starts with the first class selected, or no class when the list is empty.
            this.NewsItem = new SchoolApp.Models.News
            {
                Class = this.Classes.FirstOrDefault()
            };
        }

        protected override async void ViewIsAppearing(object sender, System.EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
        }

        private async void OnSend()
        {
            // Title and Message must contain non-whitespace text and a class must be chosen;
            // anything else only shows the validation alert.
            if(!string.IsNullOrWhiteSpace(NewsItem.Message)
                && !string.IsNullOrWhiteSpace(NewsItem.Title)
                && NewsItem.Class != null
                )
            {
                using (UserDialogs.Instance.Loading("Надсилання"))
                {
                    var newsModel = new NewsSendModel
                    {
                        ClassID = this.NewsItem.Class.Id,
                        Message = NewsItem.Message,
                        Title = NewsItem.Title
                    };

                    await FreshIOC.Container.Resolve<INewsService>().SendClassNews(newsModel);
                    // The page is popped after the send call finishes, still inside the loading
                    // dialog.
                    await CoreMethods.PopPageModel();
                }
            }
            else
            {
                await CoreMethods.DisplayAlert("Валідація", "Заголовок, Повідомлення і Клас не можуть бути пустими", "ОК");
            }
        }

        private async void OnSelectClass()
        {
            // Every class is offered, and the one currently on the draft is marked selected;
            // applySelection receives the user's choice.
            var vm = new SelectionPopupPage(new SelectionViewModel(Classes.Select(x => new SelectionIntItemModel { Id = x.Id, Name = x.Name, IsSelected = x.Id == NewsItem.Class?.Id }).Cast<SelectionItemModel>().ToList(), applySelection, "Класи"));
            await Application.Current.MainPage.Navigation.PushPopupAsync(vm);
        }

        private void applySelection(SelectionItemModel model)
        {
            // The choice is matched back by Id; if it is not a SelectionIntItemModel or matches no
            // class, the draft's class becomes null, which OnSend then rejects.
            var selectedClass = this.Classes.FirstOrDefault(x => x.Id == (model as SelectionIntItemModel)?.Id);
            NewsItem.Class = selectedClass;
        }
    }

    /// <summary>
    /// Carries the teacher's classes from NewsListViewModel to NewsSendViewModel.Init.
    /// </summary>
    public class NewsSendViewModelInitData
    {
        public List<Class> Classes { get; set; }
    }

    /// <summary>
    /// Shows one news Card handed over from the list page.
    /// </summary>
    public class NewsViewModel : BasePageModel
    {
        Card _NewsItem;
        public Card NewsItem
        {
            get
            {
                return _NewsItem;
            }
            set
            {
                _NewsItem = value;
                RaisePropertyChanged("NewsItem");
            }
        }

        public List<TimetableImage> TimetableImages { get; set; }

        ObservableCollection<ImageSource> _Images;
        public ObservableCollection<ImageSource> Images
        {
            get
            {
                return _Images;
            }
            set
            {
                _Images = value;
                RaisePropertyChanged("Images");
            }
        }

        public override void Init(object initData)
        {
            base.Init(initData);
            this.NewsItem = initData as Card;
        }

        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            using (UserDialogs.Instance.Loading("Завантаження"))
            {
                // Both lists are rebuilt on each appearance, and a card without AllImages gives an
                // empty Images collection rather than null.
                TimetableImages = new List<TimetableImage>();
                if (NewsItem.AllImages != null)
                {
                    foreach (var image in NewsItem.AllImages)
                    {
                        // The image URL serves as both the image and the name.
                        TimetableImages.Add(new TimetableImage { Image = image, Name = image });
                    }
                }

                this.Images = new ObservableCollection<ImageSource>(TimetableImages.Select(x => x.Image));
            }
        }
    }
}
