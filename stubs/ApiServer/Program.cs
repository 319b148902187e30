// Stand-in for the app's web API, which can't be had here: started as
// dotnet run --project stubs/ApiServer -- --urls http://127.0.0.1:5000
using SOLNONEX.Firearm.ApiServer;

var app = ApiServer.Build(args);
app.Run();
