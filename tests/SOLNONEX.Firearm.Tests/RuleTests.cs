/*
 * xUnit tests that drive the app through an AppSession harness and assert what the user would see:
 * validator state, form alerts, web service failures, category lists, use of a cached question
 * bank and exam navigation. Each test opens its own session in a using block, and most start it
 * before pushing a page. Several tests point SOLNONEX_API_URL at a loopback port with no listener
 * so that service calls fail. Questions come from the Question helper, whose correct answer is
 * always A.
 */
using System.Net;
using System.Net.Sockets;
using Newtonsoft.Json;
using SOLNONEX.Firearm.Behaviors;
using SOLNONEX.Firearm.Enums;
using SOLNONEX.Firearm.Models;
using SOLNONEX.Firearm.Models.ViewModels;
using SOLNONEX.Firearm.Services.Web;
using Xamarin.Forms;
using Xunit;

namespace SOLNONEX.Firearm.Tests
{
    /// <summary>The rules that the jobs rest on.</summary>
    public class RuleTests
    {
        /// <summary>
        /// Each behavior is attached through the Behaviors collection initializer before Text is
        /// set, so IsValid reflects text that arrives after attachment.
        /// </summary>
        [Fact]
        public void Validators_FollowTheirEntryAndTheComparedEntry()
        {
            using var session = new AppSession();
            session.Start();
            var email = new EmailValidatorBehavior();
            new Entry { Behaviors = { email } }.Text = "jan@example.pl";
            Assert.True(email.IsValid);
            // A fresh entry and behavior is used for each bad address so that no state carries
            // over, and the address is passed as the message to identify a failure.
            foreach (var wrong in new[] { "jan@example", "jan example.pl", "@example.pl", "" })
            {
                var other = new EmailValidatorBehavior();
                new Entry { Behaviors = { other } }.Text = wrong;
                Assert.False(other.IsValid, wrong);
            }

            var required = new FieldRequiredValidatorBehavior();
            var code = new Entry { Behaviors = { required } };
            // Before any text is set, the required rule already reports invalid.
            Assert.False(required.IsValid);
            code.Text = "7";
            Assert.True(required.IsValid);
            code.Text = "";
            Assert.False(required.IsValid);

            var password = new Entry();
            var second = new Entry();
            // Each rule gets the other entry as its BindingContext, so each rule reacts to changes
            // in both entries.
            var passwordRule = new PasswordValidatorBehavior { BindingContext = second };
            var compareRule = new CompareValidationBehavior { BindingContext = password };
            password.Behaviors.Add(passwordRule);
            second.Behaviors.Add(compareRule);
            password.Text = "abcde";
            second.Text = "abcde";
            // With "abcde" in both entries, the password rule fails while the compare rule passes.
            // Equal text alone is therefore not enough for the password rule.
            Assert.False(passwordRule.IsValid);
            Assert.True(compareRule.IsValid);
            // Only the password entry changes here, yet the compare rule on the second entry turns
            // false, so it follows its BindingContext. The password rule also stays false while
            // the entries differ.
            password.Text = "abcdef";
            Assert.False(passwordRule.IsValid);
            Assert.False(compareRule.IsValid);
            second.Text = "abcdef";
            Assert.True(passwordRule.IsValid);
            Assert.True(compareRule.IsValid);
        }

        [Fact]
        public void FormCheck_RejectsShortOrUnequalPasswordsAndBadEmail()
        {
            using var session = new AppSession();
            session.Start();
            session.Push(new RegistrationPage());
            // "krotk" has five characters, the length the password rule rejected above.
            session.FillRegistration("jan@example.pl", "krotk", "krotk");
            session.Alert("Popraw błędy walidacji.");
            // The passwords are long enough but differ in their last character.
            session.FillRegistration("jan@example.pl", "dlugie123", "dlugie124");
            session.Alert("Popraw błędy walidacji.");
            AppSession.Register("jan@example.pl", "dlugie123");

            session.Push(new ChangePasswordPage());
            session.Type("txtLogin", "jan@example");
            session.Tap("Wyślij");
            session.Alert("Popraw błędy walidacji.");
            // After the validation alert, the mail log is still empty, so nothing was sent.
            Assert.Equal("", session.Mail.ToString());
        }

        [Fact]
        public async Task RefusedCalls_ThrowFromServices_ButGetTokenGivesNull()
        {
            using var session = new AppSession();
            var questions = new QuestionsWebService();
            // Both an unknown category and a null one end in HttpRequestException.
            await Assert.ThrowsAsync<HttpRequestException>(() => questions.FindPSQuestionsFullData("nieznany"));
            await Assert.ThrowsAsync<HttpRequestException>(() => questions.FindPSQuestionsFullData(null));
            // GetToken returns null for unknown credentials instead of throwing.
            Assert.Null(await new AccountWebService().GetToken("nikt@example.pl", "haslo123"));

            // Binding to port 0 takes a free port from the OS. Stopping the listener leaves that
            // port with nothing listening, so connections to it are refused.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var closedPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Environment.SetEnvironmentVariable("SOLNONEX_API_URL", "http://127.0.0.1:" + closedPort + "/");
            // Even when the connection is refused, GetToken still gives null, whereas RegisterUser
            // lets the exception through.
            Assert.Null(await new AccountWebService().GetToken("nikt@example.pl", "haslo123"));
            await Assert.ThrowsAsync<HttpRequestException>(() => new AccountWebService().RegisterUser(null, new RegistrationViewModel { Login = "a@b.pl" }));
        }

