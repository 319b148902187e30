using System.Text.RegularExpressions;

namespace SOLNONEX.Firearm.Behaviors
{
    /// <summary>
    /// Valid when the entry holds an address such as name@domain.pl.
    /// </summary>
    public class EmailValidatorBehavior : ValidatorBehavior
    {
        private static readonly Regex EmailPattern = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

        protected override bool Validate(string text)
        {
            return text != null && EmailPattern.IsMatch(text);
        }
    }
}
