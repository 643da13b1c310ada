/*
 * Get, Post and PostAsParams share one parameter shape. Each takes a resource, an optional
 * payload, an optional timeout override, an optional culture and a retry limit that defaults to 3,
 * and each returns an ExchangeResult of T.
 */
using SchoolApp.Base.Session;
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace SchoolApp.Base.RestService
{
    public interface IExchangeService
    {
        Task<ExchangeResult<T>> Get<T>(string resource, object data = null, TimeSpan? timeoutOverride = null, CultureInfo requestedCulture = null, int maxRetries = 3);
        Task<ExchangeResult<T>> Post<T>(string resource, object data = null, TimeSpan? timeoutOverride = null, CultureInfo requestedCulture = null, int maxRetries = 3);
        /// <summary>
        /// Same signature as Post; only the method name differs.
        /// </summary>
        Task<ExchangeResult<T>> PostAsParams<T>(string resource, object data = null, TimeSpan? timeoutOverride = null, CultureInfo requestedCulture = null, int maxRetries = 3);
    }
}
