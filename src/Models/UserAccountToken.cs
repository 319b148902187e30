/*
 * Token reply that GetToken deserializes; expirationDate stays null unless the reply JSON carries
 * a matching field.
 */
using System;

namespace SOLNONEX.Firearm.Models
{
    public class UserAccountToken
    {
        public string access_token { get; set; }

        public string expires_in { get; set; }

        public string token_type { get; set; }

        public string userName { get; set; }

        public DateTime? expirationDate { get; set; }
    }

}
