/*
 * Drives the app end to end through AppSession, as a user would. Each test builds its own session:
 * a stub API server on a loopback port, an empty temp data folder and the app on the phone host.
 * The `using` statement disposes the session, so no server, file or static token outlives a test.
 * Steps are taps, typed text and alert answers. Checks read the text that Phone.Screen prints, the
 * top page's type, files in the data folder, the mail the server writes and the URIs the app
 * opens. Register, Call and Seed set up accounts and files off the app's UI loop, and the last
 * test calls the web services with no page at all.
 */
using Newtonsoft.Json;
using SOLNONEX.Firearm.Enums;
using SOLNONEX.Firearm.Models;
using SOLNONEX.Firearm.Models.ViewModels;
using SOLNONEX.Firearm.Services.Web;
using Xamarin.Forms;
using Xunit;

namespace SOLNONEX.Firearm.Tests
{
    /// <summary>One test for each job, driven through the app as a user drives it.</summary>
    public class JobTests
    {
        [Fact]
        public void Start_OpensMenuWithWelcomePopupThatCloses()
        {
            using var session = new AppSession();
            session.Start();

            session.AssertTop<MenuPage>();
            Assert.Contains("POZWOLENIE NA BROŃ!", session.Screen);
            // A new data folder holds no saved token, so the menu must not show the LogoutButton
            // tile, which Describe prints as a tap target in angle brackets.
            Assert.DoesNotContain("<LogoutButton>", session.Screen);
            session.Tap("Zamknij");
            // Once the popup closes, Visible no longer yields it, so neither its button nor its
            // heading is printed.
            Assert.DoesNotContain("[Zamknij]", session.Screen);
            Assert.DoesNotContain("POZWOLENIE NA BROŃ!", session.Screen);
        }

        [Fact]
        public void Register_CreatesAccountThatLogsIn_AndRejectsInvalidEmail()
        {
            using var session = new AppSession();
            session.Start();
            session.OpenLoginPage();
            session.Tap("lblRegistrationText");
            session.AssertTop<RegistrationPage>();

            // The login is not an email address, so the page must refuse the form with exactly
            // this alert, which Alert answers with OK.
            session.FillRegistration("to-nie-email", "tajne12", "tajne12");
            session.Alert("Popraw błędy walidacji.");

            // Only the login is retyped; the two password entries keep the text typed before, so
            // the second tap sends a valid form.
            session.Type("txtLogin", "nowy@example.pl");
            session.Tap("Zarejestruj");
            // Only the title of the success alert is checked before answering it; after OK the
            // login page, MainPage, must be on top.
            Assert.Equal("Informacja", session.Phone.Alert.Title);
            session.Phone.Answer("OK");
            session.AssertTop<MainPage>();

            session.LogIn("nowy@example.pl", "tajne12");
            session.AssertTop<MenuPage>();
            Assert.Contains("<LogoutButton>", session.Screen);
        }

        [Fact]
        public void LogIn_RightCredentialsReachMenu_WrongPasswordAlerts()
        {
            using var session = new AppSession();
            session.Start();
            // The account is made through the service off the UI loop, so the test starts from an
            // existing user without driving the registration page.
            AppSession.Register("jan@example.pl", "dobre123");
            session.OpenLoginPage();

            session.LogIn("jan@example.pl", "zle12345");
            // A wrong password must leave the login page on top, so the right login below is typed
            // on the same page.
            session.Alert("Podany Email lub Hasło nie są prawidłowe.");
            session.AssertTop<MainPage>();

            session.LogIn("jan@example.pl", "dobre123");
            session.AssertTop<MenuPage>();
            Assert.Contains("<LogoutButton>", session.Screen);
            // App.Token is static, and AppSession clears it in Start and Dispose, so a non-null
            // value here comes from this login.
            Assert.NotNull(App.Token);
        }

