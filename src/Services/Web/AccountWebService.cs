/*
 * Wraps account calls to the server. Each method builds a fresh SOLNONEXWebClient, sends one
 * request and deserializes a non-empty reply with Newtonsoft.Json, returning null when the reply
 * is null or empty. GetToken is the one call built without a token and the one that swallows
 * exceptions. Every other method passes the caller's token to the client constructor and lets
 * request or parsing errors propagate.
 */
using System;
using System.Collections.Generic;
using SOLNONEX.Firearm.Models;
using SOLNONEX.Firearm.Models.ViewModels;
using Newtonsoft.Json;
using System.Net.Http;
using System.Threading.Tasks;

namespace SOLNONEX.Firearm.Services.Web
{
    public class AccountWebService
    {
        public async Task<UserAccountToken> GetToken(string userName, string password)
        {
            // Any exception, whether from the request or from parsing, returns null just like an
            // empty reply, so the caller cannot tell these causes apart.
            try {
                SOLNONEXWebClient client = new SOLNONEXWebClient();
                // The body is form-encoded text. Escaping keeps credentials that contain & or =
                // from splitting the pairs; for example, password a&b is sent as a%26b. Null
                // becomes empty because Uri.EscapeDataString throws on null.
                string text = await client.SendRequest(MELDANORHttpMethodType.Post, "token", null,
                    string.Format("username={0}&password={1}", Uri.EscapeDataString(userName ?? string.Empty), Uri.EscapeDataString(password ?? string.Empty)), null);
                if (!string.IsNullOrEmpty(text)) {
                    var token = JsonConvert.DeserializeObject<UserAccountToken>(text);
                    return token;
                }
            }
            catch (Exception) {
                return null;
            }

            return null;
        }

        /// <summary>
        /// Posts the model to the EditUser action of api/Security with an empty header dictionary
        /// and reads the reply as a RegistrationResultViewModel.
        /// </summary>
        public async Task<RegistrationResultViewModel> EditUser(string token, RegistrationViewModel model)
        {
            var client = new SOLNONEXWebClient(token);
            var headers = new Dictionary<string, string>();
            var data = await client.SendRequest(MELDANORHttpMethodType.Post, "api/Security", "EditUser", model, headers);
            if (!string.IsNullOrEmpty(data)) {
                var result = JsonConvert.DeserializeObject<RegistrationResultViewModel>(data);
                return result;
            }

            return null;
        }

        /// <summary>
        /// Same pattern as EditUser, aimed at RegisterUser; each call constructs its own client
        /// instance.
        /// </summary>
        public async Task<RegistrationResultViewModel> RegisterUser(string token, RegistrationViewModel model)
        {
            var client = new SOLNONEXWebClient(token);
            Dictionary<string, string> headers = new Dictionary<string, string>();
            string text = await client.SendRequest(MELDANORHttpMethodType.Post, "api/Security", "RegisterUser", model, headers);
            if (!string.IsNullOrEmpty(text)) {
                var result = JsonConvert.DeserializeObject<RegistrationResultViewModel>(text);
                return result;
            }

            return null;
        }

        /// <summary>
        /// Same shape as EditUser, posting to SendCode; an empty reply yields null rather than an
        /// error.
        /// </summary>
        public async Task<RegistrationResultViewModel> SendCode(string token, RegistrationViewModel model)
        {
            var client = new SOLNONEXWebClient(token);
            var headers = new Dictionary<string, string>();
            var data = await client.SendRequest(MELDANORHttpMethodType.Post, "api/Security", "SendCode", model, headers);
            if (!string.IsNullOrEmpty(data)) {
                var result = JsonConvert.DeserializeObject<RegistrationResultViewModel>(data);
                return result;
            }

            return null;
        }

        /// <summary>
        /// Posts the full model to ChangePassword and returns the parsed result, or null on an
        /// empty reply.
        /// </summary>
        public async Task<RegistrationResultViewModel> ChangePassword(string token, RegistrationViewModel model)
        {
            var client = new SOLNONEXWebClient(token);
            var headers = new Dictionary<string, string>();
            var data = await client.SendRequest(MELDANORHttpMethodType.Post, "api/Security", "ChangePassword", model, headers);
            if (!string.IsNullOrEmpty(data)) {
                var result = JsonConvert.DeserializeObject<RegistrationResultViewModel>(data);
                return result;
            }

            return null;
        }

        /// <summary>
        /// Posts to DeleteUser with the same model type used for registration.
        /// </summary>
        public async Task<RegistrationResultViewModel> DeleteUser(string token, RegistrationViewModel model)
        {
            var client = new SOLNONEXWebClient(token);
            var headers = new Dictionary<string, string>();
            var data = await client.SendRequest(MELDANORHttpMethodType.Post, "api/Security", "DeleteUser", model, headers);
            if (!string.IsNullOrEmpty(data)) {
                var result = JsonConvert.DeserializeObject<RegistrationResultViewModel>(data);
                return result;
            }
            return null;
        }

        /// <summary>
        /// Uses Get with no body. A JSON empty array gives an empty list, while an empty reply
        /// string gives null, so callers must handle both.
        /// </summary>
        public async Task<List<RegistrationViewModel>> GetUsers(string token)
        {
            var client = new SOLNONEXWebClient(token);
            var headers = new Dictionary<string, string>();
            var data = await client.SendRequest(MELDANORHttpMethodType.Get, "api/Security", "GetUsers", null, headers);
            if (!string.IsNullOrEmpty(data)) {
                var result = JsonConvert.DeserializeObject<List<RegistrationViewModel>>(data);
                return result;
            }
            return null;
        }
    }
}
