/*
 * Builds the sign-in screen. The constructor styles two labels from colored text spans and wires
 * tap gestures that open pages or external sites, toggle a custom checkbox, and sign in. Sign-in
 * asks the account web service for a token and stores it on App.Token. It then persists the login
 * choice and the token through the platform ISaveAndLoad service and pushes the menu page.
 * OnAppearing reads the same "UserData.data" file back to refill the login fields and checkbox, so
 * what sign-in writes is what later populates the screen.
 */
using System;
using Newtonsoft.Json;
using SOLNONEX.Firearm.Interfaces;
using SOLNONEX.Firearm.Models;
using SOLNONEX.Firearm.Services.Web;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLNONEX.Firearm
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class MainPage : ContentPage
	{
		/// <summary>
		/// Created in the constructor and used only by the sign-in tap handler.
		/// </summary>
		AccountWebService _accountWebService;
		public MainPage ()
		{
			try
			{

				// Must run first so the named XAML elements such as lblAppDesc exist before they
				// are styled and given gestures.
				InitializeComponent ();
				_accountWebService = new AccountWebService ();
				NavigationPage.SetHasNavigationBar (this, false);

				// Split into three spans so the middle one can differ in color and size. Each font
				// family is cast to OnPlatform<string>, so a resource of another type throws and
				// the rest of the constructor is skipped by the empty catch.
				var description = new FormattedString ();
				description.Spans.Add (new Span {
					Text = "Dla ubiegających się o broń do celów sportowych, kolekcjonerskich i do celów łowieckich. Darmowe testy i ćwiczenia do egzaminu na patent oraz do egzaminu kolekcjonerskiego zdawanego przed Policją zapewniony przez najpopularniejszy ogólnopolski klub strzelecki - ",
					ForegroundColor = Color.FromHex ("a8a7a8"),
					FontSize = Device.GetNamedSize (NamedSize.Small, typeof(Label)),
					FontFamily = (OnPlatform<string>)Application.Current.Resources ["NormalFont"]
				});
				description.Spans.Add (new Span {
					Text = "Klub Sportowy Sokół. ",
					ForegroundColor = Color.FromHex ("cf213a"),
					FontSize = Device.GetNamedSize (NamedSize.Default, typeof(Label)),
					FontFamily = (OnPlatform<string>)Application.Current.Resources ["NormalFont"]
				});
				description.Spans.Add (new Span {
					Text = "Aplikacja zawiera aktualne pytania egzaminacyjne na egzamin teoretyczny dla broni kolekcjonerskiej, sportowej, oraz na egzamin - test dla kandydata (egzamin mający na celu uzyskanie podstawowych uprawnień do wykonywania polowania) - niezbędny do uzyskania pozwolenia na broń do celów łowieckich.",
					ForegroundColor = Color.FromHex ("a8a7a8"),
					FontSize = Device.GetNamedSize (NamedSize.Small, typeof(Label)),
					FontFamily = (OnPlatform<string>)Application.Current.Resources ["NormalFont"]
				});

				lblAppDesc.FormattedText = description;


				var registrationText = new FormattedString ();

				registrationText.Spans.Add (new Span {
					Text = "Nie masz konta? ",
					FontAttributes = FontAttributes.Italic,
					ForegroundColor = Color.FromHex ("a8a7a8"),
					FontSize = Device.GetNamedSize (NamedSize.Small, typeof(Label)),
					FontFamily = (OnPlatform<string>)Application.Current.Resources ["ItalicFont"]
				});
				registrationText.Spans.Add (new Span {
					Text = "Zarejestruj się. ",
					FontAttributes = FontAttributes.Bold,
					ForegroundColor = Color.FromHex ("cf213a"),
					FontSize = Device.GetNamedSize (NamedSize.Default, typeof(Label)),
					FontFamily = (OnPlatform<string>)Application.Current.Resources ["NormalFont"]
				});
 
				lblRegistrationText.FormattedText = registrationText;

				var tapChangePassword = new TapGestureRecognizer ();
				tapChangePassword.Tapped += async (s, e) => {
					await Navigation.PushAsync (new ChangePasswordPage ());
				};
				ChangePasswordButton.GestureRecognizers.Add (tapChangePassword);

				var tapSignIn = new TapGestureRecognizer ();
				tapSignIn.Tapped += async (s, e) => {
					LoaderView.IsVisible = true;
					try {
						// A throwing token request is tried once more; if the second attempt also
						// throws, the outer catch shows the generic failure alert.
						try {
							App.Token = await _accountWebService.GetToken (txtLogin.Text, txtPassword.Text);
						} catch {
							App.Token = await _accountWebService.GetToken (txtLogin.Text, txtPassword.Text);
						}

						// A null token returned without an exception leads to the invalid email or
						// password alert instead of the generic failure alert.
						if (App.Token != null) {

							// Both branches write the same two files and then navigate; only the
							// async or sync storage calls differ. The email is stored only when
							// the checkbox is ticked, otherwise null is written with SaveLogonData
							// false.
							if (DependencyService.Get<ISaveAndLoad>().IsAcync()) {
								await DependencyService.Get<ISaveAndLoad>().SaveTextAsync ("UserData.data", JsonConvert.SerializeObject (
									new UserAccount {
										Email = chkSaveLogonData.IsChecked ? txtLogin.Text : null,
										SaveLogonData = chkSaveLogonData.IsChecked
									}));
								await DependencyService.Get<ISaveAndLoad>().SaveTextAsync ("UserToken.data", JsonConvert.SerializeObject (App.Token));
								await Navigation.PushAsync (new MenuPage ());
							} else {
								DependencyService.Get<ISaveAndLoad>().SaveText ("UserData.data", JsonConvert.SerializeObject (
									new UserAccount {
										Email = chkSaveLogonData.IsChecked ? txtLogin.Text : null,
										SaveLogonData = chkSaveLogonData.IsChecked
									}));
								DependencyService.Get<ISaveAndLoad>().SaveText ("UserToken.data", JsonConvert.SerializeObject (App.Token));
								await Navigation.PushAsync (new MenuPage ());
							}

						} else {
							await DisplayAlert ("Uwaga", "Podany Email lub Hasło nie są prawidłowe.", "OK");
						}
					} catch (Exception) {
						await DisplayAlert ("Uwaga", "Logowanie nie powiodło się.", "OK");
					} finally {
						// Runs after success, the invalid-credentials alert or an exception, so
						// the loader overlay is hidden in every case.
						LoaderView.IsVisible = false;
					}

				};
				btnSignIn.GestureRecognizers.Add (tapSignIn);

				var chkTapGesture = new TapGestureRecognizer ();
				// Flips IsChecked on the tapped sender; a sender that is not a CustomCheckbox is
				// ignored.
				chkTapGesture.Tapped += (s, e) => {
					var checkbox = s as CustomCheckbox;
					if (checkbox != null) {
						if (checkbox.IsChecked)
							checkbox.IsChecked = false;
						else
							checkbox.IsChecked = true;
					}
				};
				chkSaveLogonData.GestureRecognizers.Add (chkTapGesture);

				var tapEvents = new TapGestureRecognizer ();

				tapEvents.Tapped += (s, e) => {
					// Handle the tap
					Device.OpenUri (new System.Uri ("http://www.shootingclub.example/spotkania/"));
				};
				btnEvents.GestureRecognizers.Add (tapEvents);

				var tapRegistration = new TapGestureRecognizer ();

				tapRegistration.Tapped += async (s, e) => {
					// Handle the tap
					await Navigation.PushAsync (new RegistrationPage ());
				};
				lblRegistrationText.GestureRecognizers.Add (tapRegistration);

				// GetNamedSize returns a double that the cast truncates, so a size of 18.7 becomes
				// 18 before being assigned.
				btnEvents.FontSize = (int)Device.GetNamedSize (NamedSize.Medium, typeof(Label));
				btnSignIn.FontSize = (int)Device.GetNamedSize (NamedSize.Medium, typeof(Label));
				chkSaveLogonData.FontSize = (int)Device.GetNamedSize (NamedSize.Small, typeof(Label));
				var tapSOLNONEX = new TapGestureRecognizer ();

				tapSOLNONEX.Tapped += (s, e) => {
					// Handle the tap
					Device.OpenUri (new System.Uri ("http://www.shootingclub.example/"));
				};
				generalWWWButton.GestureRecognizers.Add (tapSOLNONEX);
				// One recognizer is attached to two views, so tapping either the site button or
				// the description opens the same page.
				lblAppDesc.GestureRecognizers.Add (tapSOLNONEX);
			} catch {

			}
		}

		/// <summary>
		/// Any failure while loading or deserializing is swallowed, leaving the fields and checkbox
		/// as they were.
		/// </summary>
		protected override async void OnAppearing ()
		{
			try {
				base.OnAppearing ();

				if (DependencyService.Get<ISaveAndLoad> ().IsAcync ()) {
					var userdata = JsonConvert.DeserializeObject<UserAccount> (await DependencyService.Get<ISaveAndLoad> ().LoadTextAsync ("UserData.data"));
					// When deserialization yields null, the checkbox defaults to checked, so the
					// next sign-in stores the email unless the user unticks it.
					if (userdata != null) {
						chkSaveLogonData.IsChecked = userdata.SaveLogonData;
						txtLogin.Text = userdata.Email;
						txtPassword.Text = userdata.UserPassword;
					} else
						chkSaveLogonData.IsChecked = true;
				} else {
					var userdata = JsonConvert.DeserializeObject<UserAccount> (DependencyService.Get<ISaveAndLoad> ().LoadText ("UserData.data"));
					if (userdata != null) {
						chkSaveLogonData.IsChecked = userdata.SaveLogonData;
						txtLogin.Text = userdata.Email;
						txtPassword.Text = userdata.UserPassword;
					} else
						chkSaveLogonData.IsChecked = true;
				}

			} catch {

			}
		}


	}
}
