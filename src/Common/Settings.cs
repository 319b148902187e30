using System;

namespace SOLNONEX.Firearm.Common
{
    public static class Settings
    {
        /// <summary>
        /// The web API's address, ending with a slash: SOLNONEX_API_URL when it is set, else the
        /// local server.
        /// </summary>
        public static string ApiUrl
        {
            get
            {
                var url = Environment.GetEnvironmentVariable("SOLNONEX_API_URL");
                return string.IsNullOrEmpty(url) ? "http://127.0.0.1:5000/" : url;
            }
        }
    }
}
