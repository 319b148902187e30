namespace SOLNONEX.Firearm.Behaviors
{
    /// <summary>
    /// Valid when the entry is not empty.
    /// </summary>
    public class FieldRequiredValidatorBehavior : ValidatorBehavior
    {
        protected override bool Validate(string text)
        {
            return !string.IsNullOrEmpty(text);
        }
    }
}
