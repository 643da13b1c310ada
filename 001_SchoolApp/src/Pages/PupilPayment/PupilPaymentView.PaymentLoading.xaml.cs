/*
 * Each time the page appears, it fetches the payments from the payment service, collapses every
 * entry and binds the result to the page. A button handler pushes a new payment page.
 */
namespace SchoolApp.Pages.PupilPayment;


using SchoolApp.Base.Page;


public partial class PupilPaymentView : BaseHeaderView
{

    public PupilPaymentView()
    {
        this.InitializeComponent();
    }


    /// <summary>
    /// An async void override has no awaiting caller, so errors must be caught here and passed to
    /// HandleException.
    /// </summary>
    protected override async void OnAppearing()
    {
        try
        {
            base.OnAppearing();

            await LoadPayments();
        }
        catch (Exception e)
        {
            HandleException(e);
        }
    }


    private async Task LoadPayments()
    {
        try
        {
            Action showLoading, hideLoading;
            (showLoading, hideLoading) = await LoadingAsync();

            try
            {
                var payments = await App.PaymentSvc.GetPaymentsAsync();
                payments.EntityList.ForEach(x =>
                {
                    // Reset before binding, so each reload shows every entry collapsed.
                    x.IsExpanded = false;
                });

                this.BindingContext = payments;
            }
            finally
            {
                // Runs even when the fetch throws, before the outer catch handles the error.
                hideLoading();
            }
        }
        catch (Exception e)
        {
            HandleException(e);
        }
    }


    private async void BuyPackage(object obj, System.EventArgs e)
    {
        try
        {
            await BuildNewView.Current.PushAsync(new PaymentView());
        }
        catch (Exception ex)
        {
            HandleException(ex);
        }
    }

}
