/*
 * Sends device-related requests to api/MobileDevice, each through a new token-bearing client and
 * with null headers. Only FindMessageHistory reads the reply, and it returns null when the reply
 * is empty. The other two methods discard the reply and complete once the request finishes, and
 * errors propagate to the caller.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SOLNONEX.Firearm.Models.ViewModels;
using System.Threading.Tasks;

namespace SOLNONEX.Firearm.Services.Web
{
    public class MobileDeviceWebService
    {
        public async Task<List<MessageHistoryViewModel>> FindMessageHistory(string token, FindMessageHistoryViewModel model)
        {
            var client = new SOLNONEXWebClient(token);
            var data = await client.SendRequest(MELDANORHttpMethodType.Post, "api/MobileDevice", "FindMessageHistory", model, null);
            if (!string.IsNullOrEmpty(data)) {
                var result = JsonConvert.DeserializeObject<List<MessageHistoryViewModel>>(data);
                return result;
            }

            return null;
        }

        public async Task SendPushNotification(string token, SendPushNotificationViewModel model)
        {
            var client = new SOLNONEXWebClient(token);
            await client.SendRequest(MELDANORHttpMethodType.Post, "api/MobileDevice", "SendPushNotification", model, null);
        }

        /// <summary>
        /// The request is awaited but its reply is dropped, so nothing tells the caller whether the
        /// id was stored.
        /// </summary>
        public async Task RegisterDeviceId(string token, RegisterDeviceViewModel model)
        {
            var client = new SOLNONEXWebClient(token);
            await client.SendRequest(MELDANORHttpMethodType.Post, "api/MobileDevice", "RegisterDeviceId", model, null);
        }
    }

}
