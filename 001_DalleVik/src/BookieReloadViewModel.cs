/*
 * Backs a modal form with cancel and submit commands and bindable message and button text, raising
 * change notifications through the base view model. Cancel closes the modal through PopModal.
 * Submit and LoadData both await Account.GetAccount. Every command and load path sends exceptions
 * to ExceptionHandler instead of letting them escape.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using Xamarin.Forms;
using Toasts.Forms.Plugin.Abstractions;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;

namespace DalleVik
{
    public class BookieReloadViewModel : BaseViewModel
    {
        private ICommand cancelCommand;
        private ICommand submitCommand;
        private string messageText;
        private string buttonText;

        /// <summary>
        /// The commands are created once, here. If creating one throws, the error is reported and
        /// any command not yet assigned stays null.
        /// </summary>
        public BookieReloadViewModel()
        {
            try
            {
                CancelCommand = new Command(Cancel);
                SubmitCommand = new Command(Submit);
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }

        public ICommand CancelCommand
        {
            get { return cancelCommand; }
            // The setter is protected, so only this class or a subclass can swap the command.
            // Assigning the same instance raises no notification.
            protected set
            {
                if (cancelCommand == value)
                    return;

                cancelCommand = value;
                OnPropertyChanged(new PropertyChangedEventArgs("CancelCommand"));
            }
        }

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

        public string MessageText
        {
            get { return messageText; }
            set
            {
                // The comparison is ordinal, so any change in case or characters raises a
                // notification. An identical string, or null replaced by null, raises none.
                if (string.Equals (messageText, value, StringComparison.Ordinal))
                    return;

                messageText = value;
                OnPropertyChanged(new PropertyChangedEventArgs("MessageText"));
            }
        }

        public string ButtonText
        {
            get { return buttonText; }
            set
            {
                if (string.Equals (buttonText, value, StringComparison.Ordinal))
                    return;

                buttonText = value;
                OnPropertyChanged (new PropertyChangedEventArgs ("ButtonText"));
            }
        }

        /// <summary>
        /// Because this is async void, the caller cannot await it. Any failure from GetAccount has
        /// to be caught here and goes to ExceptionHandler.
        /// </summary>
        protected async override void LoadData()
        {
            try
            {
                Account account = await Account.GetAccount();
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException (e);
            }
        }

        /// <summary>
        /// PopModal is not awaited, so only exceptions it throws synchronously reach the catch
        /// block.
        /// </summary>
        private async void Cancel()
        {
            try
            {
                PopModal();
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }

        /// <summary>
        /// Submit is public and is also reached through SubmitCommand. Like LoadData, it awaits
        /// Account.GetAccount and reports failures rather than throwing them.
        /// </summary>
        public async void Submit()
        {
            try
            {
                Account account = await Account.GetAccount();
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }
    }
}
