/*
 * Makes a copy of an HttpRequestMessage so the request can be sent again, since HttpClient will
 * not send the same message instance twice. The body is buffered into a new stream, and the
 * properties and headers of the request and of its content are copied over.
 */
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace SchoolApp.Base.Helpers
{
    public static class HttpRequestExtensions
    {
        public static async Task<HttpRequestMessage> CloneAsync(this HttpRequestMessage request)
        {
            var clone = new HttpRequestMessage(request.Method, request.RequestUri)
            {
                Content = await request.Content.CloneAsync(),
                Version = request.Version
            };
            foreach (KeyValuePair<string, object> prop in request.Properties)
            {
                clone.Properties.Add(prop);
            }
            foreach (KeyValuePair<string, IEnumerable<string>> header in request.Headers)
            {
                // TryAddWithoutValidation copies request headers as they are, without format
                // checks. Content headers are copied separately by the content clone.
                clone.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }

            return clone;
        }

        public static async Task<HttpContent> CloneAsync(this HttpContent content)
        {
            if (content == null)
            {
                return null;
            }

            var ms = new MemoryStream();
            // Reads the whole original body into memory. Position is reset to 0 so StreamContent
            // reads the copy from its start.
            await content.CopyToAsync(ms);
            ms.Position = 0;

            var clone = new StreamContent(ms);
            foreach (KeyValuePair<string, IEnumerable<string>> header in content.Headers)
            {
                clone.Headers.Add(header.Key, header.Value);
            }

            return clone;
        }
    }
}
