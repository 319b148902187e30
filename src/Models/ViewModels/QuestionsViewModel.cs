/*
 * Four question shapes exchanged with the question service. QuestionsViewModel has four answers,
 * the next two types have three, and PSQuestionsViewModel also lacks Reason and MasterCategory.
 */
namespace SOLNONEX.Firearm.Models.ViewModels
{
    /// <summary>
    /// Every full-data fetch in QuestionsWebService deserializes into this type, so any field
    /// missing from a reply stays null, such as AnswerD for a three-answer set.
    /// </summary>
    public class QuestionsViewModel
    {
        public int Id { get; set; }

        public string Question { get; set; }

        public string AnswerA { get; set; }

        public string AnswerB { get; set; }

        public string AnswerC { get; set; }

        public string AnswerD { get; set; }

        public string CorrectAnswer { get; set; }

        public string Reason { get; set; }

        public string MasterCategory { get; set; }
    }

    /// <summary>
    /// Posted by SaveQuestionWPA and DeleteQuestionWPA; it has the same fields as
    /// PZSSQuestionsViewModel.
    /// </summary>
    public class CollectorsPermissionQuestionsViewModel
    {
        public int Id { get; set; }

        public string Question { get; set; }

        public string AnswerA { get; set; }

        public string AnswerB { get; set; }

        public string AnswerC { get; set; }

        public string CorrectAnswer { get; set; }

        public string Reason { get; set; }

        public string MasterCategory { get; set; }
    }

    public class PZSSQuestionsViewModel
    {
        public int Id { get; set; }

        public string Question { get; set; }

        public string AnswerA { get; set; }

        public string AnswerB { get; set; }

        public string AnswerC { get; set; }

        public string CorrectAnswer { get; set; }

        public string Reason { get; set; }

        public string MasterCategory { get; set; }
    }

    /// <summary>
    /// CorrectAnswer is free text; nothing here ties it to one of the answer letters.
    /// </summary>
    public class PSQuestionsViewModel
    {
        public int Id { get; set; }

        public string Question { get; set; }

        public string AnswerA { get; set; }

        public string AnswerB { get; set; }

        public string AnswerC { get; set; }

        public string CorrectAnswer { get; set; }
    }
}
