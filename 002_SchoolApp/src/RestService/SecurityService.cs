using System;
using System.Diagnostics;
using System.Threading.Tasks;
using FreshMvvm;
using Microsoft.AppCenter;
using SchoolApp.Base.Localization;
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;
using Xamarin.Forms;

namespace SchoolApp.RestService
{
    internal class SecurityService : ISecurityService
    {
        private readonly IRestServiceClient _ExchangeService;

        private string GetBaseResource()
        {
            return "api/Security";
        }

        public SecurityService(IRestServiceClient exchangeService)
        {
            _ExchangeService = exchangeService;
        }

        public async Task<SignInResponse> SignIn(UserLoginModel loginModel) {

            // Get DeviceId
            Guid? deviceId = await GetDeviceId();

            // Get Culture Info
            string locale = FreshIOC.Container.Resolve<ILocalizationService>().GetCurrentCultureInfo().TwoLetterISOLanguageName;

            //Get Current platform
            string platform = Device.RuntimePlatform;

            UserSignInModel request = new UserSignInModel()
            {
                DeviceId = deviceId,
                Locale = locale,
                Platform = platform,
                LoginModel = loginModel
            };

            ExchangeResult<ApiResult<SignInResponse>> result = await _ExchangeService.Post<ApiResult<SignInResponse>>($"{GetBaseResource()}/SignIn", request);
            return HandleSignInResult(result);
        }

        public async Task<ExchangeResult<bool>> VerifyUser(string code)
        {
            return await _ExchangeService.PostAsParams<bool>($"{GetBaseResource()}/VerifyUser", new {  userValidationCode = code});
        }

        public async Task<bool> SignOut()
        {
            // Get DeviceId
            Guid? deviceId = await GetDeviceId();

            await _ExchangeService.PostAsParams<bool>($"{GetBaseResource()}/SignOut", new { deviceIdentifier = deviceId });

            // Sign out the exchange service on the client
            _ExchangeService.SignOut();

            return true;
        }

        public async Task<ExchangeResult<bool>> UpdateToken(string identifier, string token)
        {
            return await _ExchangeService.PostAsParams<bool>($"{GetBaseResource()}/UpdateToken", new
            {
                deviceIdentifier = identifier, pnToken = token
            });
        }

        public async Task<ExchangeResult<ApiResult<UserSaveResult>>> CreateUserWithSecurity(UserSaveModel model)
        {
            return await _ExchangeService.Post<ApiResult<UserSaveResult>>($"{GetBaseResource()}/CreateUserWithSecurity", model);
        }

        private SignInResponse HandleSignInResult(ExchangeResult<ApiResult<SignInResponse>> result) {

            if (!result.Response.IsSuccessStatusCode) {

                if (result.Exception != null) {
#if DEBUG
                    System.Diagnostics.Debugger.Break();
#endif
                    return new SignInResponse()
                    {
                        Success = false,
                        Message = "Timeout"
                    };
                }

                if ((int)result.Response.StatusCode == 408) {
                    return new SignInResponse()
                    {
                        Success = false,
                        Message = "Timeout"
                    };
                }
                return new SignInResponse()
                {
                    Success = false,
                    Message = "Not OK"
                };
            }
            return result.Content.Result;
        }

        private async Task<Guid?> GetDeviceId() {

            if (AppCenter.Configured) {
                return await AppCenter.GetInstallIdAsync();
            }
            return null;
        }
    }
}
