/*
 * Backs the payment widget by loading a pupil's balance and turning it into PaymentBalance rows
 * for display. A flag read in the constructor picks the v2 or v1 payment service in RefreshAsync,
 * and picks the matching page in OpenCommand. Each row's description and icon color come from the
 * sign of its balance, and OnLoadFinished reports whether any rows exist. A messaging subscription
 * updates the badge number on the main thread, and Unsubscribe removes it.
 */
using System.Windows.Input;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Locks;
using SchoolApp.Base.Page;
using SchoolApp.Base.Session;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.Pages.PupilPayment;
using SchoolApp.Pages.PupilPayment2;
using SchoolApp.Resx;
using SchoolApp.Shared.Models;
using SchoolApp.Shared.Models.App.Page;
using SchoolApp.Synchronization;
using SchoolApp.ViewModels.PupilPayment;
using SchoolApp.ViewModels.PupilPayment2;
using Page = Microsoft.Maui.Controls.Page;

namespace SchoolApp.Pages.AppWidgets;

public class PaymentWidgetViewModel : PropertyChangedBase, IRefreshableViewModel, IMessagingCenterSubscribtion
{
    private readonly PreventMultipleOpenLock _PreventMultipleOpenLock;
    /// <summary>
    /// Read once per instance, so a later change to the user's setting takes effect only in a new
    /// view model.
    /// </summary>
    private readonly bool _isPaymentV2;
    private List<PaymentBalance> _Items;
    private string _NotificationNumber;
    
    public PaymentWidgetViewModel()
    {
        _PreventMultipleOpenLock = new PreventMultipleOpenLock();
        // A missing user or missing settings yields false and selects the v1 path.
        _isPaymentV2 = AccountManager.Instance.CurrentUser?.SchoolSettings?.PersonSettings?.IsPaymentV2 ?? false;

        MessagingCenter.Subscribe<NotificationModel>(this, Session.NOTIFICATION_NUMBER, notification =>
        {
            if (notification.AppPageType == AppPageType.PupilPaymentWidget)
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    // A count of zero or less clears the badge to null; a count of 3 shows "3".
                    NotificationNumber = notification.Number > 0 ? notification.Number.ToString() : null;
                });
            }
        });
        AccountManager.Instance.RegisterMessagingCenterSubscribtion(this);
    }
    
    /// <summary>
    /// The getter builds a new Command on each read. Navigation runs inside
    /// _PreventMultipleOpenLock.Execute, and RefreshAsync is passed as the callback argument.
    /// </summary>
    public ICommand OpenCommand => new Command(async () =>
    {
        if (_isPaymentV2)
        {
            await _PreventMultipleOpenLock.Execute(async () =>
                await PageNavigation.NavigateAsync<PupilPaymentBalanceListViewModel, PupilPaymentBalanceListPage>(null, async () => await RefreshAsync()));
        }
        else            
        {
            await _PreventMultipleOpenLock.Execute(async () =>
                await PageNavigation.NavigateAsync<PupilPaymentViewModel, PupilPaymentPage>(null, async () => await RefreshAsync()));
        }
    });

    public List<PaymentBalance> Items
    {
        get => _Items;
        set => SetField(ref _Items, value);
    }

    public string NotificationNumber
    {
        get => _NotificationNumber;
        set => SetField(ref _NotificationNumber, value);
    }
    
    public async Task RefreshAsync()
    {
        if (_isPaymentV2)
        {
            await ServiceHelper.GetService<RestService.IPupilPayment2Service>()
                .GetPupilPaymentBalance(model =>
                {
                    if (model != null)
                    {
                        // For example, a balance of -150 becomes the Debt description with
                        // Danger200Color, and its text is the amount followed by the currency.
                        Items = model.Balances.Select(x => new PaymentBalance
                                { Name = x.Name, Balance = $"{x.Balance} {model.Currency}",
                                    Description = GetDescription(x.Balance), IconColor = GetIconColor(x.Balance) })
                            .ToList();
                        // Every row but the last shows a delimiter, so three rows give true, true,
                        // false.
                        Items.ForEach(x => x.ShowDelimiter = Items.IndexOf(x) + 1 != Items.Count);
                    }
                    // A null model leaves the earlier Items in place, so this can still report
                    // true from a previous load. An empty list reports false.
                    OnLoadFinished?.Invoke(Items != null && Items.Any());
                });
        }
        else
        {
            await ServiceHelper.GetService<RestService.IPupilPaymentService>()
                .GetPupilPaymentBalance(model =>
                {
                    if (model != null)
                    {
                        // The v1 service returns a single balance, so there is one row with no
                        // delimiter.
                        Items = new List<PaymentBalance>
                        {
                            new()
                            {
                                Name = ResourceStrings.Balance, Balance = $"{model.Balance} {model.Currency}",
                                Description = GetDescription(model.Balance), IconColor = GetIconColor(model.Balance),
                                ShowDelimiter = false
                            }
                        };
                    }
                    OnLoadFinished?.Invoke(Items != null && Items.Any());
                });
        }
    }

    private string GetDescription(decimal balance)
    {
        // Zero returns string.Empty, so a settled balance has no label.
        if (balance > 0)
        {
            return ResourceStrings.Overpayment;
        }
        else if (balance < 0)
        {
            return ResourceStrings.Debt;
        }

        return string.Empty;
    }
    
    private Color GetIconColor(decimal balance)
    {
        if (balance > 0)
        {
            return (Color)Application.Current.Resources["SuccessColor"];
        }
        else if (balance < 0)
        {
            return (Color)Application.Current.Resources["Danger200Color"];
        }

        // Zero uses the same SuccessColor as a positive balance, so only a negative balance gets
        // Danger200Color.
        return (Color)Application.Current.Resources["SuccessColor"];
    }
    
    /// <summary>
    /// The host assigns this; it is null-checked before each call.
    /// </summary>
    public Action<bool> OnLoadFinished;

    public void Unsubscribe()
    {
        MessagingCenter.Unsubscribe<NotificationModel>(this, Session.NOTIFICATION_NUMBER);
    }
}
