/*
 * Pupil payment calls: the payment list is awaited, the balance comes through a callback, and
 * outcome comments and balance review, which needs both balance and pupil IDs, return
 * ExchangeResult tasks.
 */
using SchoolApp.Shared.Models;
using System;
using System.Threading.Tasks;

namespace SchoolApp.RestService
{
    public interface IPupilPayment2Service
    {
        Task<PupilPayment2Data> GetPupilPaymentList(int pupilID);
        Task GetPupilPaymentBalance(Action<PupilPayment2BalanceData> resultMethod);
        Task<Base.RestService.ExchangeResult<bool>> AddPupilPaymentOutcomeComment(PupilPayment2SaveModel model);
        Task<Base.RestService.ExchangeResult<PupilPaymentReviewStatusModel>> PaymentBalanceReviewed(int balanceID, int pupilID);
    }
}
