/*
 * Represents one required pupil payment as shown in the app: amounts, dates, fine and totals as
 * display strings, a colour for the total, flags for overdue and detail state, and a nested list
 * of child payments of the same type. Four commands work on it. Adding a comment opens a text
 * editor popup whose callback saves the text through the pupil payment service and then updates
 * Comment. Two others show PaymentDetails or PaymentAmountInfo in an information popup. Paying
 * opens the site's token login in the system browser, with a return path to this payment.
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
using Microsoft.Maui.Graphics;

namespace SchoolApp.Models;

public class PupilPaymentModel : BaseEntityModel
{
    /// <summary>
    /// Plain auto-property outside SetField; it keys both the comment save and the payment return
    /// URL.
    /// </summary>
    public int ID { get; set; }

    private string _Name;
    public string Name
    {
        get => _Name;
        set => SetField(ref _Name, value);
    }

    private string _LastDate;
    public string LastDate
    {
        get => _LastDate;
        set => SetField(ref _LastDate, value);
    }

    private string _RequiredAmount;
    public string RequiredAmount
    {
        get => _RequiredAmount;
        set => SetField(ref _RequiredAmount, value);
    }

    private string _Fine;
    public string Fine
    {
        get => _Fine;
        set => SetField(ref _Fine, value);
    }

    private string _PaymentPeriodFrom;
    public string PaymentPeriodFrom
    {
        get => _PaymentPeriodFrom;
        set => SetField(ref _PaymentPeriodFrom, value);
    }

    private string _PaymentPeriodTo;
    public string PaymentPeriodTo
    {
        get => _PaymentPeriodTo;
        set => SetField(ref _PaymentPeriodTo, value);
    }

    private string _CalculatedFine;
    public string CalculatedFine
    {
        get => _CalculatedFine;
        set => SetField(ref _CalculatedFine, value);
    }

    private string _CalculatedTotal;
    public string CalculatedTotal
    {
        get => _CalculatedTotal;
        set => SetField(ref _CalculatedTotal, value);
    }

    private string _CalculatedTotalDiff;
    public string CalculatedTotalDiff
    {
        get => _CalculatedTotalDiff;
        set => SetField(ref _CalculatedTotalDiff, value);
    }

    /// <summary>
    /// A MAUI Graphics Color that is set from outside like the rest; nothing in this class computes
    /// it.
    /// </summary>
    private Color _CalculatedTotalColor;
    public Color CalculatedTotalColor
    {
        get => _CalculatedTotalColor;
        set => SetField(ref _CalculatedTotalColor, value);
    }

    private string _PaidAmount;
    public string PaidAmount
    {
        get => _PaidAmount;
        set => SetField(ref _PaidAmount, value);
    }

    private bool _IsRequiredAndPaidAmountDifferent;
    public bool IsRequiredAndPaidAmountDifferent
    {
        get => _IsRequiredAndPaidAmountDifferent;
        set => SetField(ref _IsRequiredAndPaidAmountDifferent, value);
    }

    private string _PaidDate;
    public string PaidDate
    {
        get => _PaidDate;
        set => SetField(ref _PaidDate, value);
    }

    private bool _IsOverdue;
    public bool IsOverdue
    {
        get => _IsOverdue;
        set => SetField(ref _IsOverdue, value);
    }

    private bool _IsDetailVisible;
    public bool IsDetailVisible
    {
        get => _IsDetailVisible;
        set => SetField(ref _IsDetailVisible, value);
    }

    private string _Comment;
    public string Comment
    {
        get => _Comment;
        set => SetField(ref _Comment, value);
    }

    private string _PaymentDetails;
    public string PaymentDetails
    {
        get => _PaymentDetails;
        set => SetField(ref _PaymentDetails, value);
    }

    /// <summary>
    /// Each child is itself a PupilPaymentModel, so payments can form a tree with its own commands
    /// at every level.
    /// </summary>
    private List<PupilPaymentModel> _ChildPayments;
    public List<PupilPaymentModel> ChildPayments
    {
        get => _ChildPayments;
        set => SetField(ref _ChildPayments, value);
    }

    private string _PaymentAmountInfo;
    public string PaymentAmountInfo
    {
        get => _PaymentAmountInfo;
        set => SetField(ref _PaymentAmountInfo, value);
    }

    private bool _ShowPayment;
    public bool ShowPayment
    {
        get => _ShowPayment;
        set => SetField(ref _ShowPayment, value);
    }

    /// <summary>
    /// Like the other commands here, each read builds a new Command instance.
    /// </summary>
    public ICommand AddCommentCommand => new Command(OnAddComment);
    private async void OnAddComment()
    {
        // The callback runs the save first and sets Comment only after the save completes, so a
        // failed save leaves the shown comment unchanged.
        TextEditorViewModel viewModel = new(async (text) =>
        {
            var save = new PupilPaymentSaveModel { ID = ID, Comment = text };
            await ServiceHelper.GetService<IPupilPaymentService>().AddPupilPaymentComment(save);
            Comment = text;
        }, 
        Name, ResourceStrings.Comment, ResourceStrings.InputComment, Comment);
        TextEditorPopupPage popupPage = new(viewModel);
        await PopupPageNavigation.NavigateAsync<TextEditorPopupPage>(popupPage);
    }

    public ICommand ShowPaymentDetailsCommand => new Command(OnShowPaymentDetails);
    private async void OnShowPaymentDetails()
    {
        InformationViewModel viewModel = new(ResourceStrings.PaymentDetails, PaymentDetails, true);
        InformationPopupPage informationPopupPage = new(viewModel);
        await PopupPageNavigation.NavigateAsync<InformationPopupPage>(informationPopupPage);
    }

    public ICommand PayCommand => new Command(OnPayCommand);
    private async void OnPayCommand()
    {
        var tokenResult = await ServiceHelper.GetService<IGeneralService>().GetAuthToken();
        // Both the result and its token must be non-null; otherwise the user sees the
        // slow-or-no-connection alert instead of the browser.
        if (tokenResult != null && tokenResult.Content?.Token != null)
        {
            // Encoding keeps the inner ? and & from being read as outer parameters; with ID 12 the
            // path becomes %2fPayment%3fid%3d12%26type%3d1.
            string returnUrl = HttpUtility.UrlEncode($"/Payment?id={ID}&type=1");
            // The token goes into the login URL, and returnUrl tells the site where to go
            // afterwards.
            string realUrl = RestServiceClient.GetOriginalSiteURL() + $"/Account/LoginWithToken?token={tokenResult.Content.Token}&returnUrl={returnUrl}";
            await Browser.Default.OpenAsync(realUrl, BrowserLaunchMode.SystemPreferred);
        }
        else
            await UserDialogs.Instance.AlertAsync(ResourceStrings.Network_SlowOrNoInternetConnection, null, ResourceStrings.OK);
    }

    public ICommand ShowPaymentAmountInfoCommand => new Command(OnShowPaymentAmountInfo);
    private async void OnShowPaymentAmountInfo()
    {
        // Uses the Details caption, unlike the payment details popup above, which uses
        // PaymentDetails.
        InformationViewModel viewModel = new(ResourceStrings.Details, PaymentAmountInfo, true);
        InformationPopupPage informationPopupPage = new(viewModel);
        await PopupPageNavigation.NavigateAsync<InformationPopupPage>(informationPopupPage);
    }
}
