/*
 * Runs SQL remotely by posting each statement and its parameters as JSON to the relay's /query.php
 * endpoint, then turns the JSON reply into a DataTable, a row count, a scalar or a new identity
 * value. Every public query method goes through SendAsync. SendAsync first calls InitializeAsync,
 * which loads the base URL and SQL Server login details from SecureStorage once and caches them in
 * fields. Those details travel as X-DB-* headers on each request, and parameters pass through
 * NormaliseParams before serialisation. Reset clears the cache so the next call reloads it, and
 * failures surface as InvalidOperationException.
 */
using System.Collections.Concurrent;
using System.Data;
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.Maui.Storage;

namespace SchoolApp.Services
{
    /// <summary>
    /// Forwards SQL and parameters to an HTTPS relay (QueryAsync / ExecuteAsync /
    /// ExecuteScalarAsync / InsertAndGetIdAsync). The relay runs them against
    /// SQL Server and returns the results as JSON.
    /// </summary>
    public class DatabaseService
    {
        /// <summary>
        /// Sent to the relay in the X-API-Key header.
        /// </summary>
        private const string ApiKey = "YOUR_API_KEY";
        private readonly HttpClient _http;
        /// <summary>
        /// Set only when a non-blank base URL was loaded, so while no URL is stored every call
        /// reads SecureStorage again.
        /// </summary>
        private bool _initialized;

        /// <summary>
        /// Returns the relay base URL, not an SQL connection string; it stays empty until
        /// InitializeAsync has run.
        /// </summary>
        public string ConnectionString => _baseUrl;

        /// <summary>
        /// Single-slot semaphore that serialises InitializeAsync, so concurrent first calls load
        /// settings one at a time.
        /// </summary>
        private readonly SemaphoreSlim _initLock = new(1, 1);
        /// <summary>
        /// Trimmed and stripped of trailing slashes so SendAsync can append "/query.php" directly;
        /// a stored value ending in "/api/ " becomes ".../api".
        /// </summary>
        private string _baseUrl = string.Empty;

        /// <summary>
        /// Connection details forwarded by AttachDbHeaders; only the password is kept untrimmed.
        /// </summary>
        private string _dbServer = string.Empty;
        private string _dbDatabase = string.Empty;
        private string _dbUsername = string.Empty;
        private string _dbPassword = string.Empty;