        [Fact]
        public void RememberMe_FillsLoginPageAfterLogin()
        {
            using var session = new AppSession();
            session.Start();
            AppSession.Register("ewa@example.pl", "tajne12");
            session.OpenLoginPage();
            // The remember-me checkbox prints as [x] when checked, so it starts checked.
            Assert.Contains("[x] Zapamiętaj", session.Screen);
            session.LogIn("ewa@example.pl", "tajne12");

            // Logging out and then opening a test without a login brings the login page back,
            // where the remembered values show.
            session.Tap("LogoutButton");
            session.Alert("Czy chcesz się wylogować?", "Tak");
            session.Tap("TestExamButton");
            session.Tap("TestType2Button");

            session.AssertTop<MainPage>();
            // The login must be refilled but the password entry left empty: a password entry
            // prints as stars of its length, so nothing before the newline means no text.
            Assert.Contains("txtLogin: ewa@example.pl", session.Screen);
            Assert.Contains("txtPassword: \n", session.Screen);
            // The saved user file must not hold the password either.
            Assert.DoesNotContain("tajne12", session.File("UserData.data"));
        }

        [Fact]
        public void ForgottenPassword_MailedCodeChangesIt_WrongCodeShowsServerMessage()
        {
            using var session = new AppSession();
            session.Start();
            AppSession.Register("piotr@example.pl", "stare123");
            session.OpenLoginPage();
            session.Tap("Zapomniałeś hasła?");
            session.AssertTop<ChangePasswordPage>();

            session.Type("txtLogin", "piotr@example.pl");
            session.Tap("Wyślij");
            session.Alert("Twój kod do zmiany hasła został wysłany.");
            session.Type("txtCode", "1");
            session.Type("txtPassword", "nowe1234");
            session.Type("txtPasswordSecond", "nowe1234");
            session.Tap("Zatwierdź");
            session.Alert("Nieprawidłowy kod zmiany hasła.");

            // LastCode takes the last code the server wrote to Mail for this login, which is the
            // one sent by the tap on Wyślij.
            session.Type("txtCode", session.LastCode("piotr@example.pl"));
            session.Tap("Zatwierdź");
            session.Alert("Twoje hasło zostało zmienione.");
            session.AssertTop<MainPage>();

            session.LogIn("piotr@example.pl", "nowe1234");
            session.AssertTop<MenuPage>();
        }

        [Fact]
        public void SavedLogin_RestoredDroppedWhenExpired_ClearedOnlyByYes()
        {
            using var session = new AppSession();
            session.Start();
            AppSession.Register("ola@example.pl", "tajne12");
            session.OpenLoginPage();
            session.LogIn("ola@example.pl", "tajne12");

            // The restarted server reads the same store file, and Start makes a new app with no
            // token in memory, so the login must come back from the saved token file alone.
            session.RestartServer();
            session.Start();
            Assert.Contains("<LogoutButton>", session.Screen);
            Assert.DoesNotContain("[Zamknij]", session.Screen);
            session.Tap("TestAllQuestionsButton");
            session.Tap("TestType1Button");
            // With a restored login the category page opens with no login page in between. Its
            // first lines are the page name, the heading, the back target and then a category
            // button. The "\n" assumes Environment.NewLine is one line feed, as AppendLine writes
            // it.
            Assert.StartsWith("== CategoriesPage\nKATEGORIE\n<BackButton>\n[", session.Screen);
            // Each BackButton tap leaves one page, so after two the menu's LogoutButton can be
            // tapped.
            session.Tap("BackButton");
            session.Tap("BackButton");

            session.Tap("LogoutButton");
            // Answering Nie must keep the login; only Tak clears it, and the next Start then shows
            // the popup again with no token.
            session.Alert("Czy chcesz się wylogować?", "Nie");
            Assert.Contains("<LogoutButton>", session.Screen);
            session.Tap("LogoutButton");
            session.Alert("Czy chcesz się wylogować?", "Tak");
            Assert.DoesNotContain("<LogoutButton>", session.Screen);
            session.Start();
            Assert.Contains("[Zamknij]", session.Screen);
            Assert.Null(App.Token);

            var token = AppSession.Call(() => new AccountWebService().GetToken("ola@example.pl", "tajne12"));
            // A token whose expiration date has passed is seeded over the saved one, and the
            // started app must drop it rather than log in.
            token.expirationDate = DateTime.Now.AddMinutes(-1);
            session.Seed("UserToken.data", token);
            session.Start();
            Assert.Null(App.Token);
            Assert.DoesNotContain("<LogoutButton>", session.Screen);
        }

