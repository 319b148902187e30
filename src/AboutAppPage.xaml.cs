/*
 * An about screen that hides the navigation bar, goes back to the previous page when the back
 * image is tapped, and opens an external web address when the link label is tapped. The
 * constructor also builds a paragraph from styled spans and sets a registration view model as the
 * binding context. A helper checks form entries by collecting the IsValid flag of each recognised
 * validator behaviour attached to them.
 */
namespace SOLNONEX.Firearm
{
    using Services.Web;
    using System.Collections.Generic;
    using System.Linq;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutAppPage : ContentPage
    {
        private AccountWebService _accountWebService;

        public AboutAppPage()
        {
            InitializeComponent();

            // Bindings declared in the XAML resolve against this view model.
            this.BindingContext = new Models.ViewModels.RegistrationViewModel();
            _accountWebService = new AccountWebService();
            // With the bar hidden, the tapped back image is the on-page way back; PopAsync expects
            // this page to have been pushed onto a navigation stack.
            NavigationPage.SetHasNavigationBar(this, false);

            var BackButtonImageTapGestureRecognizer = new TapGestureRecognizer();
            BackButtonImageTapGestureRecognizer.Tapped += async (s, e) =>
            {
                await this.Navigation.PopAsync();
            };
            BackButton.GestureRecognizers.Add(BackButtonImageTapGestureRecognizer);

            var companyWWWTapGestureRecognizer = new TapGestureRecognizer();
            companyWWWTapGestureRecognizer.Tapped += (s, e) =>
            {
                Xamarin.Forms.Device.OpenUri(new System.Uri("http://www.softwarehouse.example/"));
            };
            btnMPEDWWW.GestureRecognizers.Add(companyWWWTapGestureRecognizer);

            // The cast to int drops any fractional part of the platform's medium size before it is
            // assigned.
            btnMPEDWWW.FontSize = (int)Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            // The spans alternate small grey text with default-size red text for the two names.
            // Each span reads the NormalFont resource, which must exist and be an
            // OnPlatform<string>, or the constructor throws.
            FormattedString formattedString = new FormattedString();
            formattedString.Spans.Add(new Span() {
                Text = "Aplikacja mobilna została wykonana na zlecenie ",
                ForegroundColor =  Color.FromHex("a8a7a8"),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                FontFamily = (OnPlatform<string>)Application.Current.Resources["NormalFont"]});

            formattedString.Spans.Add(new Span() { Text = "Klubu Przykładowego ", ForegroundColor = Color.FromHex("cf213a"), FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)), FontFamily = (OnPlatform<string>)Application.Current.Resources["NormalFont"]});

            formattedString.Spans.Add(new Span() { Text = "przez firmę ", ForegroundColor = Color.FromHex("a8a7a8"), FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), FontFamily = (OnPlatform<string>)Application.Current.Resources["NormalFont"]});
            formattedString.Spans.Add(new Span() { Text = "Przykładowa Firma Informatyczna", ForegroundColor = Color.FromHex("cf213a"), FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)), FontFamily = (OnPlatform<string>)Application.Current.Resources["NormalFont"]});
            formattedString.Spans.Add(new Span() { Text = ", która zajmuje się tworzeniem oprogramowania komputerowego oraz utrzymaniem i rozwojem systemów informatycznych.", ForegroundColor = Color.FromHex("a8a7a8"), FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), FontFamily = (OnPlatform<string>)Application.Current.Resources["NormalFont"]});
            companyDesc.FormattedText = formattedString;
        }

        /// <summary>
        /// Adds one flag per recognised validator behaviour; entries without behaviours, and
        /// behaviours of other types, add nothing.
        /// </summary>
        private bool ValidateForm(params Entry[] entries)
        {
            List<bool> isValid = new List<bool>();

            foreach (var entry in entries)
            {
                if (entry.Behaviors.Count > 0)
                {
                    foreach (var behavior in entry.Behaviors)
                    {
                        // GetType().Equals compares exact types, so subclasses of these validator
                        // behaviours are not matched and are skipped.
                        if (behavior.GetType().Equals(typeof(Behaviors.EmailValidatorBehavior)))
                        {
                            isValid.Add((behavior as Behaviors.EmailValidatorBehavior).IsValid);
                        }
                        else if (behavior.GetType().Equals(typeof(Behaviors.CompareValidationBehavior)))
                        {
                            isValid.Add((behavior as Behaviors.CompareValidationBehavior).IsValid);
                        }
                        else if (behavior.GetType().Equals(typeof(Behaviors.FieldRequiredValidatorBehavior)))
                        {
                            isValid.Add((behavior as Behaviors.FieldRequiredValidatorBehavior).IsValid);
                        }
                        else if (behavior.GetType().Equals(typeof(Behaviors.PasswordValidatorBehavior)))
                        {
                            isValid.Add((behavior as Behaviors.PasswordValidatorBehavior).IsValid);
                        }
                    }
                }
            }
            // True when no flag is false: flags {true, false} give false, and an empty list, with
            // no entries or no recognised behaviours, gives true.
            return isValid.Count(q => q == false) == 0;
        }
    }
}