    /// <summary>
    /// An injected HttpClient is used as is, without the handler, timeout or default headers set
    /// below.
    /// </summary>
    public DatabaseService(HttpClient? http = null) {
            if (http != null) { _http = http; return; }

            // Explicit handler with HTTP/1.1 only.
            var handler = new HttpClientHandler {
                AutomaticDecompression = DecompressionMethods.All,
                UseCookies = false,
            };
            // 60-second timeout per request; HTTP/1.1 is requested and lower versions are allowed.
            _http = new HttpClient(handler) {
                Timeout = TimeSpan.FromSeconds(60),
                DefaultRequestVersion = System.Net.HttpVersion.Version11,
                DefaultVersionPolicy  = HttpVersionPolicy.RequestVersionOrLower,
            };
            // Force HTTP/1.1 close-after-request so a wedged TLS keep-alive
            // socket can't poison subsequent requests.
            _http.DefaultRequestHeaders.ConnectionClose = true;
            // Disables Expect: 100-continue, so POST bodies are sent without waiting for an
            // interim response.
            _http.DefaultRequestHeaders.ExpectContinue  = false;
            _http.DefaultRequestHeaders.Add("X-API-Key", ApiKey);
            _http.DefaultRequestHeaders.Accept.Add(
                new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
        }

        // Lazily built from SecureStorage on first use.
        public async Task InitializeAsync(bool force = false) {
            // Fast path without the lock. The check is repeated inside the lock because another
            // caller may have finished loading while this one waited. force=true always reloads.
            if (_initialized && !force) return;
            await _initLock.WaitAsync().ConfigureAwait(false);
            try {
                if (_initialized && !force) return;

                var baseUrl = await SecureStorage.Default.GetAsync("base_url");
                _baseUrl = (baseUrl ?? string.Empty).Trim().TrimEnd('/');

                var server   = await SecureStorage.Default.GetAsync("db_server");
                var database = await SecureStorage.Default.GetAsync("db_database");
                var username = await SecureStorage.Default.GetAsync("db_username");
                var password = await SecureStorage.Default.GetAsync("db_password");

                _dbServer   = (server   ?? string.Empty).Trim();
                _dbDatabase = (database ?? string.Empty).Trim();
                _dbUsername = (username ?? string.Empty).Trim();
                // The password is not trimmed, so leading or trailing spaces reach the relay
                // unchanged.
                _dbPassword = password ?? string.Empty;

                // Only the base URL decides success; blank DB fields still count as initialized,
                // and their headers are simply left out.
                _initialized = !string.IsNullOrWhiteSpace(_baseUrl);
            } finally {
                _initLock.Release();
            }
        }

        /// <summary>
        /// Ignores its arguments and always returns false with a fixed message; nothing is sent.
        /// </summary>
        public Task<(bool ok, string message)> TestConnectionAsync(
            string server, string database, string user, string password)
        {
            // With the relay the app never connects to the server directly, so this
            // method is retained only for signature stability.
            return Task.FromResult((false, "Direct SQL disabled; using API relay."));
        }

        /// <summary>
        /// Clears only the in-memory cache, not SecureStorage, so the next call reads the stored
        /// values again.
        /// </summary>
        public void Reset() {
            _initialized = false;
            _baseUrl     = string.Empty;
            _dbServer    = string.Empty;
            _dbDatabase  = string.Empty;
            _dbUsername  = string.Empty;
            _dbPassword  = string.Empty;
        }

        // ---- Public API ----

        public async Task<DataTable> QueryAsync(string sql, IDictionary<string, object>? parameters = null) {
            // Every column is typed string because the relay sends each cell as a string or null.
            // Blank column names become colN from the current column count, so an empty third name
            // becomes "col2".
            var j = await SendAsync<QueryResponse>("query", sql, parameters).ConfigureAwait(false);
            var dt = new DataTable();
            // A reply without columns yields an empty table with no schema, even if rows were
            // sent.
            if (j.Columns == null) return dt;
            foreach (var name in j.Columns)
                dt.Columns.Add(string.IsNullOrEmpty(name) ? $"col{dt.Columns.Count}" : name, typeof(string));
            if (j.Rows == null) return dt;
            foreach (var raw in j.Rows) {
                var row = dt.NewRow();
                // Cells beyond the column count are dropped, and missing cells stay DBNull. With
                // three columns and a two-cell row, the third column is DBNull.
                for (int i = 0; i < dt.Columns.Count && i < raw.Count; i++)
                    row[i] = raw[i] ?? (object)System.DBNull.Value;
                dt.Rows.Add(row);
            }
            return dt;
        }

        public async Task<int> ExecuteAsync(string sql, IDictionary<string, object>? parameters = null) {
            var j = await SendAsync<ExecuteResponse>("execute", sql, parameters).ConfigureAwait(false);
            // Falls back to 0 if the reply omits rowsAffected.
            return j.RowsAffected;
        }

        public async Task<object?> ExecuteScalarAsync(string sql, IDictionary<string, object>? parameters = null) {
            var j = await SendAsync<ScalarResponse>("scalar", sql, parameters).ConfigureAwait(false);
            // The value arrives as a string or null, so callers must convert it to the type they
            // expect.
            return j.Value;
        }

        public async Task<long> InsertAndGetIdAsync(string sql, IDictionary<string, object>? parameters = null) {
            // Trailing whitespace and semicolons are removed so the identity query joins the same
            // batch. For example, "INSERT ...; " becomes "INSERT ...; SELECT CAST(SCOPE_IDENTITY()
            // AS bigint);", and SCOPE_IDENTITY then sees the insert.
            var trimmed = sql.TrimEnd().TrimEnd(';');
            var wrapped = trimmed + "; SELECT CAST(SCOPE_IDENTITY() AS bigint);";
            var j = await SendAsync<InsertIdResponse>("insertId", wrapped, parameters).ConfigureAwait(false);
            return j.Id;
        }

        // ---- Core send ----

        private async Task<T> SendAsync<T>(string op, string sql, IDictionary<string, object>? parameters)
            where T : class, ISuccessFlag
        {
            // After the first successful load this is only a flag check.
            await InitializeAsync().ConfigureAwait(false);
            if (string.IsNullOrWhiteSpace(_baseUrl))
                throw new InvalidOperationException("Base URL is not configured. Please reset token.");

            // All operations post to one endpoint, and op tells the relay which reply shape to
            // produce.
            var url = _baseUrl + "/query.php";
            var payload = new RelayRequest {
                Op     = op,
                Sql    = sql,
                Params = NormaliseParams(parameters),
            };
            var json = JsonSerializer.Serialize(payload, RelayJsonOptions);
            using var content = new StringContent(json, Encoding.UTF8, "application/json");

            using var req = new HttpRequestMessage(HttpMethod.Post, url) {
                Content        = content,
                Version        = System.Net.HttpVersion.Version11,
                VersionPolicy  = HttpVersionPolicy.RequestVersionOrLower,
            };
            // Repeated per request so these settings and the API key also apply when an injected
            // HttpClient lacks them.
            req.Headers.ConnectionClose = true;
            req.Headers.ExpectContinue = false;
            req.Headers.TryAddWithoutValidation("X-API-Key", ApiKey);
            AttachDbHeaders(req);

            using var res = await _http.SendAsync(req).ConfigureAwait(false);
            // The body is read before the status check so error replies can be quoted in the
            // exception.
            var body = await res.Content.ReadAsStringAsync().ConfigureAwait(false);

            // Non-2xx: the body may not deserialize as T. Surface it clearly instead.
            if (!res.IsSuccessStatusCode)
            {
                string? hint = null;
                // Prefers the relay's JSON "error" field. Otherwise the raw body is used, cut to
                // 220 characters plus "...", so a 500-character HTML page shows only its first 220
                // characters.
                try { hint = JsonSerializer.Deserialize<ErrorOnly>(body, RelayJsonOptions)?.Error; }
                catch { /* non-JSON error body is expected in several failure modes */ }
                var safeBody = (body?.Trim() ?? string.Empty);
                if (safeBody.Length > 220) safeBody = safeBody.Substring(0, 220) + "...";
                throw new InvalidOperationException(
                    !string.IsNullOrWhiteSpace(hint)
                        ? $"DB relay error (HTTP {(int)res.StatusCode}): {hint}"
                        : $"DB relay error (HTTP {(int)res.StatusCode}): {safeBody}");
            }

            // Deserialize safely so a stray PHP warning/notice (HTML, plain
            // text) doesn't crash the page with a cryptic JSON parse error.
            T? parsed;
            try {
                // Web defaults with case-insensitive names, so "Success" and "success" both bind.
                parsed = JsonSerializer.Deserialize<T>(body, RelayJsonOptions);
            } catch (Exception jsonEx) {
                var safeBody = (body?.Trim() ?? string.Empty);
                if (safeBody.Length > 220) safeBody = safeBody.Substring(0, 220) + "...";
                throw new InvalidOperationException("DB relay returned non-JSON: " + safeBody, jsonEx);
            }

            // A body of literal JSON null deserialises to null.
            if (parsed == null)
                throw new InvalidOperationException("DB relay returned an empty response.");
            // A 2xx reply still fails when success is false or missing, because a missing flag
            // defaults to false; the relay's error text is used when present.
            if (!parsed.Success)
                throw new InvalidOperationException(parsed.Error ?? "DB relay reported failure.");
            return parsed;
        }

        /// <summary>
        /// Passes the stored SQL connection details to the relay as URL-encoded
        /// X-DB-* headers; empty values are left out.
        /// </summary>
        private void AttachDbHeaders(HttpRequestMessage req) {
            // EscapeDataString percent-encodes each value (a space becomes %20), so characters not
            // allowed in headers arrive encoded and the relay must decode them.
            if (!string.IsNullOrWhiteSpace(_dbServer))
                req.Headers.TryAddWithoutValidation("X-DB-Server", System.Uri.EscapeDataString(_dbServer));
            if (!string.IsNullOrWhiteSpace(_dbDatabase))
                req.Headers.TryAddWithoutValidation("X-DB-Database", System.Uri.EscapeDataString(_dbDatabase));
            if (!string.IsNullOrWhiteSpace(_dbUsername))
                req.Headers.TryAddWithoutValidation(
                    "X-DB-User", Uri.EscapeDataString(_dbUsername));
            if (!string.IsNullOrWhiteSpace(_dbPassword))
                req.Headers.TryAddWithoutValidation(
                    "X-DB-Password", Uri.EscapeDataString(_dbPassword));
        }

        // Strips a leading '@' from each key and converts values to JSON-friendly
        // forms. Null values keep their key and are sent as JSON null.
        private static Dictionary<string, object> NormaliseParams(IDictionary<string, object>? parameters) {
            // Null input gives an empty dictionary, which serialises as {} rather than null.
            var dict = new Dictionary<string, object>();
            if (parameters == null) return dict;
            foreach (var kv in parameters) {
                // "@id" and "id" both map to "id"; if both are supplied, the one enumerated later
                // overwrites the other.
                var key = kv.Key.StartsWith("@") ? kv.Key.Substring(1) : kv.Key;
                object? val = kv.Value;
                switch (val)
                {
                    case null:
                        // null! stores a real null despite the non-nullable value type; with
                        // DefaultIgnoreCondition.Never it is written as JSON null.
                        dict[key] = null!;
                        break;
                    case DateTime dt:
                        // Formatted with millisecond precision and no offset; the DateTime Kind is
                        // ignored, so local and UTC values are sent unchanged.
                        dict[key] = dt.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
                        break;
                    case DateTimeOffset dto:
                        // Converted to UTC first, so the offset is applied rather than dropped.
                        dict[key] = dto.UtcDateTime.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
                        break;
                    case bool b:
                        // Sent as 1 or 0 rather than JSON true or false.
                        dict[key] = b ? 1 : 0;
                        break;
                    case Guid g:
                        dict[key] = g.ToString();
                        break;
                    case byte[] bytes:
                        // Binary data travels as a base64 string.
                        dict[key] = Convert.ToBase64String(bytes);
                        break;
                    case decimal m:
                        // Invariant culture keeps "." as the separator whatever the device
                        // culture; decimals go as strings so their precision is not narrowed to a
                        // JSON number.
                        dict[key] = m.ToString(CultureInfo.InvariantCulture);
                        break;
                    case double d:
                        dict[key] = d.ToString(CultureInfo.InvariantCulture);
                        break;
                    case float f:
                        dict[key] = f.ToString(CultureInfo.InvariantCulture);
                        break;
                    default:
                        // Other types, such as int, long and string, are serialised by
                        // System.Text.Json as they are.
                        dict[key] = val;
                        break;
                }
            }
            return dict;
        }

        // ---- Wire types ----

        private static readonly JsonSerializerOptions RelayJsonOptions = new(JsonSerializerDefaults.Web) {
            PropertyNameCaseInsensitive = true,
            DefaultIgnoreCondition      = JsonIgnoreCondition.Never,
        };

        /// <summary>
        /// Serialises to {"op":..., "sql":..., "params":{...}}.
        /// </summary>
        private sealed class RelayRequest {
            [JsonPropertyName("op")]    public string Op { get; set; } = "query";
            [JsonPropertyName("sql")]   public string Sql { get; set; } = string.Empty;
            [JsonPropertyName("params")]public Dictionary<string, object> Params { get; set; } = new();
        }

        private sealed class QueryResponse : ISuccessFlag {
            [JsonPropertyName("success")] public bool Success { get; set; }
            [JsonPropertyName("error")]   public string? Error { get; set; }
            [JsonPropertyName("columns")] public List<string>? Columns { get; set; }
            /// <summary>
            /// Each row is a positional list of nullable strings matched to Columns by index.
            /// </summary>
            [JsonPropertyName("rows")]    public List<List<string?>>? Rows { get; set; }
        }
        private sealed class ExecuteResponse : ISuccessFlag {
            [JsonPropertyName("success")]       public bool Success { get; set; }
            [JsonPropertyName("error")]         public string? Error { get; set; }
            [JsonPropertyName("rowsAffected")]  public int RowsAffected { get; set; }
        }
        private sealed class ScalarResponse : ISuccessFlag {
            [JsonPropertyName("success")] public bool Success { get; set; }
            [JsonPropertyName("error")]   public string? Error { get; set; }
            [JsonPropertyName("value")]   public string? Value { get; set; }
        }
        private sealed class InsertIdResponse : ISuccessFlag {
            [JsonPropertyName("success")] public bool Success { get; set; }
            [JsonPropertyName("error")]   public string? Error { get; set; }
            [JsonPropertyName("id")]      public long Id { get; set; }
        }
        private sealed class ErrorOnly {
            [JsonPropertyName("error")]  public string? Error { get; set; }
        }
        /// <summary>
        /// Lets SendAsync check Success and Error in the same way for every reply type.
        /// </summary>
        private interface ISuccessFlag { bool Success { get; } string? Error { get; } }
    }
}
