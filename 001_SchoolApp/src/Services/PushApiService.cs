/*
 * Builds a push request addressed either to class/section targets or to account ids, and posts it
 * as JSON to push.php under the school base URL held by SessionService. Each public send method
 * normalises its targets, wraps them in the private PushRequest, TargetEnvelope and ClassTarget
 * shapes, and hands off to SendAsync. SendAsync checks the request, serialises it, adds the API
 * key and the DB headers read from SecureStorage, then posts it. Errors are never thrown to the
 * caller; every outcome comes back as an (Ok, Error) tuple.
 */
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.Maui.Storage;

namespace SchoolApp.Services;

/// <summary>
/// Sends push notifications via <c>push.php</c> (always uses the API key, DB headers from SecureStorage).
/// An <see cref="HttpClient"/> may be injected; otherwise a dedicated handler is used (decompression, no keep-alive).
/// </summary>
public class PushApiService
{
    private const string ApiKey = "YOUR_PUSH_API_KEY";

    /// <summary>
    /// Web defaults plus WhenWritingNull leave a null list or a null SectionId out of the JSON
    /// entirely, so an account-only request carries just "accountIds" and no "classes" key.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOpts = new(JsonSerializerDefaults.Web)
    {
        DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull
    };

    private readonly HttpClient _http;
    private readonly SessionService _session;

    /// <summary>
    /// A supplied HttpClient is used as is, with none of the defaults below applied, so SendAsync
    /// sets the important headers again on each request.
    /// </summary>
    public PushApiService(SessionService session, HttpClient? http = null)
    {
        _session = session;
        if (http is not null)
        {
            _http = http;
            return;
        }

        // Dedicated client: every request closes its connection instead of reusing a kept-alive socket.
        var handler = new HttpClientHandler
        {
            AutomaticDecompression = DecompressionMethods.All,
            UseCookies = false,
        };
        // Forces HTTP/1.1 (or lower), a 45 second timeout and no cookie handling; with
        // ExpectContinue off the body is sent at once instead of after a 100-continue reply.
        _http = new HttpClient(handler)
        {
            Timeout = TimeSpan.FromSeconds(45),
            DefaultRequestVersion = HttpVersion.Version11,
            DefaultVersionPolicy = HttpVersionPolicy.RequestVersionOrLower,
        };
        _http.DefaultRequestHeaders.ConnectionClose = true;
        _http.DefaultRequestHeaders.ExpectContinue = false;
        _http.DefaultRequestHeaders.Add("X-API-Key", ApiKey);
        _http.DefaultRequestHeaders.Accept.Add(
            new MediaTypeWithQualityHeaderValue("application/json"));
    }

    public Task<(bool Ok, string? Error)> SendToClassesAsync(
        IEnumerable<(long ClassId, long? SectionId)>? targets,
        string title,
        string body,
        string type,
        long? refId)
    {
        // A null target list becomes empty. SectionId values of zero or below become null and are
        // dropped from the JSON, so (4, 0) serialises as {classId:4} and (4, 2) as {classId:4,
        // sectionId:2}. Duplicates are kept.
        var list = (targets ?? Enumerable.Empty<(long, long?)>())
            .Select(t => new ClassTarget
            {
                ClassId = t.ClassId,
                SectionId = t.SectionId is > 0 ? t.SectionId : null
            })
            .ToList();

        var req = new PushRequest
        {
            Title = title,
            Body = body,
            Type = type,
            RefId = refId?.ToString() ?? string.Empty,
            Targets = new TargetEnvelope
            {
                Classes = list
            }
        };

        return SendAsync(req);
    }

    /// <summary>Targets one or more school user accounts (personal chat notifications).</summary>
    public Task<(bool Ok, string? Error)> SendToAccountsAsync(
        IEnumerable<long>? accountIds,
        string title,
        string body,
        string type,
        long? refId)
    {
        // Non-positive ids are dropped and repeats are collapsed: input [3, 0, 3, 7] yields [3,
        // 7].
        var ids = (accountIds ?? Enumerable.Empty<long>())
            .Where(a => a > 0)
            .Distinct()
            .ToList();

        var req = new PushRequest
        {
            Title = title,
            Body = body,
            Type = type,
            RefId = refId?.ToString() ?? string.Empty,
            Targets = new TargetEnvelope
            {
                AccountIds = ids
            }
        };

        return SendAsync(req);
    }

