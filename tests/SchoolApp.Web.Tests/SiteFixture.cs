using System.Diagnostics;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace SchoolApp.Web.Tests
{
    // Starts the site with 001_SchoolApp/Web/run-site.sh on a loopback port (SCHOOLAPP_WEB_PORT, default 18090),
    // or uses a running one named by SCHOOLAPP_WEB_URL; stops what it started.
    public sealed class SiteFixture : IDisposable
    {
        public string BaseUrl { get; }
        public const string AdminLoginCode = "DIR1.50001";
        public static readonly string AdminPassword = Environment.GetEnvironmentVariable("ADMIN_PASSWORD") ?? "Admin#1234";
        readonly string script, port;

        public SiteFixture()
        {
            BaseUrl = Environment.GetEnvironmentVariable("SCHOOLAPP_WEB_URL");
            if (!string.IsNullOrEmpty(BaseUrl))
                return;
            port = Environment.GetEnvironmentVariable("SCHOOLAPP_WEB_PORT") ?? "18090";
            script = typeof(SiteFixture).Assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyMetadataAttribute), false)
                .Cast<System.Reflection.AssemblyMetadataAttribute>().First(a => a.Key == "RunSite").Value;
            var (code, output, errors) = Run(script, port);
            if (code != 0)
                throw new InvalidOperationException("run-site.sh failed:\n" + output + errors);
            BaseUrl = "http://127.0.0.1:" + port;
        }

        static (int, string, string) Run(params string[] args)
        {
            var psi = new ProcessStartInfo("bash") { RedirectStandardOutput = true, RedirectStandardError = true };
            foreach (var a in args)
                psi.ArgumentList.Add(a);
            // the test host's MSBuild settings would steer the script's own dotnet build
            foreach (var key in psi.Environment.Keys.Where(k => k.StartsWith("MSBuild", StringComparison.OrdinalIgnoreCase) || k == "MSBUILD_EXE_PATH").ToList())
                psi.Environment.Remove(key);
            using var p = Process.Start(psi);
            var err = p.StandardError.ReadToEndAsync();
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return (p.ExitCode, output, err.Result);
        }

        // Runs run-site.sh again while the site runs (as a user starting it a second time); asserts it started.
        public void StartAgain()
        {
            if (script == null)
                return;
            var (code, output, errors) = Run(script, port);
            Assert.True(code == 0, "run-site.sh failed the second time:\n" + output + errors);
        }

        // Runs one query as the site's database user; returns the first column of the first row (or null).
        public static string Sql(string query)
        {
            var (code, output, errors) = Run("-c", "mysql -h127.0.0.1 -uschoolapp -pschoolapp schoolapp -N -B -e \"$0\"", query);
            Assert.True(code == 0, errors);
            string first = output.Split('\n')[0];
            return first.Length == 0 ? null : first.Split('\t')[0];
        }

        public void Dispose()
        {
            if (script != null)
                Run(script, "stop", port);
        }
    }

    [CollectionDefinition("site")]
    public class SiteCollection : ICollectionFixture<SiteFixture> { }

    // A browser in plain HTTP: keeps the session cookie, posts forms with their hidden fields (view state).
    public sealed class Browser
    {
        readonly HttpClient http;
        readonly string baseUrl;
        public HttpStatusCode Status { get; private set; }
        public string Location { get; private set; }
        public string Html { get; private set; }

        public Browser(SiteFixture site)
        {
            baseUrl = site.BaseUrl;
            http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = new CookieContainer() });
        }

        public Browser Get(string path)
        {
            return Send(new HttpRequestMessage(HttpMethod.Get, baseUrl + path));
        }

        // Opens the page, then submits its form with the given fields (a button's name and text among them).
        public Browser Submit(string path, params (string Name, string Value)[] fields)
        {
            return Post(path, Form(path, fields));
        }

        // As Submit, with a file in the form's file field (multipart/form-data, as a browser sends a form that has one).
        public Browser Upload(string path, (string Name, string FileName, byte[] Bytes) file, params (string Name, string Value)[] fields)
        {
            var content = new MultipartFormDataContent();
            foreach (var field in Form(path, fields))
                content.Add(new StringContent(field.Value), field.Key);
            content.Add(new ByteArrayContent(file.Bytes), file.Name, file.FileName);
            return Send(new HttpRequestMessage(HttpMethod.Post, baseUrl + path) { Content = content });
        }

        IEnumerable<KeyValuePair<string, string>> Form(string path, (string Name, string Value)[] fields)
        {
            Get(path);
            Assert.Equal(HttpStatusCode.OK, Status);
            return Regex.Matches(Html, "<input type=\"hidden\" name=\"([^\"]*)\" id=\"[^\"]*\" value=\"([^\"]*)\"")
                .Select(m => new KeyValuePair<string, string>(m.Groups[1].Value, WebUtility.HtmlDecode(m.Groups[2].Value)))
                .Concat(fields.Select(f => new KeyValuePair<string, string>(f.Name, f.Value))).ToList();
        }

        public Browser Post(string path, IEnumerable<KeyValuePair<string, string>> form)
        {
            return Send(new HttpRequestMessage(HttpMethod.Post, baseUrl + path) { Content = new FormUrlEncodedContent(form) });
        }

        Browser Send(HttpRequestMessage request)
        {
            using var response = http.Send(request);
            Status = response.StatusCode;
            Location = response.Headers.Location?.OriginalString;
            Html = response.Content.ReadAsStringAsync().Result;
            return this;
        }

        // The text of a server control rendered as <span id="...">.
        public string Label(string id)
        {
            var m = Regex.Match(Html, "<span id=\"" + id + "\">(.*?)</span>");
            Assert.True(m.Success, "no label " + id + " in:\n" + Html);
            return WebUtility.HtmlDecode(m.Groups[1].Value);
        }
    }
}
