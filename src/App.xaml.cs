using SOLNONEX.Firearm.Interfaces;
using SOLNONEX.Firearm.Models;
using SOLNONEX.Firearm.Services.Storage;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLNONEX.Firearm
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        /// <summary>
        /// The logged-in user's token; null when nobody is logged in.
        /// </summary>
        public static UserAccountToken Token { get; set; }

        public App()
        {
            InitializeComponent();

            DependencyService.Register<ISaveAndLoad, SaveAndLoad>();

            // The menu comes first: it restores a saved login and leads to the login page.
            MainPage = new NavigationPage(new MenuPage());
        }
    }
}
