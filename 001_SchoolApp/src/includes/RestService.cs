/*
 * HTTP client wrapper that GETs or POSTs APIReuslt objects as JSON and deserializes the replies.
 * Every method returns null when the call fails or the status is not a success.
 */
using LanriBex;
using Newtonsoft.Json;
using SchoolApp.includes;
using System;
using System.Net.Http;
using System.Net.Security;
using System.Text;
using System.Threading.Tasks;

namespace SchoolApp.includes
{
    class RestService
    {
        HttpClient _client;

        public RestService()
        {
            HttpClientHandler insecureHandler = GetInsecureHandler();
            // Each instance owns its own HttpClient, created over the handler below.
            _client = new HttpClient(insecureHandler);            
        }
        #region BASE
        /// <summary>
        /// The query is used as the request URI; the reply body is deserialized only on a 2xx
        /// status.
        /// </summary>
        public async Task<APIReuslt> GetLoginData(string query)
        {
            APIReuslt sApi = null;

            try
            {
                var response = await _client.GetAsync(query);
                if (response.IsSuccessStatusCode)
                {
                    sApi = JsonConvert.DeserializeObject<APIReuslt>(await response.Content.ReadAsStringAsync());

                }
            }
            catch (Exception ex)
            {

            }
            
            return sApi;
        }


        public async Task<APIReuslt> MibetixPostData(APIReuslt sAPIResult, string sAPI)
        {
            // Appends the API name to a fixed base path; for example, "Login" becomes
            // ".../ASAPP/API/Login".
            string Url = "https://schsso.example/ASAPP/API/" + sAPI;
            return await PostData(sAPIResult, Url);

        }

        public async Task<APIReuslt> SchApiUrlPostData(APIReuslt sAPIResult, string ApiUrl, string sAPI)
        {
            // The API name is joined to the school's base URL with "/API/" in between.
            string Url = ApiUrl + "/API/" + sAPI;
            return await PostData(sAPIResult, Url);

        }

        public async Task<APIReuslt> PostData(APIReuslt sAPIResult, string sUrl)
        {
            APIReuslt rApi = null;
            try
            {
                // A malformed URL throws here and is caught, so the method returns null.
                var uri = new Uri(sUrl);
                // The request body comes from APIJson.getJson, sent as UTF-8 with an
                // application/json content type.
                var content = new StringContent(APIJson.getJson(sAPIResult), Encoding.UTF8, "application/json");
                var response = await _client.PostAsync(uri, content);

                if (response.IsSuccessStatusCode)
                {
                    rApi = JsonConvert.DeserializeObject<APIReuslt>(await response.Content.ReadAsStringAsync());

                }
            }
            catch (Exception ex)
            {
            }
            return rApi;
        }
        /// <summary>
        /// Returns a handler with default settings; no certificate or proxy options are changed.
        /// </summary>
        public HttpClientHandler GetInsecureHandler()
        {
            HttpClientHandler handler = new HttpClientHandler();

            return handler;
        }

        #endregion BASE
    }
}
