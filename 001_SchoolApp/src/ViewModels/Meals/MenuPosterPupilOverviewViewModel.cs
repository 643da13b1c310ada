/*
 * Shows one pupil's meal transactions for a single Monday-based week, grouped by day, with a price
 * total for each day. onPupilFetched sets SelectedDate, and onPupilChanged loads the list unless
 * payment is required. Changing SelectedDate reloads only when the new date falls outside the week
 * last loaded, so stepping a week at a time fetches again but picking a day inside the loaded week
 * does not. filterList asks the meal service for data, and its callback rebuilds Items and the top
 * menu QR button. Both the callback and OnQRCode read _MenuPosterPupilModel.
 */
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Page;
using SchoolApp.Base.Popups;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.RestService;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Maui.Controls;

namespace SchoolApp.ViewModels.Meals
{
    public class MenuPosterPupilOverviewViewModel : BasePupilPageModel
    {
        /// <summary>
        /// Holds one entry for each day of the loaded week that has at least one transaction.
        /// </summary>
        private ObservableCollection<MenuPosterPupilOverview> _Items;
        private DateTime _SelectedDate;
        private bool _MinLimit;
        private bool _MaxLimit;
        /// <summary>
        /// Bounds of the week covered by the last filterList call; selectedDateChanged compares
        /// SelectedDate against them to decide whether to fetch again.
        /// </summary>
        private DateTime? _LastFilteredWeekStart;
        private DateTime? _LastFilteredWeekEnd;
        private DateTime? PreviouslySelectedDate;
        /// <summary>
        /// Last service result, kept so OnQRCode can read its PersonCode after loading.
        /// </summary>
        private MenuPosterPupilModel _MenuPosterPupilModel;

        /// <summary>
        /// Limits the base class filter to pupils only.
        /// </summary>
        protected override List<FilterType> FetchTypes
        {
            get
            {
                return new List<FilterType>() { FilterType.Pupil };
            }
        }
        public ObservableCollection<MenuPosterPupilOverview> Items
        {
            get => _Items;
            set { _Items = value; RaisePropertyChanged(nameof(Items)); }
        }
        public DateTime SelectedDate
        {
            get => _SelectedDate;
            set
            {
                // The equality check means setting the same date again fires no change notice and
                // no reload.
                if (value != _SelectedDate)
                {
                    _SelectedDate = value;
                    RaisePropertyChanged(nameof(SelectedDate));
                    selectedDateChanged();
                }
            }
        }
        public bool MinLimit
        {
            get => _MinLimit;
            set { _MinLimit = value; RaisePropertyChanged(nameof(MinLimit)); }
        }
        public bool MaxLimit
        {
            get => _MaxLimit;
            set { _MaxLimit = value; RaisePropertyChanged(nameof(MaxLimit)); }
        }
        public DateTime? LastFilteredWeekStart
        {
            get => _LastFilteredWeekStart;
            set { _LastFilteredWeekStart = value; RaisePropertyChanged(nameof(LastFilteredWeekStart)); }
        }
        public DateTime? LastFilteredWeekEnd
        {
            get => _LastFilteredWeekEnd;
            set { _LastFilteredWeekEnd = value; RaisePropertyChanged(nameof(LastFilteredWeekEnd)); }
        }
        public ICommand PreviousDayCommand => new Command(OnPreviousDay);
        public ICommand NextDayCommand => new Command(OnNextDay);

        public override void Init(object initData)
        {
            Items = new ObservableCollection<MenuPosterPupilOverview>();

            base.Init(initData);
        }
        protected override Task onPupilFetched()
        {
            SelectedDate = GetFirstDate();
            return Task.CompletedTask;
        }
        protected override async Task onPupilChanged(bool initial)
        {
            // When payment is required no data is fetched; the list is cleared on later pupil
            // changes but left untouched on the initial one.
            if (RequirePayment)
            {
                if (!initial)
                {
                    Items?.Clear();
                }
            }
            else
            {
                await filterList(initial);
            }
        }

