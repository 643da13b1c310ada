/*
 * Declares account operations: sign-in, sign-out, deactivation, user creation, verification and
 * password recovery. SignIn can skip the connection check and takes an optional location ID.
 * SignOut's unregisterDevice flag defaults to true.
 */
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;

namespace SchoolApp.RestService
{
    public interface ISecurityService
    {
        Task<ClientSignInResponse> SignIn(UserLoginModel model, bool ignoreConnectionCheck, int? locationID = null);

        Task<bool> SignOut(bool unregisterDevice = true);

        Task<bool> DeactivateUser();

        Task<ExchangeResult<ApiResult<UserSaveResult>>> CreateUserWithSecurity(UserSaveModel model);

        Task<ExchangeResult<VerifyUserResultModel>> VerifyUser(VerifyUserRequestModel model);

        Task<ExchangeResult<ForgotPasswordResultModel>> ForgotPassword(ForgotPasswordRequestModel model);
    }
}
