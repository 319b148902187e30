using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using SOLNONEX.Firearm.Models;
using SOLNONEX.Firearm.Models.ViewModels;
using SOLNONEX.Firearm.PhoneHost;
using SOLNONEX.Firearm.Services.Web;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SOLNONEX.Firearm.Tests
{
    /// <summary>
    /// One test's world: the stub API server on a free loopback port, an empty data folder, and the
    /// app started through the phone host on the test's thread.
    /// </summary>
    public sealed class AppSession : IDisposable
    {
        private readonly SynchronizationContext _previousContext = SynchronizationContext.Current;
        private WebApplication _server;
        private readonly string _address;

        public StringWriter Mail { get; } = new StringWriter();
        public StringWriter Opened { get; } = new StringWriter();
        private readonly string _tempFolder = Directory.CreateTempSubdirectory("solnonex-").FullName;
        /// <summary>The local data folder; it does not exist until the app saves a file, as on a new device.</summary>
        public string DataFolder => Path.Combine(_tempFolder, "data");
        public Phone Phone { get; private set; }

        public AppSession()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataFolder);
            _address = StartServer("http://127.0.0.1:0");
            Environment.SetEnvironmentVariable("SOLNONEX_API_URL", _address + "/");
        }

        /// <summary>Starts the stub server on the given address, its accounts and tokens kept in the temp folder.</summary>
        private string StartServer(string url)
        {
            var args = new[] { "--urls", url, "--Logging:LogLevel:Default", "Warning", "--StoreFile", Path.Combine(_tempFolder, "store.json") };
            _server = ApiServer.ApiServer.Build(args, Mail);
            Task.Run(() => _server.StartAsync()).GetAwaiter().GetResult();
            return _server.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
        }

        /// <summary>Stops the stub server and starts a new one on the same address, as a new run of start-app.sh does.</summary>
        public void RestartServer()
        {
            StopServer();
            StartServer(_address);
        }

        /// <summary>Stops the stub server, so that the app's calls fail as they do offline.</summary>
        public void StopServer() => Task.Run(() => _server.StopAsync()).GetAwaiter().GetResult();

        /// <summary>Starts the app as a new process would: no token in memory, the saved files kept.</summary>
        public Phone Start()
        {
            Phone?.Stop();
            App.Token = null;
            Phone = Phone.Start(Opened);
            return Phone;
        }

        public string Screen => Phone.Screen();

        public void Tap(string name) => Assert.True(Phone.Tap(name), "not on the screen: " + name + "\n" + Screen);

        public void Type(string name, string text) => Assert.True(Phone.Type(name, text), "no entry " + name + "\n" + Screen);

        /// <summary>Asserts the waiting alert's message and answers it.</summary>
        public void Alert(string message, string button = "OK")
        {
            Assert.True(Phone.Alert != null, "no alert\n" + Screen);
            Assert.Equal(message, Phone.Alert.Message);
            Assert.True(Phone.Answer(button));
        }

        public void Push(Page page) => Phone.Run(() => Phone.App.MainPage.Navigation.PushAsync(page));

        public void AssertTop<T>() => Assert.True(Phone.Top is T, "top is " + Phone.Top?.GetType().Name + "\n" + Screen);

        public string LastCode(string login) => Regex.Matches(Mail.ToString(), "code for " + Regex.Escape(login) + ": (\\d+)").Last().Groups[1].Value;

        public string File(string name) => System.IO.File.ReadAllText(Path.Combine(DataFolder, name));

        /// <summary>Puts a file into the data folder as the app would have saved it.</summary>
        public void Seed(string name, object value)
        {
            Directory.CreateDirectory(DataFolder);
            System.IO.File.WriteAllText(Path.Combine(DataFolder, name), JsonConvert.SerializeObject(value));
        }

        public static RegistrationViewModel Register(string login, string password)
        {
            var model = new RegistrationViewModel { Login = login, Password = password, PasswordSecond = password };
            Assert.True(Call(() => new AccountWebService().RegisterUser(null, model)).Status);
            return model;
        }

        /// <summary>A service call made off the app's UI loop, which runs only inside the phone's commands.</summary>
        public static T Call<T>(Func<Task<T>> call) => Task.Run(call).GetAwaiter().GetResult();

        /// <summary>A registered user whose token is saved, so the started app is logged in.</summary>
        public Phone StartLoggedIn(string login = "anna@example.pl")
        {
            Register(login, "haslo123");
            var token = Call(() => new AccountWebService().GetToken(login, "haslo123"));
            Seed("UserToken.data", token);
            return Start();
        }

        /// <summary>From a fresh menu to the login page: close the popup, open a test without a login.</summary>
        public void OpenLoginPage()
        {
            Tap("Zamknij");
            Tap("TestAllQuestionsButton");
            Tap("TestType1Button");
            AssertTop<MainPage>();
        }

        /// <summary>Fills the registration page and taps its button.</summary>
        public void FillRegistration(string login, string password, string passwordSecond)
        {
            Type("txtLogin", login);
            Type("txtPassword", password);
            Type("txtPasswordSecond", passwordSecond);
            Tap("Zarejestruj");
        }

        public void LogIn(string login, string password)
        {
            Type("txtLogin", login);
            Type("txtPassword", password);
            Tap("Zaloguj się");
        }

        public void Dispose()
        {
            Phone?.Stop();
            App.Token = null;
            SynchronizationContext.SetSynchronizationContext(_previousContext);
            StopServer();
            Environment.SetEnvironmentVariable("SOLNONEX_API_URL", null);
            Directory.Delete(_tempFolder, true);
        }
    }
}
