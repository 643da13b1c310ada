/*
 * A popup view model loads one pupil's meal statistics from the meal service and copies each month
 * and its groups into bindable models. The constructor only stores the pupil ID, so Init must be
 * awaited to fill Months. The cancel command closes the topmost popup.
 */
using Mopups.Pages;
using Mopups.Services;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.ViewModels;
using SchoolApp.RestService;

namespace SchoolApp.Base.Popups
{
    public class MenuStatisticsViewModel : PropertyChangedBase
    {
        private int _PupilID;
        private List<MenuStatisticsMonthModel> _Months;

        public MenuStatisticsViewModel(int pupilID)
        {
            _PupilID = pupilID;
        }
        public async System.Threading.Tasks.Task Init()
        {
            // The busy scope ends when the using block exits, after the request completes or
            // throws.
            using (new BusyViewModelHelper())
            {
                var result = await ServiceHelper.GetService<IMealService>().GetMenuStatistics(_PupilID);

                // When the service returns null or no month list, Months keeps its earlier value,
                // which is null on first load.
                if (result?.Months != null)
                {
                    // The whole list is replaced, so bound views see the change only through the
                    // Months setter, since a List raises no per-item notifications.
                    Months = result.Months.Select(x => new MenuStatisticsMonthModel()
                    {
                        Name = x.Name,
                        Groups = x.Groups.Select(g => new MenuStatisticsMonthGroupModel()
                        { 
                            Name = g.Name,
                            Amount = g.Amount,
                        }).ToList()
                    }).ToList();
                }

            }
        }

        /// <summary>
        /// Every read of this property builds a new Command instance.
        /// </summary>
        public System.Windows.Input.ICommand CancelCommand => new Command(OnCancel);
        public List<MenuStatisticsMonthModel> Months
        {
            get => _Months;
            set => SetField(ref _Months, value);
        }
        private async void OnCancel()
        {
            // Checking the stack first means the command does nothing when no popup is open.
            if (MopupService.Instance.PopupStack.Any())
            {
                await MopupService.Instance.PopAsync();
            }
        }
    }

    public class MenuStatisticsMonthModel : PropertyChangedBase
    {
        private string _Name;
        public string Name
        {
            get => _Name;
            set => SetField(ref _Name, value);
        }
        public List<MenuStatisticsMonthGroupModel> _Groups;
        public List<MenuStatisticsMonthGroupModel> Groups
        {
            get => _Groups;
            set => SetField(ref _Groups, value);
        }
    }

    public class MenuStatisticsMonthGroupModel : PropertyChangedBase
    {
        private string _Name;
        private string _Amount;
        public string Name
        {
            get => _Name;
            set => SetField(ref _Name, value);
        }
        /// <summary>
        /// Amount stays text exactly as the service supplies it; no numeric formatting happens
        /// here.
        /// </summary>
        public string Amount
        {
            get => _Amount;
            set => SetField(ref _Amount, value);
        }
    }
}
