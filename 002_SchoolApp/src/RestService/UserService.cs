/*
 * Client-side proxy for user accounts under api/User: reading one user by string ID, reading all
 * users, and saving changes by posting a UserUpdateModel as the body.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;

namespace SchoolApp.RestService
{
    internal class UserService : IUserService
    {
        private readonly IRestServiceClient _ExchangeService;

        private string GetBaseResource()
        {
            return "api/User";
        }

        public UserService(IRestServiceClient exchangeService)
        {
            _ExchangeService = exchangeService;
        }

        public async Task<ExchangeResult<UserModel>> GetUser(string userId)
        {
            // userId is a string, unlike the int IDs used by the other services, and is sent under
            // the name userId.
            return await _ExchangeService.PostAsParams<UserModel>($"{GetBaseResource()}/GetUser", new { userId = userId });
        }

        public async Task<ExchangeResult<List<UserModel>>> GetAll()
        {
            // The route's action name is GetUsers, not GetAll, so changing the route means editing
            // this string rather than following the method name.
            return await _ExchangeService.PostAsParams<List<UserModel>>($"{GetBaseResource()}/GetUsers", new { });
        }

        public async Task<ExchangeResult<bool>> UpdateUser(UserUpdateModel model)
        {
            return await _ExchangeService.Post<bool>($"{GetBaseResource()}/UpdateUser", model);
        }
    }
}
