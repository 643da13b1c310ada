/*
 * Wraps the base HTTP verbs so that, after each exchange, cookies returned by the server are
 * scanned and the identity and culture cookies are kept. Requests go through the base class first,
 * then HandleFormsAuthentication updates TokenCookie and CultureCookie, which SignOut clears for
 * the token.
 */
using System.Net;
using SchoolApp.Base.Helpers;

namespace SchoolApp.Base.RestService;

public abstract class FormsAuthenticationExchangeService : BaseExchangeService, SchoolApp.Base.RestService.IFormsAuthenticationExchangeService
{
    public FormsAuthenticationExchangeService(string restServerURL) : base(restServerURL)
    {
    }

    public override async Task<ExchangeResult<T>> Get<T>(string resource, object? data, ConnectionMissingAction connectionMissingAction, bool ignoreConnectionCheck = false, int retryCount = 1)
    {
        var result = await base.Get<T>(resource, data, connectionMissingAction, ignoreConnectionCheck, retryCount);
        // Runs after every completed Get, including ones that return no content, using whatever
        // cookies the result carries.
        HandleFormsAuthentication(result.Cookies);
        return result;
    }

    public override async Task<ExchangeResult<T>> Post<T>(string resource, object? data, ConnectionMissingAction connectionMissingAction, bool ignoreConnectionCheck = false, int retryCount = 1)
    {
        var result = await base.Post<T>(resource, data, connectionMissingAction, ignoreConnectionCheck, retryCount);
        HandleFormsAuthentication(result.Cookies);
        return result;
    }

    public override async Task<ExchangeResult<T>> PostAsParams<T>(string resource, object? data, ConnectionMissingAction connectionMissingAction, bool ignoreConnectionCheck = false, int retryCount = 1)
    {
        var result = await base.PostAsParams<T>(resource, data, connectionMissingAction, ignoreConnectionCheck, retryCount);
        HandleFormsAuthentication(result.Cookies);
        return result;
    }

    /// <summary>
    /// Clears only the stored login; the cookie already held by this client's container is still
    /// sent until the server drops it.
    /// </summary>
    public void SignOut()
    {
        TokenCookie = null;
    }

    /// <summary>
    /// Scans every cookie; a name that matches neither leaves both stored cookies unchanged, and
    /// when one name appears several times the last one wins.
    /// </summary>
    private void HandleFormsAuthentication(IList<Cookie> cookies)
    {
        foreach (var cookie in cookies)
        {
            // The stored token is replaced only when the response carries this cookie, so a
            // response without it keeps the previous login.
            if (cookie.Name == ".AspNetCore.Identity.Application")
                TokenCookie = cookie;

            if (cookie.Name == ".AspNetCore.Culture")
                CultureCookie = cookie;
        }
    }
}
