/*
 * Represents one payment balance of a pupil, with its name, detail text, list of payments and
 * balance figures kept as text for display. Two commands act on it. One shows Details in an
 * information popup. The other fetches an auth token from the general service and opens the
 * website's token login in the system browser, asking it to return to the payment page for this
 * balance and pupil. PupilPayments holds the shared base type, so income and outcome entries sit
 * in one list and are told apart by their PupilPaymentType.
 */
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Popups;
using SchoolApp.Base.ViewModels;
using SchoolApp.RestService;
using SchoolApp.Resx;
using SchoolApp.Shared.Models;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using Application = Microsoft.Maui.Controls.Application;
using SchoolApp.Base.RestService;
using System.Web;
using Microsoft.Maui.ApplicationModel;
using Acr.UserDialogs;

namespace SchoolApp.Models;

public class PupilPaymentBalanceModel : BaseEntityModel
{
    /// <summary>
    /// ID and PupilID are plain auto-properties that do not go through SetField; both are placed in
    /// the payment return URL.
    /// </summary>
    public int ID { get; set; }

    public int PupilID { get; set; }

    private string _Name;
    public string Name
    {
        get => _Name;
        set => SetField(ref _Name, value);
    }

    private string _Details;
    public string Details
    {
        get => _Details;
        set => SetField(ref _Details, value);
    }

    private List<PupilPaymentBaseModel> _PupilPayments;
    public List<PupilPaymentBaseModel> PupilPayments
    {
        get => _PupilPayments;
        set => SetField(ref _PupilPayments, value);
    }

    private string _CurrentDateBalance;
    public string CurrentDateBalance
    {
        get => _CurrentDateBalance;
        set => SetField(ref _CurrentDateBalance, value);
    }

    private string _EndDateBalance;
    public string EndDateBalance
    {
        get => _EndDateBalance;
        set => SetField(ref _EndDateBalance, value);
    }

    private bool _ShowEndDateBalance;
    public bool ShowEndDateBalance
    {
        get => _ShowEndDateBalance;
        set => SetField(ref _ShowEndDateBalance, value);
    }

    private string _AdditionalBalance;
    public string AdditionalBalance
    {
        get => _AdditionalBalance;
        set => SetField(ref _AdditionalBalance, value);
    }

    private bool _ShowPayment;
    public bool ShowPayment
    {
        get => _ShowPayment;
        set => SetField(ref _ShowPayment, value);
    }

    private string _NotificationNumber;
    public string NotificationNumber
    {
        get => _NotificationNumber;
        set => SetField(ref _NotificationNumber, value);
    }

    /// <summary>
    /// Expression-bodied, so every read of the property builds a new Command.
    /// </summary>
    public ICommand ShowPaymentBalanceCommand => new Command(OnShowPaymentBalance);

    private async void OnShowPaymentBalance()
    {
        InformationViewModel viewModel = new(ResourceStrings.PaymentDetails, Details, true);
        InformationPopupPage informationPopupPage = new(viewModel);
        await PopupPageNavigation.NavigateAsync<InformationPopupPage>(informationPopupPage);
    }

    public ICommand PayCommand => new Command(OnPayCommand);
    private async void OnPayCommand()
    {
        var tokenResult = await ServiceHelper.GetService<IGeneralService>().GetAuthToken();
        // The browser opens only when both the result and its token are present; a null result or
        // a null token falls through to the connection alert.
        if (tokenResult != null && tokenResult.Content?.Token != null)
        {
            // Encoded so its own ?, = and & do not split the outer query; for example, ID 5 and
            // PupilID 7 give %2fPayment2%3fpaymentBalanceID%3d5%26pupilID%3d7.
            string returnUrl = HttpUtility.UrlEncode($"/Payment2?paymentBalanceID={ID}&pupilID={PupilID}");
            string realUrl = RestServiceClient.GetOriginalSiteURL() + $"/Account/LoginWithToken?token={tokenResult.Content.Token}&returnUrl={returnUrl}";
            await Browser.Default.OpenAsync(realUrl, BrowserLaunchMode.SystemPreferred);
        }
        else
            await UserDialogs.Instance.AlertAsync(ResourceStrings.Network_SlowOrNoInternetConnection, null, ResourceStrings.OK);
    }
}
