using System.Net;
using System.Net.Http;

namespace SchoolApp.Base.RestService;

public class ExchangeResult<T> : ExchangeResult
{
    public T? Content { get; set; }

    public ExchangeResult(T? result, HttpRequestMessage request, HttpResponseMessage response, List<Cookie>? cookies = null, Exception? exception = null)
    {
        Content = result;
        Request = request;
        Response = response;
        // A null cookie list is replaced by an empty one, so callers can always enumerate Cookies
        // without a null check.
        if (cookies == null)
            Cookies = new List<Cookie>();
        else
            Cookies = cookies;
        Exception = exception;
    }
}