        [Fact]
        public void Links_OpenTheirAddresses()
        {
            using var session = new AppSession();
            session.Start();
            // This link is tapped while the popup is still shown. Closing the popup opens nothing,
            // so the seven expected lines match the seven link taps in order.
            session.Tap("Wybierz termin szkolenia");
            session.Tap("Zamknij");
            foreach (var tile in new[] { "HowToStartButton", "JoinUsButton", "HowToCollectorsButton", "HowToPZSSButton", "DocumentsButton", "generalWWWButton" })
                session.Tap(tile);

            // Phone's platform services write each opened URI as one line starting with "open ",
            // and splitting on newlines with empty entries removed gives one item per line.
            Assert.Equal(new[]
            {
                "open http://www.klub-przyklad.example/spotkania/",
                "open http://www.klub-przyklad.example/zrob-pozwolenie-na-bron/",
                "open http://www.klub-przyklad.example/zapisz-sie/",
                "open http://www.klub-przyklad.example/jak-uzyskac-pozwolenie-do-celow-sportowych/",
                "open http://www.klub-przyklad.example/jak-uzyskac-pozwolenie-do-celow-kolekcjonerskich/",
                "open http://www.klub-przyklad.example/przepisy-formalno-prawne/",
                "open http://www.klub-przyklad.example/"
            }, session.Opened.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries));
        }

        [Fact]
        public void About_ShowsCompanyAndOpensItsAddress()
        {
            using var session = new AppSession();
            session.Start();
            session.Tap("Zamknij");
            session.Tap("AboutAppButton");

            session.AssertTop<AboutAppPage>();
            Assert.Contains("przez firmę Przykładowa Firma Informatyczna", session.Screen);
            // The link is found by its text. Uri.ToString adds a slash when the path is empty, so
            // the expected line ends in one.
            session.Tap("www.softwarehouse.example");
            Assert.Equal("open http://www.softwarehouse.example/", session.Opened.ToString().Trim());
        }

        [Theory]
        [InlineData(TestKindType.Collectors, "Ustawa o broni i amunicji (4)")]
        [InlineData(TestKindType.PZSS, "Przepisy o broni sportowej (4)")]
        [InlineData(TestKindType.PZL, "Prawo łowieckie (4)")]
        [InlineData(TestKindType.PS, "Obowiązki prowadzącego strzelanie (5)")]
        public void Study_ByCategory_ChecksAnswersAndResumesHistory(TestKindType kind, string firstCategory)
        {
            using var session = new AppSession();
            session.StartLoggedIn();
            // Collectors and PZSS have menu tiles. For the other kinds the selector page is pushed
            // straight onto the navigation stack.
            if (kind == TestKindType.Collectors)
                session.Tap("TestAllQuestionsButton");
            else if (kind == TestKindType.PZSS)
                session.Tap("TestExamButton");
            else
                session.Push(new TestVersionSelectorPage(kind));
            session.Tap("TestType1Button");

            session.AssertTop<CategoriesPage>();
            // Opening the first test must save all five question banks, not only the one for this
            // kind, and each file must parse as a list.
            foreach (var bank in new[] { "CollectorsPermissionQuestions", "PZSSQuestions", "PZLQuestions", "PPPQuestions", "PSQuestions" })
                Assert.NotNull(JsonConvert.DeserializeObject<List<QuestionsViewModel>>(session.File(bank + ".data")));
            Assert.StartsWith("== CategoriesPage\nKATEGORIE\n<BackButton>\n[" + firstCategory + "]\n", session.Screen);
            // The count comes from the button text: for "Prawo łowieckie (4)" the text after the
            // last '(' is "4)", and TrimEnd leaves "4".
            var count = firstCategory.Substring(firstCategory.LastIndexOf('(') + 1).TrimEnd(')');

            session.Tap(firstCategory);
            session.AssertTop<QuestionDetailsPage>();
            Assert.Contains("ĆWICZENIA (1/" + count + ")", session.Screen);
            // The page's binding context is the current question, so the right letter is read from
            // it and the test need not know the bank.
            var correct = ((QuestionsViewModel)session.Phone.Top.BindingContext).CorrectAnswer;
            // Any letter but the right one will do: A unless A is right, then B.
            var wrong = correct == "A" ? "B" : "A";
            session.Tap(wrong);
            session.Tap("NASTĘPNE");
            // NASTĘPNE after a wrong answer must not advance. The answer buttons then print Red
            // for the wrong choice and DarkGreen for the right one, names ColorName finds among
            // Color's static fields.
            session.Alert("Zaznacz prawidłową odpowiedź.");
            Assert.Contains("[" + wrong + "] Red\n", session.Screen);
            Assert.Contains("[" + correct + "] DarkGreen\n", session.Screen);
            session.Tap(correct);
            session.Tap("NASTĘPNE");
            Assert.Contains("ĆWICZENIA (2/" + count + ")", session.Screen);

            // Leaving and reopening the category must resume at question 2, so the answered
            // question is kept as history.
            session.Tap("BackButton");
            session.AssertTop<CategoriesPage>();
            session.Tap(firstCategory);
            Assert.Contains("ĆWICZENIA (2/" + count + ")", session.Screen);

            // Phone.Back pops the question page as the hardware back button does, leaving the
            // categories page, which holds the history button.
            session.Phone.Back();
            // Clearing the history must start the category again at its first question.
            session.Tap("Wyczyść Historię");
            session.Alert("Historia została usunięta.");
            session.Tap(firstCategory);
            Assert.Contains("ĆWICZENIA (1/" + count + ")", session.Screen);
        }

