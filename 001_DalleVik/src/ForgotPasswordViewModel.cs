/*
 * Backs a password-reset page. The constructor wires two commands, and EmailAddress holds what the
 * user types. Submit sends that text as the username of a reset-password-request, then on success
 * pops the modal and shows the server's message. Cancel only pops the modal. Exceptions from each
 * step go to ExceptionHandler rather than escaping.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Xamarin.Forms;

namespace DalleVik
{
    public class ForgotPasswordViewModel : BaseViewModel
    {
        public ForgotPasswordViewModel()
            : base()
        {
            // If creating a command fails, the error goes to ExceptionHandler and that command
            // stays null.
            try
            {
                CancelCommand = new Command(Cancel);
                SubmitCommand = new Command(Submit);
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
                // This is a reference comparison, so assigning the same command instance raises no
                // PropertyChanged.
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

        string emailAddress;
        public string EmailAddress
        {
            get { return emailAddress; }
            set
            {
                // The comparison is ordinal, so only an exact text change notifies; null to ""
                // still counts as a change.
                if (string.Equals(emailAddress, value, StringComparison.Ordinal))
                    return;

                emailAddress = value;
                OnPropertyChanged(new PropertyChangedEventArgs("EmailAddress"));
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

        async void Submit()
        {
            try
            {
                // Whitespace-only input such as "  " is rejected here and never reaches the
                // server.
                if (!String.IsNullOrWhiteSpace(EmailAddress))
                {
                    // The one field is sent under the key username, so it may hold either a
                    // username or an email address, as the error text below asks.
                    var result = await Web.Instance.RequestDataAsync("reset-password-request", new { username = EmailAddress }, false, false);

                    // When result.Exception is set, nothing is shown here and the page stays open.
                    if (result.Exception == null)
                    {
                        var message = result.Data["message"].ToString();

                        PopModal();

                        await ShowMessage("Reset Password", message);
                    }
                }
                else
                    await ShowErrorMessage("Error", "Please type in your Username or Email Address.");
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
    }
}
