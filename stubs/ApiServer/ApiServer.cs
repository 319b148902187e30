// Stand-in for the app's web API, which can't be had here: every route that the app's services call,
// answered from the Store. Build is callable from the tests with their own address.
using System.Text.Json;

namespace SOLNONEX.Firearm.ApiServer
{
    public static class ApiServer
    {
        /// <summary>Each bank's route and the action that returns its categories.</summary>
        private static readonly (string Bank, string CategoriesAction)[] Banks =
        {
            ("CollectorsPermissionQuestions", "GetCollectorsPermissionQuestionsCategories"),
            ("Pzssquestions", "GetPzssCategories"),
            ("Pzlquestions", "GetPzlCategories"),
            ("Pppquestions", "GetPppCategories"),
            ("Psquestions", "GetPsCategories")
        };

        /// <summary>The bank each api/Questions action saves into or deletes from.</summary>
        private static readonly Dictionary<string, string> QuestionActions = new Dictionary<string, string>
        {
            { "WPA", "CollectorsPermissionQuestions" },
            { "PZSS", "Pzssquestions" },
            { "PS", "Psquestions" }
        };

        /// <summary>
        /// Builds the server for the given arguments (such as --urls, and --StoreFile for a file that keeps
        /// the accounts and tokens); sent codes are written to mail, the console when it is null.
        /// </summary>
        public static WebApplication Build(string[] args, TextWriter mail = null)
        {
            mail ??= Console.Out;
            var builder = WebApplication.CreateBuilder(args);
            builder.Services.ConfigureHttpJsonOptions(options => options.SerializerOptions.PropertyNamingPolicy = null);
            var app = builder.Build();
            var store = new Store(LoadBanks(), app.Configuration["StoreFile"]);

            app.MapPost("/token", async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                var token = store.Login(form["username"], form["password"], out var expires);
                if (token == null)
                    return Results.BadRequest(new { error = "invalid_grant", error_description = "Nieprawidłowy login lub hasło." });
                return Results.Json(new
                {
                    access_token = token,
                    token_type = "bearer",
                    expires_in = Store.TokenSeconds.ToString(),
                    userName = (string)form["username"],
                    expirationDate = expires
                });
            });

            app.MapPost("/api/Security/RegisterUser", (Registration model) => store.Register(model.Login, model.Password));
            app.MapPost("/api/Security/SendCode", (Registration model) =>
            {
                var code = store.NewCode(model.Login);
                if (code == null)
                    return new RegistrationResult { Status = false, Message = "Nie znaleziono konta o podanym adresie email." };
                lock (mail)
                    mail.WriteLine("code for {0}: {1}", model.Login, code);
                return new RegistrationResult { Status = true, Message = "Kod został wysłany." };
            });
            app.MapPost("/api/Security/ChangePassword", (Registration model) => store.ChangePassword(model.Login, model.Pin, model.Password));

            var secured = app.MapGroup("/api").AddEndpointFilter(async (context, next) =>
            {
                var header = context.HttpContext.Request.Headers.Authorization.ToString();
                var token = header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header.Substring(7) : null;
                return store.IsValidToken(token) ? await next(context) : Results.Unauthorized();
            });

            secured.MapPost("/Security/EditUser", (Registration model) => store.SetPassword(model.Login, model.Password));
            secured.MapPost("/Security/DeleteUser", (Registration model) => store.Delete(model.Login));
            secured.MapGet("/Security/GetUsers", () => store.Users());

            foreach (var (bank, categoriesAction) in Banks)
            {
                secured.MapGet("/" + bank, () => store.Bank(bank));
                secured.MapGet("/" + bank + "/" + categoriesAction, () => store.Categories(bank));
            }

            foreach (var (suffix, bank) in QuestionActions)
            {
                secured.MapPost("/Questions/SaveQuestion" + suffix, (QuestionModel model) => store.SaveQuestion(bank, model));
                secured.MapPost("/Questions/DeleteQuestion" + suffix, (QuestionModel model) => store.DeleteQuestion(bank, model.Id));
            }

            secured.MapPost("/MobileDevice/RegisterDeviceId", (Device model) => store.RegisterDevice(model));
            secured.MapPost("/MobileDevice/SendPushNotification", (Message model) => store.AddMessage(model));
            secured.MapPost("/MobileDevice/FindMessageHistory", (Device model) => store.Messages(model.PlatformId, model.MobileAppId));

            return app;
        }

        /// <summary>The banks from questions.json beside the server, each under its route's name.</summary>
        private static Dictionary<string, List<QuestionModel>> LoadBanks()
        {
            var json = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "questions.json"));
            var banks = JsonSerializer.Deserialize<Dictionary<string, List<QuestionModel>>>(json);
            return Banks.ToDictionary(b => b.Bank, b => banks.TryGetValue(b.Bank, out var list) ? list : new List<QuestionModel>());
        }
    }
}
