/*
 * Wraps Get, Post and PostAsParams of the base service so that, after each call returns, the
 * result's cookies are scanned for the ASP.NET Core identity and culture cookies. A matching
 * identity cookie is stored in FormsAuthentication and a culture cookie in CultureCookie, which
 * lives in the secure cache and is added to later requests. SignOut clears FormsAuthentication.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Collections.Generic;
using SchoolApp.Base.Localization;

namespace SchoolApp.Base.RestService
{
    public abstract class FormsAuthenticationExchangeService : BaseExchangeService, IFormsAuthenticationExchangeService
    {
        public FormsAuthenticationExchangeService(ICurrentLocaleProvider localizationService, string restServerURL) : base(localizationService, restServerURL)
        {

        }

        /// <summary>
        /// Cookies are handled only after the base call completes, whether it succeeded or failed.
        /// </summary>
        public override async Task<ExchangeResult<T>> Get<T>(string resource, object data = null, TimeSpan? timeoutOverride = null, System.Globalization.CultureInfo requestedCulture = null, int maxRetries = 3)
        {
            var result = await base.Get<T>(resource, data, timeoutOverride, requestedCulture, maxRetries);

            HandleFormsAuthentication(result.Cookies);

            return result;
        }

        public override async Task<ExchangeResult<T>> Post<T>(string resource, object data, TimeSpan? timeoutOverride, System.Globalization.CultureInfo requestedCulture = null, int maxRetries = 3)
        {
            var result = await base.Post<T>(resource, data, timeoutOverride, requestedCulture, maxRetries);

            HandleFormsAuthentication(result.Cookies);

            return result;
        }

        public override async Task<ExchangeResult<T>> PostAsParams<T>(string resource, object data, TimeSpan? timeoutOverride = null, System.Globalization.CultureInfo requestedCulture = null, int maxRetries = 3)
        {
            var result = await base.PostAsParams<T>(resource, data, timeoutOverride, requestedCulture, maxRetries);

            HandleFormsAuthentication(result.Cookies);

            return result;
        }

        /// <summary>
        /// The list comes from the cookie container, not only from the response, so a cookie
        /// already held is stored again. If a name appears more than once, the last match wins.
        /// </summary>
        private void HandleFormsAuthentication(IList<Cookie> cookies)
        {
            foreach(var cookie in cookies)
            {
                if(cookie.Name == ".AspNetCore.Identity.Application")
                {
                    FormsAuthentication = cookie;
                }

                if (cookie.Name == ".AspNetCore.Culture")
                {
                    CultureCookie = cookie;
                }
            }
        }

        /// <summary>
        /// Only FormsAuthentication is cleared; the culture and school cookies are left as they
        /// are.
        /// </summary>
        public void SignOut()
        {
            FormsAuthentication = null;
        }
    }
}
