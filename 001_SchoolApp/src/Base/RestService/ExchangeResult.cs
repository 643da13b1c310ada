/*
 * Carries the outcome of one HTTP exchange: the request, response, cookies and any exception, with
 * the generic subclass adding the deserialized content.
 */
using System.Net;
using System.Net.Http;

namespace SchoolApp.Base.RestService;

public class ExchangeResult
{
    public HttpRequestMessage Request { get; set; }

    public HttpResponseMessage Response { get; set; }

    public List<Cookie> Cookies { get; set; }

    public Exception Exception { get; set; }
}

public class ExchangeResult<T> : ExchangeResult
{
    public T? Content { get; set; }

    public ExchangeResult(T? result, HttpRequestMessage request, HttpResponseMessage response, List<Cookie>? cookies = null, Exception? exception = null)
    {
        Content = result;
        Request = request;
        Response = response;
        // A null cookie list becomes an empty one, so callers such as the cookie scan after each
        // request can iterate without a null check.
        if (cookies == null)
            Cookies = new List<Cookie>();
        else
            Cookies = cookies;
        Exception = exception;
    }
}
