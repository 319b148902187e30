namespace SOLNONEX.Firearm.Models
{
    /// <summary>
    /// The login form's saved data ("Zapamiętaj").
    /// </summary>
    public class UserAccount
    {
        public string Email { get; set; }

        public string UserPassword { get; set; }

        public bool SaveLogonData { get; set; }
    }
}
