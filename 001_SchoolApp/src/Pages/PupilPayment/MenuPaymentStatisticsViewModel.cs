/*
 * Loads a pupil's menu statistics for one month from the meal service and turns them into a table.
 * The header row has the group names, the next row has each group's price, and then there is one
 * row for each day with each group's price on that day. Each cell is an ItemModel holding its
 * text, its column index and its colour. The list of months and the selected month come from the
 * same response. Nothing is filled until Filter is called, so until then HeaderItems, Rows, Months
 * and SelectedMonth are null.
 */
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Graphics;
using Mopups.Services;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.ViewModels;
using SchoolApp.Resx;
using SchoolApp.RestService;
using SchoolApp.Shared.Models;
using System.Windows.Input;

namespace SchoolApp.Pages.PupilPayment
{
    public class MenuPaymentStatisticsViewModel : PropertyChangedBase
    {
        public MenuPaymentStatisticsViewModel(int pupilID)
        {
            _PupilID = pupilID;
        }

        int _PupilID;

        /// <summary>
        /// Each read of this property creates a new Command.
        /// </summary>
        public ICommand CancelCommand => new Command(OnCancel);
        List<ItemModel> _HeaderItems;
        List<List<ItemModel>> _Rows;
        List<MonthModel> _Months;
        MonthModel _SelectedMonth;

        /// <summary>
        /// A null monthID is passed to the service unchanged.
        /// </summary>
        public async Task Filter(int? monthID)
        {
            using (new BusyViewModelHelper())
            {
                var menuStatistics = await ServiceHelper.GetService<IMealService>().GetMenuMonthStatistics(_PupilID, monthID);

                // If the response or its Groups is null, the properties keep the values from the
                // previous call.
                if (menuStatistics?.Groups != null)
                {
                    var headerItems = new List<ItemModel>();
                    // The blank first header cell sits above the label column, so each group name
                    // lines up with that group's column in the rows below.
                    headerItems.Add(new ItemModel { Name = "" });
                    int index = 1;
                    // Index counts from 1 because column 0 is the label column, so groups A and B
                    // get indices 1 and 2. The counter advances as ToList runs, so the indices
                    // follow the order of Groups.
                    headerItems.AddRange(menuStatistics.Groups.Select(x => new ItemModel { Name = x.Name, Index = index++ }).ToList());
                    HeaderItems = headerItems;

                    var rows = new List<List<ItemModel>>();

                    var priceRow = new List<ItemModel>();
                    priceRow.Add(new ItemModel { Name = ResourceStrings.Month, TextColor = (Color)Application.Current.Resources["Primary400Color"] });
                    index = 1;
                    priceRow.AddRange(menuStatistics.Groups.Select(x => new ItemModel { Name = x.Price, TextColor = (Color)Application.Current.Resources["Neutral900Color"], Index = index++ }).ToList());

                    rows.Add(priceRow);

                    // This check is needed because the next line reads Groups[0].
                    if (menuStatistics.Groups.Any())
                    {
                        // The first group's Days set both the number of rows and the dates. If the
                        // first group has 3 days and a later group has 2, then for i = 2 the test
                        // 2 >= 3 is false and that cell shows "0". Days past the first group's
                        // count are left out.
                        for (int i = 0; i < menuStatistics.Groups[0].Days.Count; i++)
                        {
                            var row = new List<ItemModel>();
                            row.Add(new ItemModel { Name = menuStatistics.Groups[0].Days[i].Date.ToString("dd.MM"), TextColor = (Color)Application.Current.Resources["Primary400Color"] });
                            index = 1;

                            foreach (var group in menuStatistics.Groups)
                            {
                                row.Add(new ItemModel
                                {
                                    Name = group.Days.Count >= i + 1 ? group.Days[i].Price : "0",
                                    TextColor = (Color)Application.Current.Resources["Neutral900Color"],
                                    Index = index++
                                });
                            }

                            rows.Add(row);
                        }
                    }

                    Rows = rows;

                    Months = menuStatistics.Months.Select(x => new MonthModel { Id = x.ID, Name = x.Name }).ToList();
                    // SelectedMonth becomes null when no month's Id matches the response's
                    // SelectedMonth.
                    SelectedMonth = Months.FirstOrDefault(x => x.Id == menuStatistics.SelectedMonth);
                }
            }
        }

        private async void OnCancel()
        {
            // Checking the stack first means PopAsync is never called when no popup is open.
            if (MopupService.Instance.PopupStack.Any())
                await MopupService.Instance.PopAsync();
        }

        /// <summary>
        /// Returns 400 when App.ScreenHeight is at most 800 (800 itself gives 400) and 600
        /// otherwise.
        /// </summary>
        public int MaximumDropDownHeight
        {
            get
            {
                if (App.ScreenHeight <= 800)
                    return 400;
                else
                    return 600;
            }
        }

        public List<ItemModel> HeaderItems
        {
            get { return _HeaderItems; }
            set
            {
                SetField(ref _HeaderItems, value);
            }
        }

        public List<List<ItemModel>> Rows
        {
            get { return _Rows; }
            set
            {
                SetField(ref _Rows, value);
            }
        }

        public List<MonthModel> Months
        {
            get { return _Months; }
            set
            {
                SetField(ref _Months, value);
            }
        }

        public MonthModel SelectedMonth
        {
            get { return _SelectedMonth; }
            set
            {
                SetField(ref _SelectedMonth, value);
            }
        }
    }

    /// <summary>
    /// One table cell, used for header cells, label cells and price cells.
    /// </summary>
    public class ItemModel : PropertyChangedBase
    {
        string _Name;
        int _Index;
        public Color _TextColor;

        public string Name
        {
            get => _Name;
            set
            {
                SetField(ref _Name, value);
            }
        }

        public int Index
        {
            get => _Index;
            set
            {
                SetField(ref _Index, value);
            }
        }

        public Color TextColor
        {
            get => _TextColor;
            set
            {
                SetField(ref _TextColor, value);
            }
        }
    } 

    /// <summary>
    /// One entry in the month list, taken from the response's Months.
    /// </summary>
    public class MonthModel : BaseEntityModel
    {
        int _Id;
        string _Name;

        public int Id
        {
            get => _Id;

            set
            {
                SetField(ref _Id, value);
            }
        }

        public string Name
        {
            get => _Name;

            set
            {
                SetField(ref _Name, value);
            }
        }
    }
}
