/*
 * Builds the list of a pupil's payment balances from the payment service and opens a detail page
 * for the tapped entry. When the base class reports a pupil change, onPupilChanged either clears
 * the list (when RequirePayment is set) or calls filterList. filterList fetches the list for
 * SelectedFilter.SelectedID and maps each balance and its payments into display models with
 * formatted amounts, currency and labels. Init must run first, because it reads the WayForPay
 * setting that filterList uses and may add a statistics menu command. Setting SelectedItem pushes
 * PupilPaymentBalanceViewModel with the chosen model.
 */
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Page;
using SchoolApp.Base.Popups;
using SchoolApp.Base.RestService;
using SchoolApp.Base.Session;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.Pages.PupilPayment;
using SchoolApp.Pages.PupilPayment2;
using SchoolApp.Resx;
using SchoolApp.RestService;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;

namespace SchoolApp.ViewModels.PupilPayment2
{
    public class PupilPaymentBalanceListViewModel : BasePupilPageModel
    {
        /// <summary>
        /// Read once in Init; a balance shows its pay action only when this setting and the
        /// balance's IsWayForPay are both true.
        /// </summary>
        bool _IncludePaymentWayForPay;

        public override void Init(object initData)
        {
            base.Init(initData);

            // The statistics command is added only when the current school id equals 81; a missing
            // id becomes 0 and gets no command.
            if (SchoolHelper.SchoolId.GetValueOrDefault() == 81)
            {
                TopMenuCommands = new List<TopMenuCommand>
                {
                    new TopMenuCommand("\uF2E7", new Command(OnMenuStatistics))
                };
            }

            // A missing link anywhere in the session settings chain yields false.
            _IncludePaymentWayForPay = ServiceHelper.GetService<ISession>().School?.SchoolSettings?.PersonSettings?.IncludePaymentWayForPay ?? false;
        }

        protected override List<FilterType> FetchTypes => new() { FilterType.Pupil };

        protected override async Task onPupilChanged(bool initial)
        {
            // Nothing is fetched while RequirePayment is true; the first call leaves Items as it
            // is, and later pupil changes empty it so the previous pupil's balances are not left
            // on screen.
            if (RequirePayment)
            {
                if (!initial)
                {
                    Items = new List<PupilPaymentBalanceModel>();
                }

                return;
            }

            await filterList(initial);
        }

