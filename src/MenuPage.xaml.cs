/*
 * Builds the app's main menu page: it wires tap handlers on XAML elements to page navigation or
 * external web links, fills the description label, and sizes the icons from the page width. Login
 * state comes from a token file read by TryLogin. The constructor waits for that read so it can
 * decide whether to show the welcome popup, and OnAppearing repeats it each time the page returns.
 * App.Token is the state shared with the rest of the app; the logout handler clears both it and
 * the saved file.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http;
using System.Net.Http.Headers;
using SOLNONEX.Firearm.Services.Web;
using SOLNONEX.Firearm.Enums;
using SOLNONEX.Firearm.Models;
using System.Dynamic;
using Newtonsoft.Json;
using SOLNONEX.Firearm.Interfaces;

namespace SOLNONEX.Firearm
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MenuPage : ContentPage
	{
        QuestionsWebService _questionsWebService;

        /// <summary>
        /// Has no change notification; OnSizeAllocated computes it and then assigns the page as
        /// BindingContext so the XAML can bind to it.
        /// </summary>
        public Double IconSize { get; set; }

        /// <summary>
        /// The token is re-read on every appearance, so the logout icon follows an expired or
        /// cleared token after returning from other pages.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            await TryLogin();
            

            if (App.Token == null)
            {
                LogoutButton.IsVisible = false;
            }
            else
            {
                LogoutButton.IsVisible = true;
            }
        }


        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Half of the width minus 88, capped at 120 on UWP and 140 elsewhere. For example, a
            // width of 400 gives 156, capped to 140 off UWP; a width of 300 gives 106, which is
            // kept. Widths below 88 give a negative value.
            IconSize = (((width) - 88) / 2 > (Device.RuntimePlatform == Device.UWP ? 120 : 140) ? (Device.RuntimePlatform == Device.UWP ? 120 : 140) : (width - 88) / 2);
            
            this.BindingContext = this;
        }

        public MenuPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            _questionsWebService = new QuestionsWebService();

            // Blocks until the token load finishes so App.Token is settled before the popup
            // decision below.
            Task.Run(async () =>
            {
                await TryLogin();
            }).Wait();

            // Without a restored token the icon is hidden and the welcome popup shown; with one the
            // icon stays visible by its XAML default.
            if (App.Token == null)
            {
                LogoutButton.IsVisible = false;
                BlackBackground.IsVisible = true;
                Popup.IsVisible = true;
            }
            // The constructor leaves the loader visible after TryLogin has hidden it; the TryLogin
            // call in OnAppearing hides it again when it finishes.
            LoaderView.IsVisible = true;
            TapGestureRecognizer tapBackButton = new TapGestureRecognizer();
            tapBackButton.Tapped += async (s, e) => {
                await Navigation.PopAsync();
            };
            BackButton.GestureRecognizers.Add(tapBackButton);

            // The TestAllQuestionsButton element opens the selector for the Collectors kind, and
            // TestExamButton (below) opens it for the PZSS kind.
            TapGestureRecognizer tapCollectorsRecognizer = new TapGestureRecognizer();
            tapCollectorsRecognizer.Tapped += async (s, e) => {
                await Navigation.PushAsync(new TestVersionSelectorPage(TestKindType.Collectors));
            };
            TestAllQuestionsButton.GestureRecognizers.Add(tapCollectorsRecognizer);

            TapGestureRecognizer tapPZSSRecognizer = new TapGestureRecognizer();
            tapPZSSRecognizer.Tapped += async (s, e) => {
                await Navigation.PushAsync(new TestVersionSelectorPage(TestKindType.PZSS));
            };
            TestExamButton.GestureRecognizers.Add(tapPZSSRecognizer);

            TapGestureRecognizer tapLogoutRecognizer = new TapGestureRecognizer();
            // Logging out asks for confirmation first and clears both the in-memory and the saved token.
            tapLogoutRecognizer.Tapped += async (s, e) => {
                if (await DisplayAlert("Pytanie", "Czy chcesz się wylogować?", "Tak", "Nie"))
                {
                    App.Token = null;
                    // The storage service reports whether it needs the async API, and each load
                    // and save here branches on that.
                    if (DependencyService.Get<ISaveAndLoad>().IsAcync())
                        await DependencyService.Get<ISaveAndLoad>().SaveTextAsync("UserToken.data", "");
                    else
                        DependencyService.Get<ISaveAndLoad>().SaveText("UserToken.data", "");
                    LogoutButton.IsVisible = false;
                }
            };
            LogoutButton.GestureRecognizers.Add(tapLogoutRecognizer);


            // This handler and the other link handlers below only open a web address through
            // Device.OpenUri; they do not navigate within the app.
            TapGestureRecognizer tapHowToStart = new TapGestureRecognizer();
            tapHowToStart.Tapped += (s, e) => {
                Device.OpenUri(new Uri("http://www.klub-przyklad.example/zrob-pozwolenie-na-bron/"));
            };
            HowToStartButton.GestureRecognizers.Add(tapHowToStart);


            TapGestureRecognizer tapJoinUs = new TapGestureRecognizer();
            tapJoinUs.Tapped += (s, e) => {
                Device.OpenUri(new Uri("http://www.klub-przyklad.example/zapisz-sie/"));
            };
            JoinUsButton.GestureRecognizers.Add(tapJoinUs);

            TapGestureRecognizer tapHowToCollector = new TapGestureRecognizer();
            tapHowToCollector.Tapped += (s, e) => {
                Device.OpenUri(new Uri("http://www.klub-przyklad.example/jak-uzyskac-pozwolenie-do-celow-sportowych/"));
            };
            HowToCollectorsButton.GestureRecognizers.Add(tapHowToCollector);

            TapGestureRecognizer tapHowToPZSS = new TapGestureRecognizer();
            tapHowToPZSS.Tapped += (s, e) => {
                Device.OpenUri(new Uri("http://www.klub-przyklad.example/jak-uzyskac-pozwolenie-do-celow-kolekcjonerskich/"));
            };
            HowToPZSSButton.GestureRecognizers.Add(tapHowToPZSS);

            TapGestureRecognizer tapDocuments = new TapGestureRecognizer();
            tapDocuments.Tapped += (s, e) => {
                Device.OpenUri(new Uri("http://www.klub-przyklad.example/przepisy-formalno-prawne/"));
            };
            DocumentsButton.GestureRecognizers.Add(tapDocuments);

            TapGestureRecognizer tapAboutApp = new TapGestureRecognizer();
            tapAboutApp.Tapped += async (s, e) => {
                await Navigation.PushAsync(new AboutAppPage());
            };
            AboutAppButton.GestureRecognizers.Add(tapAboutApp);

            TapGestureRecognizer tapGeneralWWW = new TapGestureRecognizer();
            tapGeneralWWW.Tapped += (s, e) =>
            {
                Device.OpenUri(new Uri("http://www.klub-przyklad.example/"));
            };
            generalWWWButton.GestureRecognizers.Add(tapGeneralWWW);

            // Three spans: the middle one is red at the default size, and the outer two are black
            // and small. All three take the "NormalFont" resource, and that cast throws if the key
            // is missing or holds another type.
            var opisAplikacji = new FormattedString();
            opisAplikacji.Spans.Add(new Span {
                Text = "Dla ubiegających się o broń do celów sportowych, kolekcjonerskich i do celów łowieckich. Darmowe testy i ćwiczenia do egzaminu na patent oraz do egzaminu kolekcjonerskiego zdawanego przed Policją zapewniony przez najpopularniejszy ogólnopolski klub strzelecki - ",
                ForegroundColor = Color.FromHex("000000"),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                FontFamily = (OnPlatform<string>)Application.Current.Resources["NormalFont"]
            });
            opisAplikacji.Spans.Add(new Span
            {
                Text = "Klub Sportowy Przykład. ",
                ForegroundColor = Color.FromHex("cf213a"),
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                FontFamily = (OnPlatform<string>)Application.Current.Resources["NormalFont"]
            });
            opisAplikacji.Spans.Add(new Span
            {
                Text = "Aplikacja zawiera aktualne pytania egzaminacyjne na egzamin teoretyczny dla broni kolekcjonerskiej, sportowej, oraz na egzamin - test dla kandydata (egzamin mający na celu uzyskanie podstawowych uprawnień do wykonywania polowania) - niezbędny do uzyskania pozwolenia na broń do celów łowieckich.",
                ForegroundColor = Color.FromHex("000000"),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                FontFamily = (OnPlatform<string>)Application.Current.Resources["NormalFont"]
            });
            lblAppDesc.FormattedText = opisAplikacji;
            // The named size is a double, and the Int32 cast drops its fraction before the value
            // is assigned back.
            btnEvents.FontSize = (Int32)(Device.GetNamedSize(NamedSize.Medium, typeof(Label)));
            btnClosePopup.FontSize =(Int32)(Device.GetNamedSize(NamedSize.Medium, typeof(Label)));

            

            TapGestureRecognizer eventTap = new TapGestureRecognizer();
            eventTap.Tapped += (s, e) =>
            {
                Device.OpenUri(new Uri("http://www.klub-przyklad.example/spotkania/"));
            };
            btnEvents.GestureRecognizers.Add(eventTap);

            TapGestureRecognizer closePopupTap = new TapGestureRecognizer();
            // Hides the overlay and the popup together; the constructor shows them only when no
            // token was restored.
            closePopupTap.Tapped += (s, e) =>
            {
                BlackBackground.IsVisible = false;
                Popup.IsVisible = false;
            };
            btnClosePopup.GestureRecognizers.Add(closePopupTap);
        }



        /// <summary>
        /// Loads the saved token into App.Token and drops it if it has expired. Any failure, such
        /// as a missing file, malformed JSON or a storage error, is caught and leaves the user
        /// logged out with the loader hidden.
        /// </summary>
        private async Task TryLogin()
        {
            try
            {
                LoaderView.IsVisible = true;
                UserAccountToken obj = null;
                if (DependencyService.Get<ISaveAndLoad>().IsAcync())
                {
                    obj =
                    JsonConvert.DeserializeObject<UserAccountToken>(
                        await DependencyService.Get<ISaveAndLoad>().LoadTextAsync("UserToken.data"));
                }
                else
                {
                    obj =
                    JsonConvert.DeserializeObject<UserAccountToken>(
                        DependencyService.Get<ISaveAndLoad>().LoadText("UserToken.data"));
                }

                // When deserialization yields null, App.Token is left as it was rather than
                // cleared, so a value set to null at logout stays null.
                if (obj != null)
                {
                    App.Token = obj;
                    // A token whose expirationDate equals the current local time already counts as
                    // expired, because the comparison is <=.
                    if
                    (
                        (
                        (App.Token != null ? App.Token.expirationDate <= DateTime.Now : false)
                        ))
                    {
                        App.Token = null;
                    }
                }
                LoaderView.IsVisible = false;

            }
            catch (Exception e)
            {
                App.Token = null;
                LoaderView.IsVisible = false;
            }
        }
	}
}
