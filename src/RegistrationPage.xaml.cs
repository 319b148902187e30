/*
 * Runs the sign-up screen. The entries are bound to a RegistrationViewModel and checked through
 * ChangePasswordPage.ValidateForm. A tap on the register button then sends the model to
 * AccountWebService.RegisterUser while a loading overlay is shown. A false Status shows the
 * server's message and keeps the page; success shows a confirmation and pops back. Any exception
 * shows a general server error instead.
 */
using SOLNONEX.Firearm.Models.ViewModels;
using SOLNONEX.Firearm.Services.Web;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLNONEX.Firearm
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegistrationPage : ContentPage
    {
        private AccountWebService _accountWebService;

        public RegistrationPage()
        {
            InitializeComponent();

            // The entries bind Login, Password and PasswordSecond on this model.
            this.BindingContext = new RegistrationViewModel();
            _accountWebService = new AccountWebService();

            NavigationPage.SetHasNavigationBar(this, false);

            TapGestureRecognizer backTap = new TapGestureRecognizer();
            backTap.Tapped += async (s, e) => {
                await this.Navigation.PopAsync();
            };
            BackButton.GestureRecognizers.Add(backTap);

            TapGestureRecognizer registerTap = new TapGestureRecognizer();
            registerTap.Tapped += async (s, e) => {
                var model = (this.BindingContext as RegistrationViewModel);
                if (model != null && ChangePasswordPage.ValidateForm(txtLogin, txtPassword, txtPasswordSecond))
                {
                    try
                    {
                        LoaderView.IsVisible = true;
                        var result = await _accountWebService.RegisterUser(null, model);
                        // The overlay is hidden as soon as the call returns and before either
                        // alert; in the catch it is hidden only after the error alert has been
                        // dismissed.
                        LoaderView.IsVisible = false;
                        if (!result.Status)
                        {
                            await DisplayAlert("Błąd", result.Message, "OK");
                        }
                        else
                        {
                            await DisplayAlert("Informacja", "Twoje konto zostało utworzone. Możesz się zalogować.", "OK");
                            // DisplayAlert is awaited, so the page pops only after the user has
                            // closed the confirmation.
                            await this.Navigation.PopAsync();
                        }
                    }
                    catch
                    {
                        await DisplayAlert("Błąd", "Wystąpił błąd serwera. Skontaktuj się z administratorem systemu.", "OK");
                        LoaderView.IsVisible = false;
                    }
                }
                else
                {
                    await DisplayAlert("Błąd", "Popraw błędy walidacji.", "OK");
                }
            };
            btnRegister.GestureRecognizers.Add(registerTap);

            // As on ChangePasswordPage, each password validator reads the other password entry.
            passwordFieldRequiredValidator.BindingContext = txtPasswordSecond;
            // Giving each validator an Entry as BindingContext makes ValidatorBehavior subscribe
            // to that entry's TextChanged, so both password checks are run again whenever either
            // entry changes.
            passwordSecondFieldRequiredValidator.BindingContext = txtPassword;

            // GetNamedSize returns a double; the cast to int drops any fraction before it is used
            // as the font size.
            btnRegister.FontSize = (int)Device.GetNamedSize(NamedSize.Medium, typeof(Label));
        }
    }
}