        async Task filterList(bool initial)
        {
            // A null result leaves Items untouched on the initial load and empties it on later
            // loads.
            var pupilPaymentList = await ServiceHelper.GetService<IPupilPayment2Service>().GetPupilPaymentList(SelectedFilter.SelectedID);

            if (pupilPaymentList != null)
            {
                // Controls whether each balance's own name is put in front of the payment purpose
                // text.
                var addNameToDetails = ServiceHelper.GetService<ISession>()?.School?.SchoolSettings?.PersonSettings?.ShowPaymentNameInPaymentPurpose ?? false;
                Items = pupilPaymentList.PupilPaymentBalanceList.Select(x =>
                {
                    // Details falls back to the list-wide PaymentDetails when the balance has
                    // none. A purpose block is appended when there is a PaymentID or names are on.
                    // For example, name "Meals", PaymentID "123" and names on give the details, a
                    // newline, PurposeOfPayment, ":", a newline and "Meals, 123". Amounts are
                    // absolute values with up to two decimals, so -12.5 becomes "12.5" plus the
                    // currency. The sign becomes a label below. A zero unviewed count gives a null
                    // NotificationNumber.
                    var item = new PupilPaymentBalanceModel
                    {
                        ID = x.ID,
                        PupilID = SelectedFilter.SelectedID,
                        Name = x.Name,
                        Details = (!string.IsNullOrEmpty(x.Details) ? x.Details : pupilPaymentList.PaymentDetails)
                            + (!string.IsNullOrWhiteSpace(pupilPaymentList.PaymentID) || addNameToDetails ? $"{Environment.NewLine}{ResourceStrings.PurposeOfPayment}:{Environment.NewLine}{(addNameToDetails ? x.Name + (!string.IsNullOrWhiteSpace(pupilPaymentList.PaymentID) ? ", " : "") : "")}{pupilPaymentList.PaymentID}" : ""),
                        CurrentDateBalance = Math.Abs(x.Balance).ToString("0.##") + " " + pupilPaymentList.Currency,
                        AdditionalBalance = pupilPaymentList.ShowAdditionalCurrency ? Math.Abs(x.AdditionalBalance).ToString("0.##") + " " + pupilPaymentList.AdditionalCurrency : "",
                        EndDateBalance = Math.Abs(x.EndDateBalance).ToString("0.##") + " " + pupilPaymentList.Currency,
                        ShowEndDateBalance = pupilPaymentList.ShowEndDateBalance,
                        ShowPayment = _IncludePaymentWayForPay && x.IsWayForPay,
                        NotificationNumber = x.NumberOfNotViewedPupilPayments > 0 ? x.NumberOfNotViewedPupilPayments.ToString() : null,
                        PupilPayments = new List<PupilPaymentBaseModel>()
                    };

                    // A positive balance is labelled overpayment and a negative one debt; exactly
                    // zero keeps the bare amount.
                    if (x.Balance > 0)
                    {
                        item.CurrentDateBalance = ResourceStrings.Overpayment + ": " + item.CurrentDateBalance;
                    }
                    else if (x.Balance < 0)
                    {
                        item.CurrentDateBalance = ResourceStrings.Debt + ": " + item.CurrentDateBalance;
                    }

                    // The end-date label is applied only when the end-date balance is shown at
                    // all.
                    if (item.ShowEndDateBalance)
                    {
                        if (x.EndDateBalance > 0)
                        {
                            item.EndDateBalance = ResourceStrings.Overpayment + ": " + item.EndDateBalance;
                        }
                        else if (x.EndDateBalance < 0)
                        {
                            item.EndDateBalance = ResourceStrings.Debt + ": " + item.EndDateBalance;
                        }
                    }

                    // Payments are listed oldest first; entries that are neither income nor
                    // outcome get no model and are dropped.
                    foreach (var pupilPayment in x.PupilPayments.OrderBy(s => s.Date).ToList())
                    {
                        PupilPaymentBaseModel paymentModel = null;

                        if (pupilPayment is PupilPaymentIncomeInfo income)
                        {
                            paymentModel = new PupilPaymentIncomeModel
                            {
                                Comment = income.Comment,
                                CommentApproved = income.CommentApproved,
                                Amount = $"{pupilPayment.Amount} {pupilPaymentList.Currency}",
                            };
                        }

                        if (pupilPayment is PupilPaymentOutcomeInfo outcome)
                        {
                            // Fine is shown with the list's Percentage suffix. A fine or
                            // calculated fine of zero or less becomes null.
                            paymentModel = new PupilPaymentOutcomeModel
                            {
                                Fine = outcome.Fine > 0 ? $"{outcome.Fine} {pupilPaymentList.Percentage}" : null,
                                CalculatedFine = outcome.CalculatedFine > 0 ? $"{outcome.CalculatedFine} {pupilPaymentList.Currency}" : null,
                                CalculatedTotal = $"{outcome.CalculatedTotal} {pupilPaymentList.Currency}",
                                BankPaymentPercent = $"{outcome.BankPaymentPercent} %",
                                PaymentPeriodFrom = outcome.PaymentPeriodFrom?.ToString(DatetimeHelper.DateFormat),
                                PaymentPeriodTo = outcome.PaymentPeriodTo?.ToString(DatetimeHelper.DateFormat),
                                Comment = outcome.Comment,
                                InternalComment = outcome.InternalComment,
                                Amount = $"{pupilPayment.Amount} {pupilPaymentList.Currency}",
                            };
                        }

                        // Fields shared by both payment kinds are filled here once, after the
                        // kind-specific model is built.
                        if (paymentModel != null)
                        {
                            paymentModel.ID = pupilPayment.ID;
                            paymentModel.Name = pupilPayment.Name;
                            paymentModel.Date = pupilPayment.Date.ToString(DatetimeHelper.DateFormat);
                            item.PupilPayments.Add(paymentModel);
                        }
                    }

                    return item;
                }).ToList();
            }
            else if (!initial)
            {
                Items = new List<PupilPaymentBalanceModel>();
            }
        }

        /// <summary>
        /// Opens the statistics popup for the selected pupil and does nothing when no pupil is
        /// selected; it is async void because a Command runs it.
        /// </summary>
        private async void OnMenuStatistics()
        {
            if (SelectedFilter == null)
            {
                return;
            }

            await PopupPageNavigation.NavigateAsync(new MenuPaymentStatisticsPopupPage(new MenuPaymentStatisticsViewModel(SelectedFilter.SelectedID)));
        }

        List<PupilPaymentBalanceModel> _Items;

        public List<PupilPaymentBalanceModel> Items
        {
            get => _Items; 
            set
            {
                _Items = value;
                RaisePropertyChanged(nameof(Items));
            }
        }

        PupilPaymentBalanceModel _SelectedItem;

        /// <summary>
        /// Setting a non-null item pushes the detail page with that model and then resets the
        /// selection to null. The nested set with null only raises the change, so the same entry
        /// can be tapped again.
        /// </summary>
        public PupilPaymentBalanceModel SelectedItem
        {
            get => _SelectedItem; 
            set
            {
                _SelectedItem = value;
                RaisePropertyChanged(nameof(SelectedItem));

                if (SelectedItem != null)
                {
                    PushPageModel<PupilPaymentBalanceViewModel, PupilPaymentBalancePage>(SelectedItem);
                    SelectedItem = null;
                }
            }
        }
    }
}
