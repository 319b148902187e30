namespace SOLNONEX.Firearm.Behaviors
{
    /// <summary>
    /// Valid when the password has at least six characters and equals the text of the entry that
    /// is its BindingContext, the repeated password.
    /// </summary>
    public class PasswordValidatorBehavior : ValidatorBehavior
    {
        protected override bool Validate(string text)
        {
            return text != null && text.Length >= 6 && text == OtherText;
        }
    }
}