    private async Task<(bool Ok, string? Error)> SendAsync(PushRequest request)
    {
        // Checked first, so a session with no base URL reports failure without touching the
        // network.
        if (string.IsNullOrWhiteSpace(_session.BaseUrl))
            return (false, "Base URL not set; push skipped.");

        var hasClasses = request.Targets?.Classes is { Count: > 0 };
        var hasAccounts = request.Targets?.AccountIds is { Count: > 0 };
        // Having nothing to send counts as success, for example when every account id was filtered
        // out, and no request is made.
        if (!hasClasses && !hasAccounts)
            return (true, null);

        var url = $"{_session.BaseUrl.TrimEnd('/')}/push.php";

        var jsonBody = JsonSerializer.Serialize(request, JsonOpts);
        using var content = new StringContent(jsonBody, System.Text.Encoding.UTF8, "application/json");
        using var req = new HttpRequestMessage(HttpMethod.Post, url)
        {
            Content = content,
            Version = HttpVersion.Version11,
            VersionPolicy = HttpVersionPolicy.RequestVersionOrLower
        };
        // Repeated per request so that an injected client, which lacks the constructor defaults,
        // still closes the connection and sends the API key.
        req.Headers.ConnectionClose = true;
        req.Headers.ExpectContinue = false;
        req.Headers.TryAddWithoutValidation("X-API-Key", ApiKey);
        await AttachDbHeadersAsync(req).ConfigureAwait(false);

        try
        {
            using var res = await _http.SendAsync(req).ConfigureAwait(false);
            var raw = await res.Content.ReadAsStringAsync().ConfigureAwait(false);
            if (!res.IsSuccessStatusCode)
            {
                var excerpt = (raw ?? string.Empty).Trim();
                // Long error bodies are cut: a 300-character body keeps its first 220 characters
                // followed by "...".
                if (excerpt.Length > 220) excerpt = excerpt[..220] + "...";
                return (false, $"push.php HTTP {(int)res.StatusCode}: {excerpt}");
            }

            return (true, null);
        }
        catch (Exception ex)
        {
            // Any exception, including a timeout, is returned as its message rather than rethrown.
            return (false, ex.Message);
        }
    }

    /// <summary>
    /// Each of the four SecureStorage values becomes a header only when it is not blank, and it is
    /// percent-encoded, so "a b&amp;c" is sent as "a%20b%26c". A missing key simply leaves its
    /// header out.
    /// </summary>
    private static async Task AttachDbHeadersAsync(HttpRequestMessage req)
    {
        var server = await SecureStorage.Default.GetAsync("db_server").ConfigureAwait(false) ?? string.Empty;
        var database = await SecureStorage.Default.GetAsync("db_database").ConfigureAwait(false) ?? string.Empty;
        var user = await SecureStorage.Default.GetAsync("db_username").ConfigureAwait(false) ?? string.Empty;
        var password = await SecureStorage.Default.GetAsync("db_password").ConfigureAwait(false) ?? string.Empty;

        if (!string.IsNullOrWhiteSpace(server))
            req.Headers.TryAddWithoutValidation("X-DB-Server", Uri.EscapeDataString(server));
        if (!string.IsNullOrWhiteSpace(database))
            req.Headers.TryAddWithoutValidation("X-DB-Database", Uri.EscapeDataString(database));
        if (!string.IsNullOrWhiteSpace(user))
            req.Headers.TryAddWithoutValidation("X-DB-User", Uri.EscapeDataString(user));
        if (!string.IsNullOrWhiteSpace(password))
            req.Headers.TryAddWithoutValidation("X-DB-Password", Uri.EscapeDataString(password));
    }

    /// <summary>
    /// Wire shape of the push.php body; the property names are fixed by the attributes, not by the
    /// naming policy.
    /// </summary>
    private sealed class PushRequest
    {
        [System.Text.Json.Serialization.JsonPropertyName("targets")]
        public TargetEnvelope? Targets { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("title")]
        public string Title { get; set; } = string.Empty;

        [System.Text.Json.Serialization.JsonPropertyName("body")]
        public string Body { get; set; } = string.Empty;

        [System.Text.Json.Serialization.JsonPropertyName("type")]
        public string Type { get; set; } = string.Empty;

        [System.Text.Json.Serialization.JsonPropertyName("refId")]
        public string RefId { get; set; } = string.Empty;
    }

    private sealed class TargetEnvelope
    {
        [System.Text.Json.Serialization.JsonPropertyName("classes")]
        public List<ClassTarget>? Classes { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("accountIds")]
        public List<long>? AccountIds { get; set; }
    }

    private sealed class ClassTarget
    {
        [System.Text.Json.Serialization.JsonPropertyName("classId")]
        public long ClassId { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("sectionId")]
        public long? SectionId { get; set; }
    }
}
