namespace SOLNONEX.Firearm.Enums
{
    /// <summary>
    /// AllQuestions is the study of a category, Exam the ten-question test.
    /// </summary>
    public enum TestVersionType
    {
        AllQuestions,
        Exam
    }
}
