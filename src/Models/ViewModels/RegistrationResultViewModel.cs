/*
 * Result of an account call: Status tells success, and Message is the text shown.
 */
namespace SOLNONEX.Firearm.Models.ViewModels
{
    public class RegistrationResultViewModel
    {
        public bool Status { get; set; }

        public string Message { get; set; }
    }
}