        [Fact]
        public void RegistrationPage_ShowsServerErrorAndServerMessage()
        {
            using var session = new AppSession();
            AppSession.Register("zajety@example.pl", "haslo123");
            session.Start();
            session.Push(new RegistrationPage());
            session.FillRegistration("zajety@example.pl", "haslo123", "haslo123");
            // The first attempt shows the server's own message for an address already in use.
            session.Alert("Konto o podanym adresie email już istnieje.");

            // Nothing listens on loopback port 1, so a second tap reaches no server. The generic
            // server-error alert appears and the page stays on top.
            Environment.SetEnvironmentVariable("SOLNONEX_API_URL", "http://127.0.0.1:1/");
            session.Tap("Zarejestruj");
            session.Alert("Wystąpił błąd serwera. Skontaktuj się z administratorem systemu.");
            session.AssertTop<RegistrationPage>();
        }

        [Fact]
        public void Categories_AreOrderedByValueAndCountTheirQuestions()
        {
            using var session = new AppSession();
            session.Start();
            var questions = new List<QuestionsViewModel>
            {
                Question("Druga"), Question("Druga"), Question("Pierwsza"), Question("Bez numeru")
            };
            var categories = new List<KeyValuePair<string, int?>>
            {
                new KeyValuePair<string, int?>("Druga", 2), new KeyValuePair<string, int?>("Pierwsza", 1), new KeyValuePair<string, int?>("Bez numeru", null)
            };
            session.Push(new CategoriesPage(new TestModel { Questions = questions, Range = 4, Version = TestVersionType.AllQuestions }, TestKindType.PS, categories));

            // Categories are listed by their number with the unnumbered one first, for example
            // null, 1, 2. Each shows its question count, for example "Druga" has 2, and a
            // clear-history button follows the list.
            Assert.Contains("[Bez numeru (1)]\n[Pierwsza (1)]\n[Druga (2)]\n[Wyczyść Historię]\n", session.Screen);
            session.Tap("Druga");
            // Opening "Druga" starts exercises at question 1 of its 2.
            Assert.Contains("ĆWICZENIA (1/2)", session.Screen);
        }

        [Fact]
        public void Study_UsesTheCachedBankWhenPresent()
        {
            using var session = new AppSession();
            var cached = Enumerable.Range(1, 2).Select(i => Question("Z pamięci")).ToList();
            session.Seed("CollectorsPermissionQuestions.data", cached);
            session.StartLoggedIn();
            session.Tap("TestAllQuestionsButton");
            session.Tap("TestType1Button");

            // The seeded questions belong to another category, so the listed category counts 0.
            // The file still holding 2 entries shows the cache was read rather than replaced.
            Assert.Contains("[Ustawa o broni i amunicji (0)]", session.Screen);
            Assert.Equal(cached.Count, JsonConvert.DeserializeObject<List<QuestionsViewModel>>(session.File("CollectorsPermissionQuestions.data")).Count);
        }

        [Fact]
        public void Exam_LastQuestionDoesNotAdvance_EndButtonNeedsAnswersOrLeaves()
        {
            using var session = new AppSession();
            session.Start();
            var questions = Enumerable.Range(1, 10).Select(i => Question("Egzamin")).ToList();
            var test = new TestModel { Questions = questions, Range = 10, Version = TestVersionType.Exam };
            session.Push(new QuestionDetailsPage(test));
            // Ending an exam with no answers leaves for the menu without an alert.
            session.Tap("KONIEC");
            session.AssertTop<MenuPage>();

            session.Push(new QuestionDetailsPage(test));
            // Nine answer-and-next rounds move from question 1 to question 10.
            for (var i = 0; i < 9; i++)
            {
                session.Tap("B");
                session.Tap("NASTĘPNE");
            }
            Assert.Contains("EGZAMIN (10/10)", session.Screen);
            session.Tap("KONIEC");
            // Ending with the last question unanswered asks for an answer instead of finishing.
            session.Alert("Zaznacz A, B lub C.");
            session.Tap("A");
            session.Tap("NASTĘPNE");
            // On the last question, NASTĘPNE neither advances nor raises an alert.
            Assert.Contains("EGZAMIN (10/10)", session.Screen);
            Assert.Null(session.Phone.Alert);
            session.Tap("KONIEC");
            session.AssertTop<ExamSummaryPage>();
            // Only the final answer was A, the correct one, so the score is 1 of 10.
            Assert.Contains("Wynik: 1/10", session.Screen);
        }

        private static QuestionsViewModel Question(string category)
        {
            return new QuestionsViewModel { Question = "Pytanie?", AnswerA = "Tak", AnswerB = "Nie", AnswerC = "Nie wiem", CorrectAnswer = "A", MasterCategory = category };
        }
    }
}
