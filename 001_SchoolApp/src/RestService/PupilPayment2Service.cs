/*
 * Wraps the PupilPayment2 endpoints of the REST client in cache-aware calls. The list and balance
 * reads go through CacheManager under keys built from the class name, the method name and, for the
 * list, the pupil ID. The private Async methods make the actual requests inside the delegates
 * handed to CacheManager. Once the server confirms a saved outcome comment, cached list entries
 * are patched in place so later cache reads show the new comment. Review status posts go straight
 * to the server.
 */
using SchoolApp.Synchronization;
using System.Reactive.Linq;
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;
namespace SchoolApp.RestService;

public class PupilPayment2Service : IPupilPayment2Service
{
    private readonly IRestServiceClient _ExchangeService;

    /// <summary>
    /// Every endpoint path here is this prefix plus a method segment, e.g.
    /// "api/PupilPayment2/GetPupilPaymentList".
    /// </summary>
    private string GetBaseResource()
    {
        return "api/PupilPayment2";
    }

    public PupilPayment2Service(IRestServiceClient exchangeService)
    {
        _ExchangeService = exchangeService;
    }

    public async Task<PupilPayment2Data> GetPupilPaymentList(int pupilID)
    {
        // The key ends with the pupil ID, so each pupil gets its own entry, e.g. pupilID 42 gives
        // "PupilPayment2Service|GetPupilPaymentList|42"; AddPupilPaymentCommentCache finds these
        // entries by this prefix.
        return await CacheManager.Instance.GetServiceOrCacheValue("PupilPayment2Service|GetPupilPaymentList|" + pupilID.ToString(), async () =>
        {
            return await GetPupilPaymentListAsync(pupilID);
        });
    }

    public async Task GetPupilPaymentBalance(Action<PupilPayment2BalanceData> resultMethod)
    {
        // The balance key has no parameter suffix, so one cached balance serves every caller, and
        // the value reaches the caller through resultMethod rather than the return value.
        await CacheManager.Instance.GetCacheThenServiceValue<PupilPayment2BalanceData>("PupilPayment2Service|GetPupilPaymentBalance|", async () =>
        {
            return await GetPupilPaymentBalanceAsync();
        }, resultMethod, true);
    }

    private async Task<ExchangeResult<PupilPayment2Data>> GetPupilPaymentListAsync(int pupilID)
    {
        return await _ExchangeService.PostAsParams<PupilPayment2Data>(GetBaseResource() + "/GetPupilPaymentList", new { pupilID = pupilID });
    }

    private async Task<ExchangeResult<PupilPayment2BalanceData>> GetPupilPaymentBalanceAsync()
    {
        return await _ExchangeService.Get<PupilPayment2BalanceData>(GetBaseResource() + "/GetPupilPaymentBalance", new {});
    }

    public async Task<ExchangeResult<bool>> AddPupilPaymentOutcomeComment(PupilPayment2SaveModel model)
    {
        var result = await _ExchangeService.Post<bool>(GetBaseResource() + "/AddPupilPaymentOutcomeComment", model, ConnectionMissingAction.InternetConnectionPage);

        // The null-conditional comparison treats a null result or a false or null Content as
        // failure, so the cache is changed only after the server reports success.
        if (result?.Content == true)
        {
            await AddPupilPaymentCommentCache(model);
        }

        return result;
    }

    public async Task<ExchangeResult<PupilPaymentReviewStatusModel>> PaymentBalanceReviewed(int balanceID, int pupilID)
    {
        return await _ExchangeService.PostAsParams<PupilPaymentReviewStatusModel>(GetBaseResource() + "/PaymentBalanceReviewed", new { balanceID = balanceID, pupilID = pupilID });
    }

    //========================= methods =============================

    private async Task AddPupilPaymentCommentCache(PupilPayment2SaveModel model)
    {
        try
        {
            var blob = CacheManager.Instance.Cache.Value;

            var keys = (await blob.GetAllKeys()).Where(x => x.Contains("PupilPayment2Service|GetPupilPaymentList|")).ToList();

            foreach (var key in keys)
            {
                var paymentData = await blob.GetObject<PupilPayment2Data>(key);

                var isChanged = false;

                if (paymentData?.PupilPaymentBalanceList is not null)
                {
                    foreach (var balance in paymentData.PupilPaymentBalanceList)
                    {
                        if (balance.PupilPayments is not null)
                        {
                            // Matching is by payment ID alone, across every balance of every
                            // cached pupil list.
                            if (balance.PupilPayments.FirstOrDefault(x => x.ID == model.ID) is PupilPaymentOutcomeInfo payment)
                            {
                                payment.Comment = model.Comment;
                                isChanged = true;
                            }
                        }
                    }
                }

                // The entry is written back at most once per key, after all balances are scanned,
                // even when several balances held a match.
                if (isChanged)
                {
                    await blob.InsertObject(key, paymentData);
                }
            }
        }
        catch (Exception e)
        {
            // Cache errors are reported and swallowed, so the server result already received is
            // still returned.
            Sentry.SentrySdk.CaptureException(e);
        }
    }
}
