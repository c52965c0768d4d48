/*
 * Backs an account sign-up page. The constructor wires four commands and starts most text fields
 * as empty strings. Submit runs ValidateFields first, and only if every check passes does it build
 * a new Account, save it through Account.SaveAccount, pop the modal and show the returned message.
 * The terms and privacy commands request a WebViewPage showing HTML held on AboutViewModel. Cancel
 * just pops the modal.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Xamarin.Forms;

namespace DalleVik
{
    public partial class SignUpViewModel : BaseViewModel
    {
        public SignUpViewModel()
            : base()
        {
            try
            {
                CancelCommand = new Command(Cancel);
                SubmitCommand = new Command(Submit);
                TermsCommand = new Command(ShowTerms);
                PrivacyCommand = new Command(ShowPrivacy);

                // Going from null to empty raises PropertyChanged for each of these fields;
                // ConfirmPassword is not set here and stays null until edited.
                EmailAddress = string.Empty;
                Username = string.Empty;
                Password = string.Empty;

                Referrer = string.Empty;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        ICommand cancelCommand;
        public ICommand CancelCommand
        {
            get { return cancelCommand; }
            protected set
            {
                // Reassigning the same Command instance is silent, because the check compares
                // references.
                if (cancelCommand == value)
                    return;

                cancelCommand = value;
                OnPropertyChanged(new PropertyChangedEventArgs("CancelCommand"));
            }
        }

        ICommand submitCommand;
        public ICommand SubmitCommand
        {
            get { return submitCommand; }
            protected set
            {
                if (submitCommand == value)
                    return;

                submitCommand = value;
                OnPropertyChanged(new PropertyChangedEventArgs("SubmitCommand"));
            }
        }

        ICommand termsCommand;
        public ICommand TermsCommand
        {
            get { return termsCommand; }
            protected set
            {
                if (termsCommand == value)
                    return;

                termsCommand = value;
                OnPropertyChanged(new PropertyChangedEventArgs("TermsCommand"));
            }
        }
        
        ICommand privacyCommand;
        public ICommand PrivacyCommand
        {
            get { return privacyCommand; }
            protected set
            {
                if (privacyCommand == value)
                    return;

                privacyCommand = value;
                OnPropertyChanged(new PropertyChangedEventArgs("PrivacyCommand"));
            }
        }

        string emailAddress;
        public string EmailAddress
        {
            get { return emailAddress; }
            set
            {
                // The check is ordinal, so "Bob" and "bob" differ and both notify, while an
                // identical string is ignored.
                if (string.Equals(emailAddress, value, StringComparison.Ordinal))
                    return;

                emailAddress = value;
                OnPropertyChanged(new PropertyChangedEventArgs("EmailAddress"));
            }
        }

        string username;
        public string Username
        {
            get { return username; }
            set
            {
                if (string.Equals(username, value, StringComparison.Ordinal))
                    return;

                username = value;
                OnPropertyChanged(new PropertyChangedEventArgs("Username"));
            }
        }

        string password;
        public string Password
        {
            get { return password; }
            set
            {
                // Password and ConfirmPassword keep the exact typed text, which is what
                // ValidateFields compares.
                if (string.Equals(password, value, StringComparison.Ordinal))
                    return;

                password = value;
                OnPropertyChanged(new PropertyChangedEventArgs("Password"));
            }
        }

        string confirmPassword;
        public string ConfirmPassword
        {
            get { return confirmPassword; }
            set
            {
                if (string.Equals(confirmPassword, value, StringComparison.Ordinal))
                    return;

                confirmPassword = value;
                OnPropertyChanged(new PropertyChangedEventArgs("ConfirmPassword"));
            }
        }

        string referrer;
        public string Referrer
        {
            get { return referrer; }
            set
            {
                if (string.Equals(referrer, value, StringComparison.Ordinal))
                    return;

                referrer = value;
                OnPropertyChanged(new PropertyChangedEventArgs("Referrer"));
            }
        }

        async void ShowTerms()
        {
            try
            {
                // Requests the page through Messages, passing the title and the static terms HTML
                // as page arguments.
                Messages.RequestPageSend(this, typeof(WebViewPage), new WebPageViewModelArguments { Title = "Terms of Use", Html = AboutViewModel.TermsStatement });
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        async void ShowPrivacy()
        {
            try
            {
                Messages.RequestPageSend(this, typeof(WebViewPage), new WebPageViewModelArguments { Title = "Privacy Policy", Html = AboutViewModel.PrivacyStatement });
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        async void Cancel()
        {
            try
            {
                PopModal();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Account id 0 asks the server to create the account; a refusal such as a taken username
        /// comes back as a validation error and is shown as an alert.
        /// </summary>
        async void Submit()
        {
            try
            {
                // A failed check has already shown its own error, so Submit stops with the form
                // still open.
                if (!await ValidateFields())
                    return;

                // NotificationPreferences starts as an empty list rather than null.
                var account = new Account
                {
                    AccountID = 0,
                    Email = EmailAddress,
                    Username = Username,
                    Password = Password,
                    ReferrerAccountUsername = Referrer,
                    NotificationPreferences = new System.Collections.Generic.List<NotificationPreference>()
                };

                // The string SaveAccount returns is the text shown to the user on success.
                var message = await Account.SaveAccount(account);

                // This is reached only when the save did not throw; the pop is requested before
                // the message is awaited.
                PopModal();
                await ShowMessage("Sign Up", message);
            }
            catch (WebValidationException ex)
            {
                // Server-side rejections are caught here, ahead of the general handler; PopModal
                // was skipped, so the form keeps its values for another try.
                await DisplayAlert(ex);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// The checks run in a fixed order and stop at the first failure, showing one message; for
        /// example, an empty Username with mismatched passwords reports only "Username is
        /// required".
        /// </summary>
        async System.Threading.Tasks.Task<bool> ValidateFields()
        {
            try
            {
                if (String.IsNullOrWhiteSpace(EmailAddress))
                {
                    await ShowErrorMessage("Error", "Email Address is required");
                    return false;
                }

                if (String.IsNullOrWhiteSpace(Username))
                {
                    await ShowErrorMessage("Error", "Username is required");
                    return false;
                }

                if (String.IsNullOrWhiteSpace(Password))
                {
                    await ShowErrorMessage("Error", "Password is required");
                    return false;
                }

                // String inequality is ordinal and case-sensitive; a null ConfirmPassword against
                // "secret" counts as a mismatch.
                if (Password != ConfirmPassword)
                {
                    await ShowErrorMessage("Error", "Passwords do not match");
                    return false;
                }

                // This runs after the whitespace check, so Username is non-null here; "abc" (3)
                // fails, "abcd" passes, and padded text such as " ab " counts its spaces toward
                // the 4.
                if (Username.Length < 4)
                {
                    await ShowErrorMessage("Error", "Username is too short");
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            // This is reached only when a check threw, and the exception is treated as a failed
            // validation, so Submit does not proceed.
            return false;
        }
    }
}
