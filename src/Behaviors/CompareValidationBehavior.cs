namespace SOLNONEX.Firearm.Behaviors
{
    /// <summary>
    /// Valid when the entry's text equals the text of the entry that is its BindingContext.
    /// </summary>
    public class CompareValidationBehavior : ValidatorBehavior
    {
        protected override bool Validate(string text)
        {
            return (text ?? string.Empty) == (OtherText ?? string.Empty);
        }
    }
}
