/*
 * Account contract. SignIn returns a SignInResponse and SignOut a bare bool, not an
 * ExchangeResult. Token update, user creation and code verification return ExchangeResult, and
 * creation nests an ApiResult of UserSaveResult.
 */
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;
using System.Threading.Tasks;

namespace SchoolApp.RestService
{
    public interface ISecurityService
    {
        Task<SignInResponse> SignIn(UserLoginModel model);

        Task<bool> SignOut();

        Task<ExchangeResult<bool>> UpdateToken(string identifier, string token);

        Task<ExchangeResult<ApiResult<UserSaveResult>>> CreateUserWithSecurity(UserSaveModel model);

        Task<ExchangeResult<bool>> VerifyUser(string code);
    }
}
