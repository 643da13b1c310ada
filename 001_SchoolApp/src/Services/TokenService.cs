/*
 * Resolves a user-entered token into a school base URL and database connection details by fetching
 * a pipe-delimited text response over HTTP, then stores them on the device. ResolveAsync validates
 * and parses that response and reports every failure, including network exceptions, as a failed
 * TokenResolveResult instead of throwing. PersistAsync is static and separate from resolving, so
 * the caller chooses when to save; it writes the token and five fields under fixed SecureStorage
 * keys.
 */
using System.Threading.Tasks;
using Microsoft.Maui.Storage;

namespace SchoolApp.Services
{
    /// <summary>
    /// Calls the token-resolver API and persists the result to SecureStorage.
    /// </summary>
    public class TokenService
    {
        private readonly System.Net.Http.HttpClient _http;
        private const string ResolverEndpoint = "https://resolver.example/app/index.php?a=a&token=";

        /// <summary>
        /// Without a supplied client, a new one with a 20-second timeout is created; a timeout
        /// throws and is caught in ResolveAsync like any other failure.
        /// </summary>
        public TokenService(System.Net.Http.HttpClient http = null)
        {
            _http = http ?? new System.Net.Http.HttpClient { Timeout = System.TimeSpan.FromSeconds(20) };
        }

        public async System.Threading.Tasks.Task<TokenResolveResult> ResolveAsync(string token)
        {
            if (string.IsNullOrWhiteSpace(token))
                return TokenResolveResult.Fail("Please enter a token.");

            try
            {
                // The token is trimmed and percent-escaped before being appended, so characters
                // such as '&' or spaces stay inside the token query value.
                var url = $"{ResolverEndpoint}{System.Uri.EscapeDataString(token.Trim())}";
                var raw = await _http.GetStringAsync(url).ConfigureAwait(false);

                if (string.IsNullOrWhiteSpace(raw))
                    return TokenResolveResult.Fail("Server returned an empty response.");

                // Format: baseurl|dbserver|database|username|password
                var parts = raw.Trim().Split('|');
                // Segments beyond the fifth are ignored, so "a|b|c|d|e|f" gives password "e",
                // while "a|b|c" fails here.
                if (parts.Length < 5)
                    return TokenResolveResult.Fail("Invalid token or response format.");

                var baseUrl  = parts[0].Trim();
                var server   = parts[1].Trim();
                var database = parts[2].Trim();
                var username = parts[3].Trim();
                var password = parts[4].Trim();

                // Username and password may be empty; only the URL, server and database are
                // required.
                if (string.IsNullOrWhiteSpace(baseUrl))
                    return TokenResolveResult.Fail("Token did not return a valid school URL.");
                if (string.IsNullOrWhiteSpace(server) || string.IsNullOrWhiteSpace(database))
                    return TokenResolveResult.Fail("Token did not return a valid database.");

                return new TokenResolveResult(true, baseUrl, server, database, username, password);
            }
            catch (System.Exception ex)
            {
                return TokenResolveResult.Fail($"Could not reach token server: {ex.Message}");
            }
        }

        /// <summary>Save the verified credentials to device SecureStorage.</summary>
        public static async System.Threading.Tasks.Task PersistAsync(string token, TokenResolveResult result)
        {
            await SecureStorage.Default.SetAsync("app_token",    token);
            // Null fields are stored as empty strings.
            await SecureStorage.Default.SetAsync("base_url",     result.BaseUrl  ?? "");
            await SecureStorage.Default.SetAsync("db_server",    result.Server   ?? "");
            await SecureStorage.Default.SetAsync("db_database",  result.Database ?? "");
            await SecureStorage.Default.SetAsync("db_username",  result.Username ?? "");
            await SecureStorage.Default.SetAsync("db_password",  result.Password ?? "");
        }
    }
}