        [Fact]
        public void Exam_TenQuestionsToSummaryThatCountsRightAnswers()
        {
            using var session = new AppSession();
            session.StartLoggedIn();
            session.Tap("TestExamButton");
            session.Tap("TestType2Button");
            Assert.Contains("EGZAMIN (1/10)", session.Screen);
            // Moving on with no answer chosen must raise an alert and keep question 1.
            session.Tap("NASTĘPNE");
            session.Alert("Zaznacz A, B lub C.");

            // Seven right answers, then three wrong ones: i from 0 to 6 taps the right letter and
            // 7 to 9 a wrong one. The tenth question ends with KONIEC, so the summary must read
            // 7/10.
            for (var i = 0; i < 10; i++)
            {
                Assert.Contains("EGZAMIN (" + (i + 1) + "/10)", session.Screen);
                var correct = ((QuestionsViewModel)session.Phone.Top.BindingContext).CorrectAnswer;
                session.Tap(i < 7 ? correct : (correct == "A" ? "B" : "A"));
                session.Tap(i < 9 ? "NASTĘPNE" : "KONIEC");
            }

            session.AssertTop<ExamSummaryPage>();
            Assert.Contains("Wynik: 7/10", session.Screen);
        }

        [Fact]
        public void Update_SavesAllFiveBanks_OfflineTapsAlertTheFailure()
        {
            using var session = new AppSession();
            session.StartLoggedIn();
            session.Tap("TestAllQuestionsButton");
            // The server stops after the menu tile and before the test type, so the app's fetch
            // fails as it does offline.
            session.StopServer();
            session.Tap("TestType1Button");
            session.Alert("Nie udało się pobrać pytań.");
            session.Tap("TestType2Button");
            session.Alert("Nie udało się pobrać pytań.");
            // Both test types fail the same way, and after the alerts no CustomLoader may stay
            // visible, since Describe prints one as (loading).
            Assert.DoesNotContain("(loading)", session.Screen);
            session.Tap("SyncButton");
            session.Alert("Nie udało się zaktualizować bazy danych.");

            // The restarted server is on the same address with the same store file, so the same
            // SyncButton tap now succeeds.
            session.RestartServer();
            session.Tap("SyncButton");
            session.Alert("Baza danych została zaktualizowana.");

            // The counts are those the server serves: eleven questions in three banks, a PZL bank
            // with at least one question that has a D answer, and a PPP bank saved as the literal
            // [].
            Assert.Equal(11, JsonConvert.DeserializeObject<List<QuestionsViewModel>>(session.File("CollectorsPermissionQuestions.data")).Count);
            Assert.Equal(11, JsonConvert.DeserializeObject<List<QuestionsViewModel>>(session.File("PZSSQuestions.data")).Count);
            Assert.Contains(JsonConvert.DeserializeObject<List<QuestionsViewModel>>(session.File("PZLQuestions.data")), q => q.AnswerD != null);
            Assert.Equal("[]", session.File("PPPQuestions.data"));
            Assert.Equal(11, JsonConvert.DeserializeObject<List<QuestionsViewModel>>(session.File("PSQuestions.data")).Count);
        }

