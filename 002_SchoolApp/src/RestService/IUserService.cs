/*
 * User contract: GetUser is keyed by a string id, unlike the int ids elsewhere. GetAll lists
 * users, and UpdateUser returns a bool result.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;

namespace SchoolApp.RestService
{
    public interface IUserService
    {
        Task<ExchangeResult<UserModel>> GetUser(string userId);

        Task<ExchangeResult<List<UserModel>>> GetAll();

        Task<ExchangeResult<bool>> UpdateUser(UserUpdateModel model);
    }
}
