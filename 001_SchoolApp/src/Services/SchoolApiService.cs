/*
 * Checks whether a school base URL answers HTTP by trying health.php, then the root, then
 * index.php in turn. It uses the injected client, or a default one with a 15 second timeout.
 */
using System.Net.Http.Json;

namespace SchoolApp.Services;

public class SchoolApiService
{
    private readonly HttpClient _http;

    public SchoolApiService(HttpClient? http = null)
    {
        _http = http ?? new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
    }

    /// <summary>
    /// Simple reachability probe for token-resolved school URL.
    /// Treats any HTTP response from the server as reachable.
    /// </summary>
    public async Task<(bool Ok, string? Error)> PingAsync(string baseUrl)
    {
        if (string.IsNullOrWhiteSpace(baseUrl))
            return (false, "Token did not return a valid school URL.");

        var u = baseUrl.Trim().TrimEnd('/');
        var urls = new[]
        {
            $"{u}/health.php",
            $"{u}/",
            $"{u}/index.php",
        };

        foreach (var url in urls)
        {
            try
            {
                using var req = new HttpRequestMessage(HttpMethod.Get, url);
                using var res = await _http.SendAsync(req).ConfigureAwait(false);
                // Any status below 500 counts as reachable, so a 404 on health.php still succeeds,
                // while a 503 or an exception moves on to the next candidate.
                if ((int)res.StatusCode < 500)
                    return (true, null);
            }
            catch
            {
                // try next candidate URL
            }
        }

        return (false, "Could not reach school web server.");
    }
}
