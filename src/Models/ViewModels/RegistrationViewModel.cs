namespace SOLNONEX.Firearm.Models.ViewModels
{
    /// <summary>
    /// Body of the api/Security calls; the registration and password pages bind to it.
    /// </summary>
    public class RegistrationViewModel
    {
        public string Login { get; set; }

        public string Pin { get; set; }

        public string Password { get; set; }

        public string PasswordSecond { get; set; }
    }
}
