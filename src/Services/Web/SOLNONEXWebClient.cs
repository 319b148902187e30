using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SOLNONEX.Firearm.Common;

namespace SOLNONEX.Firearm.Services.Web
{
    /// <summary>
    /// Sends one request to the web API and returns the response body. A status other than success
    /// throws, so the services see a refused call as an exception.
    /// </summary>
    public class SOLNONEXWebClient
    {
        private static readonly HttpClient _httpClient = new HttpClient();
        private readonly string _token;

        public SOLNONEXWebClient()
        {
        }

        public SOLNONEXWebClient(string token)
        {
            _token = token;
        }

        /// <summary>
        /// The address is the API setting, the controller and, when given, "/" and the action. A
        /// string body is sent as a form as it is; any other body as JSON.
        /// </summary>
        public async Task<string> SendRequest(MELDANORHttpMethodType method, string controller, string action, object data, Dictionary<string, string> headers)
        {
            var url = Settings.ApiUrl + controller + (action != null ? "/" + action : string.Empty);
            using (var request = new HttpRequestMessage(method == MELDANORHttpMethodType.Post ? HttpMethod.Post : HttpMethod.Get, url))
            {
                if (_token != null)
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", _token);

                if (headers != null)
                {
                    foreach (var header in headers)
                        request.Headers.Add(header.Key, header.Value);
                }

                if (data is string form)
                    request.Content = new StringContent(form, Encoding.UTF8, "application/x-www-form-urlencoded");
                else if (data != null)
                    request.Content = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");

                using (var response = await _httpClient.SendAsync(request))
                {
                    response.EnsureSuccessStatusCode();
                    return await response.Content.ReadAsStringAsync();
                }
            }
        }
    }
}
