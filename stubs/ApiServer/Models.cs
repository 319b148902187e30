// Stand-in for the app's web API: the shapes it reads and writes, named as the app's models name them.
namespace SOLNONEX.Firearm.ApiServer
{
    public class QuestionModel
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

    public class Registration
    {
        public string Login { get; set; }
        public string Pin { get; set; }
        public string Password { get; set; }
        public string PasswordSecond { get; set; }
    }

    public class RegistrationResult
    {
        public bool Status { get; set; }
        public string Message { get; set; }
    }

    public class Device
    {
        public string DeviceId { get; set; }
        public int PlatformId { get; set; }
        public int MobileAppId { get; set; }
    }

    public class Message
    {
        public int Id { get; set; }
        public string MessageText { get; set; }
        public int PlatformId { get; set; }
        public int MobileAppId { get; set; }
        public DateTime InsertDT { get; set; }
    }
}