        private async void selectedDateChanged()
        {
            // No reload happens until filterList has recorded week bounds, and none happens while
            // the date stays inside them.
            if (LastFilteredWeekStart.HasValue &&
                LastFilteredWeekEnd.HasValue &&
                (SelectedDate < LastFilteredWeekStart || SelectedDate > LastFilteredWeekEnd))
            {
                // The busy indicator stays up until the awaited reload finishes, because disposal
                // waits for the end of the using block.
                using (new BusyHelper(
                    model: this,
                    message: Resx.ResourceStrings.Downloading))
                {
                    await filterList(false);
                }
            }
        }
        private async Task filterList(bool initial)
        {
            // Sends 0 as the pupil id when the current filter does not select a pupil.
            int pupilID = SelectedFilter.SelectedType == FilterType.Pupil ? SelectedFilter.SelectedID : 0;
            await ServiceHelper.GetService<IMealService>().GetMenuPosterPupil(
                pupilId: pupilID,
                date: SelectedDate,
                resultMethod: menuList =>
                {
                    _MenuPosterPupilModel = menuList;

                    // The QR button is shown only when a person code came back and the user is in
                    // group Pupil3 or Pupil5; otherwise the menu is reset to empty.
                    if (!string.IsNullOrEmpty(menuList?.PersonCode) &&
                        (UserGroup == UserGroupType.Pupil3 ||
                        UserGroup == UserGroupType.Pupil5))
                    {
                        TopMenuCommands = new List<TopMenuCommand>
                        {
                            new TopMenuCommand("\uF029", new Command(OnQRCode))
                        };
                    }
                    else
                    {
                        TopMenuCommands = new List<TopMenuCommand>();
                    }

                    if (menuList?.MenuPupilModels != null)
                    {
                        List<MenuPosterPupilOverview> list = new List<MenuPosterPupilOverview>();

                        // Walks every day of the selected date's week, Monday first, and adds an
                        // entry only for days that have transactions.
                        for (DateTime x = SelectedDate.StartOfWeek(DayOfWeek.Monday); x <= SelectedDate.EndOfWeek(DayOfWeek.Monday); x = x.AddDays(1))
                        {
                            // Matches transactions by calendar day, then orders them by time so
                            // the HH:mm times appear in sequence.
                            List<MenuPosterPupilTransactionModel> itemsForThisDate = menuList.MenuPupilModels.Where(x2 => x2.Day.Date == x).OrderBy(x2 => x2.Day).ToList();

                            if (itemsForThisDate.Any())
                            {
                                MenuPosterPupilOverview item = new MenuPosterPupilOverview()
                                {
                                    DateString = x.ToString("dddd d MMMM"),
                                    TransactionItems = itemsForThisDate.Select(x2 => new MenuPosterPupilTransaction
                                    {
                                        PriceString = x2.TotalAmount.ToString("0.##") + " " + menuList.Currency,
                                        Comment = x2.Comment,
                                        TimeString = x2.Day.ToString("HH:mm"),
                                        ProductItems = x2.Products.Select(p => new MenuPosterPupilProduct
                                        {
                                            Name = p.Name,
                                            PriceString = p.TotalAmount.ToString("0.##") + " " + menuList.Currency
                                        }).ToList()
                                    }).ToList(),
                                    Date = x
                                };
                                // Sums the day's transaction amounts and formats them with at most
                                // two decimals, so 12.50 and 4.00 give "16.5" followed by the
                                // currency.
                                item.PriceString = itemsForThisDate.Sum(x => x.TotalAmount).ToString("0.##") + " " + menuList.Currency;
                                list.Add(item);
                            }
                        }

                        // An existing collection is cleared and refilled in place, so anything
                        // bound to Items keeps the same instance.
                        if (Items == null)
                        {
                            Items = new ObservableCollection<MenuPosterPupilOverview>(list);
                        }
                        else
                        {
                            Items.Clear();
                            foreach (MenuPosterPupilOverview item in list)
                            {
                                Items.Add(item);
                            }
                        }
                    }
                    else if (!initial)
                    {
                        Items?.Clear();
                    }

                    // A null Items counts as empty.
                    IsEmpty = !Items?.Any() ?? true;
                });

            // The week bounds are recorded after the service call is awaited, whatever the result
            // held, so the next date change inside this week causes no fetch.
            LastFilteredWeekStart = SelectedDate.StartOfWeek(DayOfWeek.Monday);
            LastFilteredWeekEnd = SelectedDate.EndOfWeek(DayOfWeek.Monday);
        }

        private DateTime GetFirstDate()
        {
            // A stored date is returned once and then cleared; otherwise the list starts at the
            // Monday of the current week.
            if (PreviouslySelectedDate != null)
            {
                DateTime date = PreviouslySelectedDate.Value;
                PreviouslySelectedDate = null;
                return date;
            }
            else
            {
                return DateTime.Today.StartOfWeek(DayOfWeek.Monday);
            }
        }
        private void OnPreviousDay()
        {
            if (SelectedDate != DateTime.MinValue)
            {
                // Steps back one week, and the SelectedDate setter then fetches that week, since
                // it lies outside the bounds last loaded.
                SelectedDate = SelectedDate.AddDays(-7);
            }
        }
        private void OnNextDay()
        {
            if (SelectedDate != DateTime.MaxValue)
            {
                // Steps forward one week, which likewise triggers a fetch through the setter.
                SelectedDate = SelectedDate.AddDays(7);
            }
        }

        private async void OnQRCode()
        {
            if (SelectedFilter != null)
            {
                // Opens the QR popup only when the last loaded result carried a person code.
                if (!string.IsNullOrEmpty(_MenuPosterPupilModel?.PersonCode))
                {
                    await PopupPageNavigation.NavigateAsync(new QRCodePopupPage(new QRCodeViewModel(_MenuPosterPupilModel.PersonCode)));
                }
            }
        }
    }
}
