/*
 * Outcome entry of a pupil's payments: its constructor tags it Outcome, and it adds a fine, a
 * period, calculated totals, a bank payment percent, a visibility flag and two comments. Its
 * comment command opens a text editor popup whose callback saves through the second payment
 * service and then updates Comment.
 */
using SchoolApp.Base.Popups;
using SchoolApp.RestService;
using SchoolApp.Shared.Models;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using SchoolApp.Base.Helpers;
using SchoolApp.Resx;

namespace SchoolApp.Models;

public class PupilPaymentOutcomeModel : PupilPaymentBaseModel
{
    public PupilPaymentOutcomeModel()
    {
        PupilPaymentType = PupilPaymentType.Outcome;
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

    private string _BankPaymentPercent;
    public string BankPaymentPercent
    {
        get => _BankPaymentPercent;
        set => SetField(ref _BankPaymentPercent, value);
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

    /// <summary>
    /// Kept apart from Comment; the comment command below reads and writes only Comment.
    /// </summary>
    private string _InternalComment;
    public string InternalComment
    {
        get => _InternalComment;
        set => SetField(ref _InternalComment, value);
    }

    /// <summary>
    /// Each read of the property builds a new Command.
    /// </summary>
    public ICommand AddCommentCommand => new Command(OnAddComment);
    private async void OnAddComment()
    {
        // Uses PupilPayment2SaveModel and IPupilPayment2Service rather than the types in
        // PupilPaymentModel, and sets Comment only once the save completes.
        TextEditorViewModel viewModel = new(async (text) =>
        {
            var save = new PupilPayment2SaveModel { ID = ID, Comment = text };
            await ServiceHelper.GetService<IPupilPayment2Service>().AddPupilPaymentOutcomeComment(save);
            Comment = text;
        }, 
        Name, ResourceStrings.Comment, ResourceStrings.InputComment, Comment);
        TextEditorPopupPage popupPage = new(viewModel);
        await PopupPageNavigation.NavigateAsync<TextEditorPopupPage>(popupPage);
    }
}