        [Fact]
        public void Ppp_ShowsPreparation_AndWithoutLoginTestPagePushesLogin()
        {
            using var session = new AppSession();
            session.Start();
            session.Tap("Zamknij");
            session.Tap("TestExamButton");
            // Without a login this tap must lead to the login page rather than an update.
            session.Tap("SyncButton");
            session.AssertTop<MainPage>();

            session.Phone.Stop();
            // StartLoggedIn registers a user, seeds the token and starts a new app, so the rest
            // runs logged in.
            session.StartLoggedIn();
            session.Push(new TestVersionSelectorPage(TestKindType.PPP));
            Assert.Contains("OCHRONA OSÓB I MIENIA", session.Screen);
            session.Tap("TestType2Button");
            // For PPP the exam type must alert that the bank is not ready and leave the selector
            // page on top.
            session.Alert("Baza pytań w trakcie opracowywania.");
            session.AssertTop<TestVersionSelectorPage>();
        }

        [Fact]
        public async Task ServiceCalls_ThatNoPageMakes()
        {
            using var session = new AppSession();
            AppSession.Register("admin@example.pl", "haslo123");
            AppSession.Register("usun@example.pl", "haslo123");
            // No app is started here, so the services are awaited directly, without Phone.Run or
            // AppSession.Call.
            var token = (await new AccountWebService().GetToken("admin@example.pl", "haslo123")).access_token;
            var accounts = new AccountWebService();
            var questions = new QuestionsWebService();
            var devices = new MobileDeviceWebService();

            // The admin's token edits another account's password, and GetToken with the new
            // password proves it. After the delete, only the admin is listed.
            Assert.True((await accounts.EditUser(token, new RegistrationViewModel { Login = "usun@example.pl", Password = "zmienione1" })).Status);
            Assert.NotNull(await accounts.GetToken("usun@example.pl", "zmienione1"));
            Assert.True((await accounts.DeleteUser(token, new RegistrationViewModel { Login = "usun@example.pl" })).Status);
            Assert.Equal(new[] { "admin@example.pl" }, (await accounts.GetUsers(token)).Select(u => u.Login));

            Assert.True(await questions.SaveQuestionWPA(token, new CollectorsPermissionQuestionsViewModel { Question = "Nowe?", CorrectAnswer = "A", MasterCategory = "Nowa" }));
            Assert.Contains(await questions.FindCollectorsPermissionQuestionsCategories(token), c => c.Key == "Nowa" && c.Value == 4);
            Assert.True(await questions.DeleteQuestionWPA(token, new CollectorsPermissionQuestionsViewModel { Id = 12 }));
            Assert.True(await questions.SaveQuestionPZSS(token, new PZSSQuestionsViewModel { Id = 1, Question = "Zmienione?" }));
            Assert.Equal("Zmienione?", (await questions.FindPZSSQuestionsFullData(token)).Single(q => q.Id == 1).Question);
            // Deleting an id the store does not hold must report false.
            Assert.False(await questions.DeleteQuestionPZSS(token, new PZSSQuestionsViewModel { Id = 99 }));
            Assert.True(await questions.SaveQuestionPS(token, new PSQuestionsViewModel { Question = "Nowe PS?" }));
            Assert.True(await questions.DeleteQuestionPS(token, new PSQuestionsViewModel { Id = 12 }));
            // After one save and one delete the PS bank must be back at eleven questions.
            Assert.Equal(11, (await questions.FindPSQuestionsFullData(token)).Count);
            Assert.Empty(await questions.FindPppQuestionsCategories(token));

            await devices.RegisterDeviceId(token, new RegisterDeviceViewModel { DeviceId = "urzadzenie-1", PlatformId = 1, MobileAppId = 2 });
            await devices.SendPushNotification(token, new SendPushNotificationViewModel { MessageText = "Witaj", PlatformId = 1, MobileAppId = 2 });
            await devices.SendPushNotification(token, new SendPushNotificationViewModel { MessageText = "Inna aplikacja", PlatformId = 1, MobileAppId = 3 });
            // History is kept per app: only the message sent with MobileAppId 2 comes back, and
            // Assert.Single both checks that there is one and returns it.
            var history = await devices.FindMessageHistory(token, new FindMessageHistoryViewModel { PlatformId = 1, MobileAppId = 2 });
            Assert.Equal("Witaj", Assert.Single(history).MessageText);
        }
    }
}
