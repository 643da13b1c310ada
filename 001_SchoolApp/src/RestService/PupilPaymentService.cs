/*
 * Wraps the PupilPayment endpoints of the REST client, sending the payment-list and balance reads
 * through CacheManager under keys built from the class name, the method name and, for the list,
 * the pupil ID. After the server confirms a saved comment, each cached list that holds that
 * payment is updated in place so later cache reads reflect it. The review call goes straight to
 * the server without touching the cache.
 */
using SchoolApp.Synchronization;
using System.Reactive.Linq;
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;
namespace SchoolApp.RestService;

public class PupilPaymentService : IPupilPaymentService
{
    private readonly IRestServiceClient _ExchangeService;

    private string GetBaseResource()
    {
        return "api/PupilPayment";
    }

    public PupilPaymentService(IRestServiceClient exchangeService)
    {
        _ExchangeService = exchangeService;
    }

    public async Task<PupilPaymentData> GetPupilPaymentList(int pupilID)
    {
        // Key example: pupilID 7 gives "PupilPaymentService|GetPupilPaymentList|7"; this prefix is
        // what AddPupilPaymentCommentCache scans for.
        return await CacheManager.Instance.GetServiceOrCacheValue("PupilPaymentService|GetPupilPaymentList|" + pupilID.ToString(), async () =>
        {
            return await GetPupilPaymentListAsync(pupilID);
        });
    }

    public async Task GetPupilPaymentBalance(Action<PupilPaymentBalanceData> resultMethod)
    {
        await CacheManager.Instance.GetCacheThenServiceValue<PupilPaymentBalanceData>("PupilPaymentService|GetPupilPaymentBalance|", async () =>
        {
            return await GetPupilPaymentBalanceAsync();
        }, resultMethod, true);
    }

    private async Task<ExchangeResult<PupilPaymentData>> GetPupilPaymentListAsync(int pupilID)
    {
        return await _ExchangeService.PostAsParams<PupilPaymentData>(GetBaseResource() + "/GetPupilPaymentList", new { pupilID = pupilID });
    }

    private async Task<ExchangeResult<PupilPaymentBalanceData>> GetPupilPaymentBalanceAsync()
    {
        return await _ExchangeService.Get<PupilPaymentBalanceData>(GetBaseResource() + "/GetPupilPaymentBalance", new {});
    }

    public async Task<ExchangeResult<bool>> AddPupilPaymentComment(PupilPaymentSaveModel model)
    {
        var result = await _ExchangeService.Post<bool>(GetBaseResource() + "/AddPupilPaymentComment", model, ConnectionMissingAction.InternetConnectionPage);

        // The cache is patched only on a confirmed true result; a null or false result leaves
        // cached lists unchanged, and the result is returned either way.
        if (result?.Content == true)
        {
            await AddPupilPaymentCommentCache(model);
        }

        return result;
    }

    public async Task<ExchangeResult<PupilPaymentReviewStatusModel>> AllPaymentReviewed(int pupilID)
    {
        return await _ExchangeService.PostAsParams<PupilPaymentReviewStatusModel>(GetBaseResource() + "/AllPaymentReviewed", new { pupilID = pupilID });
    }

    //========================= methods =============================

    private async Task AddPupilPaymentCommentCache(PupilPaymentSaveModel model)
    {
        try
        {
            var blob = CacheManager.Instance.Cache.Value;

            // The filter ignores the pupil part of the key, so every cached pupil list is checked
            // for the payment.
            var keys = (await blob.GetAllKeys()).Where(x => x.Contains("PupilPaymentService|GetPupilPaymentList|")).ToList();

            foreach (var key in keys)
            {
                var paymentData = await blob.GetObject<PupilPaymentData>(key);

                if (paymentData?.PupilPayments is not null)
                {
                    // Only the first payment with a matching ID in each list is changed, and that
                    // entry is rewritten immediately inside this check.
                    if (paymentData.PupilPayments.FirstOrDefault(x => x.ID == model.ID) is PupilPaymentInfo payment)
                    {
                        payment.Comment = model.Comment;

                        await blob.InsertObject(key, paymentData);
                    }
                }
            }
        }
        catch (Exception e)
        {
            // Failures are sent to Sentry and swallowed, so a cache error never changes the server
            // result returned to the caller.
            Sentry.SentrySdk.CaptureException(e);
        }
    }
}
