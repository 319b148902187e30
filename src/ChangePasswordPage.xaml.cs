/*
 * Runs a two-step password reset. Tapping btnSend validates the login entry and asks
 * AccountWebService to send a code; on success it hides sendCodeGrid and shows resetPassGrid.
 * Tapping btnConfirm validates the code and both password entries, submits the change, and on
 * success leaves the page. Both handlers read the same RegistrationViewModel from BindingContext,
 * and each shows LoaderView while its service call runs. ValidateForm reads the validity that
 * validator behaviors attached to the entries already hold.
 */
using SOLNONEX.Firearm.Behaviors;
using SOLNONEX.Firearm.Models.ViewModels;
using SOLNONEX.Firearm.Services.Web;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLNONEX.Firearm
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangePasswordPage : ContentPage
    {
        /// <summary>
        /// Created once in the constructor and shared by both tap handlers.
        /// </summary>
        private AccountWebService _accountWebService;

        public ChangePasswordPage()
        {
            InitializeComponent();

            // Both handlers cast this back with "as", so a BindingContext of another type yields
            // null and ends in the validation-error alert, not an exception.
            this.BindingContext = new RegistrationViewModel();
            _accountWebService = new AccountWebService();

            NavigationPage.SetHasNavigationBar(this, false);

            TapGestureRecognizer backTap = new TapGestureRecognizer();
            backTap.Tapped += async (s, e) => {
                await this.Navigation.PopAsync();
            };
            BackButton.GestureRecognizers.Add(backTap);

            TapGestureRecognizer sendCodeTap = new TapGestureRecognizer();
            sendCodeTap.Tapped += async (s, e) => {
                var model = (this.BindingContext as RegistrationViewModel);
                // Only the login entry is checked here; the code and password entries belong to
                // the second step.
                if (model != null && ValidateForm(txtLogin))
                {
                    try
                    {
                        LoaderView.IsVisible = true;
                        var result = await _accountWebService.SendCode(null, model);
                        if (!result.Status)
                        {
                            await DisplayAlert("Błąd", result.Message, "OK");
                        }
                        else
                        {
                            await DisplayAlert("Informacja", "Twój kod do zmiany hasła został wysłany.", "OK");

                            // Swapping the grids reveals the second step only after a confirmed
                            // send, so the confirm handler is reachable only through it.
                            sendCodeGrid.IsVisible = false;
                            resetPassGrid.IsVisible = true;

                            LoaderView.IsVisible = false;

                        }
                        // Hides the loader on both the failure and success paths.
                        LoaderView.IsVisible = false;
                    }
                    catch
                    {
                        // Any exception from the service call lands here, shows a generic
                        // server-error alert and hides the loader.
                        await DisplayAlert("Błąd", "Wystąpił błąd serwera. Skontaktuj się z administratorem systemu.", "OK");
                        LoaderView.IsVisible = false;
                    }
                }
                else
                {
                    await DisplayAlert("Błąd", "Popraw błędy walidacji.", "OK");
                }
            };
            btnSend.GestureRecognizers.Add(sendCodeTap);

            TapGestureRecognizer confirmTap = new TapGestureRecognizer();
            confirmTap.Tapped += async (s, e) => {
                var model = (this.BindingContext as RegistrationViewModel);
                // All three second-step entries must pass together before the change is sent.
                if (model != null && ValidateForm(txtCode, txtPassword, txtPasswordSecond))
                {
                    try
                    {
                        LoaderView.IsVisible = true;
                        var result = await _accountWebService.ChangePassword(null, model);
                        if (!result.Status)
                        {
                            await DisplayAlert("Błąd", result.Message, "OK");
                        }
                        else
                        {
                            await DisplayAlert("Informacja", "Twoje hasło zostało zmienione.", "OK");
                            LoaderView.IsVisible = false;
                            // Navigation happens only after the success alert is dismissed,
                            // returning to the previous page.
                            await this.Navigation.PopAsync();
                        }
                        LoaderView.IsVisible = false;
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
            btnConfirm.GestureRecognizers.Add(confirmTap);

            // The two validators are crossed: each gets the other password entry as its
            // BindingContext.
            passwordFieldRequiredValidator.BindingContext = txtPasswordSecond;
            passwordSecondFieldRequiredValidator.BindingContext = txtPassword;

            // The platform's Medium size for a Label is truncated to a whole number before use.
            btnSend.FontSize = (int)Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            btnConfirm.FontSize = (int)Device.GetNamedSize(NamedSize.Medium, typeof(Label));
        }

        /// <summary>
        /// Returns true when no recognised validator reports invalid. Only the four behavior types
        /// listed are counted, matched by exact type, so subclasses and other behaviors are
        /// ignored. Entries without behaviors, or no entries at all, add nothing and therefore
        /// pass.
        /// </summary>
        internal static bool ValidateForm(params Entry[] entries)
        {
            List<bool> validation = new List<bool>();

            foreach (var entry in entries)
            {
                if (entry.Behaviors.Count > 0)
                {
                    foreach (var validator in entry.Behaviors)
                    {
                        if (validator.GetType().Equals(typeof(EmailValidatorBehavior)))
                        {
                            validation.Add((validator as EmailValidatorBehavior).IsValid);
                        }
                        else if (validator.GetType().Equals(typeof(CompareValidationBehavior)))
                        {
                            validation.Add((validator as CompareValidationBehavior).IsValid);
                        }
                        else if (validator.GetType().Equals(typeof(FieldRequiredValidatorBehavior)))
                        {
                            validation.Add((validator as FieldRequiredValidatorBehavior).IsValid);
                        }
                        else if (validator.GetType().Equals(typeof(PasswordValidatorBehavior)))
                        {
                            validation.Add((validator as PasswordValidatorBehavior).IsValid);
                        }
                    }
                }
            }

            // True only when no false was collected. For example, a required validator that passes
            // and a compare validator that fails give [true, false], one false, so the form is
            // invalid.
            return validation.Count(q => !q) == 0;
        }
    }
}
