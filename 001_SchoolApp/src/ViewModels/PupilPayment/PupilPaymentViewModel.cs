/*
 * Loads a pupil's payments from the payment service, turns each server record into a display model
 * with formatted amounts, dates and paid differences, and shows either every payment or only the
 * unpaid ones. When the selected pupil changes, onPupilChanged may first mark payments as reviewed
 * for pupil users, then either empties the lists when RequirePayment is set or calls filterList.
 * filterList rebuilds _AllItems, sets the balance text and its color, and resets ShowAllPayments,
 * whose setter derives Items from _AllItems. _IncludePaymentWayForPay is read in Init and later
 * decides each model's ShowPayment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Page;
using SchoolApp.Base.Popups;
using SchoolApp.Base.RestService;
using SchoolApp.Base.Session;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.Pages.PupilPayment;
using SchoolApp.RestService;
using SchoolApp.Resx;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;

namespace SchoolApp.ViewModels.PupilPayment
{
    public class PupilPaymentViewModel : BasePupilPageModel
    {
        protected override List<FilterType> FetchTypes => new List<FilterType>()
        {
            FilterType.Pupil
        };

        /// <summary>
        /// Full list of converted payments, ordered by due date; Items is always derived from it.
        /// </summary>
        public List<PupilPaymentModel> AllItems { get { return _AllItems; } set { _AllItems = value; RaisePropertyChanged(nameof(AllItems)); } }
        /// <summary>
        /// List bound to the view: a copy of AllItems, or only its unpaid entries.
        /// </summary>
        public List<PupilPaymentModel> Items { get { return _Items; } set { _Items = value; RaisePropertyChanged(nameof(Items)); } }

        public string CalculatedTotal { get { return _CalculatedTotal; } set { _CalculatedTotal = value; RaisePropertyChanged(nameof(CalculatedTotal)); } }

        public Color CalculatedTotalColor { get { return _CalculatedTotalColor; } set { _CalculatedTotalColor = value; RaisePropertyChanged(nameof(CalculatedTotalColor)); } }

        private bool _IncludePaymentWayForPay;

        private List<PupilPaymentModel> _AllItems;
        private List<PupilPaymentModel> _Items;
        private string _CalculatedTotal;
        private Color _CalculatedTotalColor;
        private bool _ShowAllPayments = false;
        public bool ShowAllPayments
        {
            get => _ShowAllPayments;
            // Items is only ever assigned a fresh list (a ToList copy or a new list), so clearing
            // it here never empties _AllItems.
            set
            {
                _ShowAllPayments = value;
                RaisePropertyChanged(nameof(ShowAllPayments));
                Items?.Clear();
                Items = _ShowAllPayments ? AllItems?.ToList() : GetFilteredItems();
            }
        }


        public override void Init(object initData)
        {
            base.Init(initData);

            // Only when SchoolId is 81 does the page get the statistics top-menu command.
            if (SchoolHelper.SchoolId == 81)
            {
                var commands = new List<TopMenuCommand>();
                commands.Add(new TopMenuCommand("\uF2E7", new Command(OnMenuStatistics)));
                TopMenuCommands = commands;
            }

            SchoolSession session = ServiceHelper.GetService<ISession>().School;
            // Any missing link in the settings chain falls back to false, which hides the pay
            // action on every payment.
            _IncludePaymentWayForPay = session?.SchoolSettings?.PersonSettings?.IncludePaymentWayForPay ?? false;
        }

        protected override async Task onPupilChanged(bool initial)
		{
            var session = ServiceHelper.GetService<ISession>().School;
            var user = AccountManager.Instance.CurrentUser;
            // AllPaymentReviewed is async void and is not awaited, so the review call runs
            // alongside the list load below.
            if (user.UserType == UserGroupType.Pupil && session?.NumberOfNotViewedPupilPayments > 0)
            {
                AllPaymentReviewed();
            }

            // No list is fetched while payment is required; on a later pupil change the old lists
            // are emptied so the previous pupil's payments are not left on screen.
            if (RequirePayment)
			{
                if (!initial)
                {
                    _AllItems?.Clear();
                    Items = new List<PupilPaymentModel>();
                }
                return;
			}

            await filterList(initial);
        }

        private async Task filterList(bool initial)
        {
            var pupilPaymentList = await ServiceHelper.GetService<IPupilPaymentService>().GetPupilPaymentList(SelectedFilter.SelectedID);

            if (pupilPaymentList != null)
            {
                var addNameToDetails = ServiceHelper.GetService<ISession>().School.SchoolSettings?.PersonSettings?.ShowPaymentNameInPaymentPurpose ?? false;

                // Each payment's details text is its own PaymentDetails, or the list-wide one when
                // empty, followed by a purpose section when a PaymentID exists or the name setting
                // is on. Missing child payments become an empty list.
                _AllItems = pupilPaymentList.PupilPayments.OrderBy(x => x.LastDate).Select(x =>
                {
                    var diff = "";
                    // Diff appears only for paid items with a non-negative total whose paid amount
                    // differs; a null paid amount counts as 0. For example, total 100 and paid 80
                    // gives " (-20 currency)", while paid 120 gives " (+20 currency)".
                    if (x.CalculatedTotal >= 0 && x.PaidDate != null && x.PaidAmount != x.CalculatedTotal)
                    {
                        diff = x.CalculatedTotal > (x.PaidAmount ?? 0) ? $" (-{x.CalculatedTotal - (x.PaidAmount ?? 0)} {pupilPaymentList.Currency})" : $" (+{(x.PaidAmount ?? 0) - x.CalculatedTotal} {pupilPaymentList.Currency})";
                    }

                    // With a bank percentage, the total reads as "total/required+fine": total 105,
                    // required 100, fine 0 gives "105/100 currency". Such an item is only flagged
                    // as differing when the paid amount matches neither the total nor required
                    // plus fine. IsOverdue means unpaid with a due date before today. ShowPayment
                    // needs the setting, no paid date and IsWayForPay.
                    return new PupilPaymentModel
                    {
                        CalculatedFine = x.CalculatedFine > 0 ? $"{x.CalculatedFine} {pupilPaymentList.Currency}" : null,
                        CalculatedTotal = $"{x.CalculatedTotal}{(x.BankPaymentPercent > 0 ? $"/{x.RequiredAmount + x.CalculatedFine}" : "")} {pupilPaymentList.Currency}",
                        CalculatedTotalDiff = diff,
                        Fine = x.Fine > 0 ? $"{x.Fine} {pupilPaymentList.Percentage}" : null,
                        LastDate = x.LastDate.ToString(DatetimeHelper.DateFormat),
                        Name = x.Name,
                        PaidAmount = x.PaidAmount > 0 ? $"{x.PaidAmount} {pupilPaymentList.Currency}" : null,
                        PaidDate = x.PaidDate?.ToString(DatetimeHelper.DateFormat),
                        IsOverdue = x.PaidDate == null && x.LastDate < DateTime.Today,
                        PaymentPeriodFrom = x.PaymentPeriodFrom?.ToString(DatetimeHelper.DateFormat),
                        PaymentPeriodTo = x.PaymentPeriodTo?.ToString(DatetimeHelper.DateFormat),
                        RequiredAmount = x.RequiredAmount > 0 ? $"{x.RequiredAmount} {pupilPaymentList.Currency}" : null,
                        IsRequiredAndPaidAmountDifferent = x.PaidDate != null && x.CalculatedTotal != x.PaidAmount ? (x.BankPaymentPercent > 0 ? (x.RequiredAmount + x.CalculatedFine != x.PaidAmount) : true) : false,
                        Comment = x.Comment,
                        PaymentDetails = (!string.IsNullOrEmpty(x.PaymentDetails) ? x.PaymentDetails : pupilPaymentList.PaymentDetails) + (!string.IsNullOrWhiteSpace(pupilPaymentList.PaymentID) || addNameToDetails ? $"{Environment.NewLine}{ResourceStrings.PurposeOfPayment}:{Environment.NewLine}{(addNameToDetails ? x.Name + (!string.IsNullOrWhiteSpace(pupilPaymentList.PaymentID) ? ", " : "") : "")}{pupilPaymentList.PaymentID}" : ""),
                        ID = x.ID,
                        ChildPayments = x.ChildPayments?.Select(c => new PupilPaymentModel
                        {
                            Name = c.Name,
                            RequiredAmount = $"{c.RequiredAmount} {pupilPaymentList.Currency}",
                        }).ToList() ?? new List<PupilPaymentModel>(),
                        PaymentAmountInfo = (x.BankPaymentPercent > 0 ? $"{ResourceStrings.PaymentAccordingToDetails}: {x.CalculatedTotal.ToString()} {pupilPaymentList.Currency}" + Environment.NewLine + $"{ResourceStrings.PaymentByCash}: {(x.RequiredAmount + x.CalculatedFine).ToString()} {pupilPaymentList.Currency}" : null),
                        ShowPayment = _IncludePaymentWayForPay && x.PaidDate == null && x.IsWayForPay,
                    };
                }).ToList();

                // A null flag counts as "not hidden"; when hidden, CalculatedTotal and its color
                // keep whatever values they held before.
                var hidePaymentBalance = ServiceHelper.GetService<ISession>()?.SchoolDataModel?.AppStyle?.AppConfigurationModel?.HidePaymentBalance;
                if (hidePaymentBalance != true)
                {
                    CalculatedTotal = $"{pupilPaymentList.Balance} {pupilPaymentList.Currency}";
                    // A positive balance gets one fixed color, a negative one another, and zero
                    // falls back to the app's neutral resource color.
                    if (pupilPaymentList.Balance > 0)
                    {
                        CalculatedTotalColor = Color.FromArgb("#27c24c");
                    }
                    else if (pupilPaymentList.Balance < 0)
                    {
                        CalculatedTotalColor = Color.FromArgb("#f05050");
                    }
                    else
                    {
                        CalculatedTotalColor = (Color)Application.Current.Resources["Neutral900Color"];
                    }
                }

                // Every fresh load returns to the unpaid-only view; the setter rebuilds Items from
                // the new _AllItems.
                ShowAllPayments = false;
                Items = GetFilteredItems();
            }
            else if (!initial)
            {
                Items = new List<PupilPaymentModel>();
            }
        }

        /// <summary>
        /// Runs only when online and authenticated, sending pupil ID 0 when no filter is selected.
        /// Notification counts refresh only when the server's reply asks for it.
        /// </summary>
        private async void AllPaymentReviewed()
        {
            if (SyncManager.Instance.IsOnlineAndAuthenticated)
            {
                var result = await ServiceHelper.GetService<IPupilPaymentService>().AllPaymentReviewed(SelectedFilter?.SelectedID ?? 0);
                if (result?.Content != null && result.Content.RefreshNotifications)
                {
                    ServiceHelper.GetService<ISession>().UpdateNotificationNumbers(false, ConnectionMissingAction.InternetConnectionPage, false);
                }
            }
        }

        private List<PupilPaymentModel> GetFilteredItems()
        {
            // An unpaid payment is one with an empty PaidDate string, which filterList sets when
            // the server's paid date is null. Returns null if nothing has been loaded yet.
            return _AllItems?.Where(x => string.IsNullOrEmpty(x.PaidDate))?.ToList();
        }

        private async void OnMenuStatistics()
        {
            // With no selected pupil the statistics popup is not opened.
            if (SelectedFilter != null)
            {
                await PopupPageNavigation.NavigateAsync<MenuPaymentStatisticsPopupPage>(new MenuPaymentStatisticsPopupPage(new MenuPaymentStatisticsViewModel(SelectedFilter.SelectedID)));
            }
        }
    }
}
