/*
 * Pupil payment calls: the list is awaited, the balance arrives through a callback, and comments
 * and marking all payments reviewed return ExchangeResult tasks.
 */
using SchoolApp.Shared.Models;
using System;
using System.Threading.Tasks;

namespace SchoolApp.RestService
{
    public interface IPupilPaymentService
    {
        Task<PupilPaymentData> GetPupilPaymentList(int pupilID);
        Task GetPupilPaymentBalance(Action<PupilPaymentBalanceData> resultMethod);
        Task<Base.RestService.ExchangeResult<bool>> AddPupilPaymentComment(PupilPaymentSaveModel model);
        Task<Base.RestService.ExchangeResult<PupilPaymentReviewStatusModel>> AllPaymentReviewed(int pupilID);
    }
}
