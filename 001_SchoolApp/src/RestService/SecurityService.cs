/*
 * Calls the account endpoints under "api/Security" through the injected REST client: sign-in, user
 * verification, password reset, sign-out, deactivation and user creation. Sign-in gathers device,
 * locale, platform and app details into the request. It then turns the raw exchange result into a
 * ClientSignInResponse, whose ConnectionError flag separates failed or empty replies from the
 * server's own answer. The device ID comes from the session's OneSignal user ID and is sent at
 * both sign-in and sign-out. ClientSignInResponse extends the shared SignInResponse with that
 * flag.
 */
using Microsoft.Maui.Devices;
using SchoolApp.Base.RestService;
using SchoolApp.Base.Session;
using SchoolApp.Resx;
using SchoolApp.Shared.Models;
using System;
using System.Net;
using SchoolApp.Base.Helpers;
using SchoolApp.Shared.Helpers;

namespace SchoolApp.RestService
{
    class SecurityService : ISecurityService
    {
        private readonly IRestServiceClient _ExchangeService;
        private readonly ISession _Session;
        private string GetBaseResource() => "api/Security";

        public SecurityService(IRestServiceClient exchangeService, ISession session)
        {
            _ExchangeService = exchangeService;
            _Session = session;
        }

        /// <summary>
        /// The device ID is null when the session has no OneSignal data, and it is sent as is;
        /// ignoreConnectionCheck is passed straight to the client.
        /// </summary>
        public async Task<ClientSignInResponse> SignIn(UserLoginModel loginModel, bool ignoreConnectionCheck ,int? locationID = null)
        {
            var osDeviceId = GetDeviceId();
            var locale = ResourceStrings.Culture.TwoLetterISOLanguageName;
            var platform = DeviceInfo.Platform.ToString();
            var appVersion = App.AppVersion;
            var appID = SchoolHelper.AppId;
            var loginViewModel = new UserSignInModel
            {
                OSDeviceId = osDeviceId,
                Locale = locale,
                Platform = platform,
                AppVersion = appVersion,
                LoginModel = loginModel,
                LocationID = locationID,
                AppID = appID,
            };
            // Callers never see this raw result; HandleSignInResult reduces it to success, message
            // and connection state.
            var signInResult = await _ExchangeService.Post<ApiResult<SignInResponse>>($"{GetBaseResource()}/SignIn", loginViewModel, ConnectionMissingAction.InternetConnectionPage, ignoreConnectionCheck, 3);


            return HandleSignInResult(signInResult);
        }

        public async Task<ExchangeResult<VerifyUserResultModel>> VerifyUser(VerifyUserRequestModel model)
        {
            var response = await _ExchangeService.Post<VerifyUserResultModel>($"{GetBaseResource()}/VerifyUser", model, ConnectionMissingAction.InternetConnectionPage, false, 3);
            return response;
        }
        public async Task<ExchangeResult<ForgotPasswordResultModel>> ForgotPassword(ForgotPasswordRequestModel model) 
        {
            var response = await _ExchangeService.Post<ForgotPasswordResultModel>($"{GetBaseResource()}/ForgotPassword", model, ConnectionMissingAction.ConnectionMessage, false, 1);
            return response;
        }
        public async Task<bool> SignOut(bool unregisterDevice = true)
        {
            // When unregisterDevice is false, a null ID is sent, so the request names no device.
            string registerDeviceID = unregisterDevice ? GetDeviceId() : null;
            var response = await _ExchangeService.PostAsParams<bool>($"{GetBaseResource()}/SignOutOS",  new {registerDeviceID}, ConnectionMissingAction.ConnectionMessage, false, 3);
            return true;
        }
        public async Task<bool> DeactivateUser()
        {
            // The response can be null or have no HTTP response, and both cases fall through to
            // false.
            var response = await _ExchangeService.PostAsParams<bool>($"{GetBaseResource()}/DeactivateUser", new { }, ConnectionMissingAction.ConnectionMessage, false, 3);
            // Returns true only when the call succeeded and the server confirmed deactivation.
            return response?.Response?.IsSuccessStatusCode == true && response.Content;
        }

        public async Task<ExchangeResult<ApiResult<UserSaveResult>>> CreateUserWithSecurity(UserSaveModel model)
        {
            var response = await _ExchangeService.Post<ApiResult<UserSaveResult>>($"{GetBaseResource()}/CreateUserWithSecurity", model, ConnectionMissingAction.InternetConnectionPage, false, 1);
            return response;
        }

        /// <summary>
        /// The checks run in order: a failed HTTP response that carries an exception, then a 408
        /// status, then any other failure status. All three set ConnectionError. A null result or a
        /// null Response skips these checks and goes to the content check. For example, a 500
        /// response with no exception gives Message "Not OK".
        /// </summary>
        private ClientSignInResponse HandleSignInResult(ExchangeResult<ApiResult<SignInResponse>> result)
        {
            if(result?.Response != null && !result.Response.IsSuccessStatusCode)
            {
                if (result.Exception != null)
                {
                    System.Diagnostics.Debugger.Break();
                    return new ClientSignInResponse
                    {
                        Success = false,
                        Message = "Timeout",
                        ConnectionError = true,
                    };
                }

                if(result.Response.StatusCode == HttpStatusCode.RequestTimeout)
                {
                    return new ClientSignInResponse
                    {
                        Success = false,
                        Message = "Timeout",
                        ConnectionError = true,
                    };
                }

                return new ClientSignInResponse
                {
                    Success = false,
                    Message = "Not OK",
                    ConnectionError = true,
                };
            }

            // This point is reached on success or when there is no HTTP response. Missing content
            // still counts as a connection error with no message, while a present result keeps
            // ConnectionError false through FromSignInResponse.
            var res = result?.Content?.Result;
            if (res == null)
                return new ClientSignInResponse { Success = false, Message = null, ConnectionError = true };
            return ClientSignInResponse.FromSignInResponse(res);
        }

        private string GetDeviceId()
        {
            return _Session.OneSignal?.UserID;
        }
    }
    /// <summary>
    /// This is the sign-in result the app works with: the server's SignInResponse plus a flag that
    /// is set when the failure came from the connection or an empty reply rather than from the
    /// server's answer.
    /// </summary>
    public class ClientSignInResponse : SignInResponse
    {
        public bool ConnectionError { get; set; }

        /// <summary>
        /// Copies Message, Success and UserId; ConnectionError keeps its default of false.
        /// </summary>
        public static ClientSignInResponse FromSignInResponse(SignInResponse response)
        {
            return new ClientSignInResponse
            {

                Message = response.Message,
                Success = response.Success,
                UserId = response.UserId,
            };
        }
    }
}
