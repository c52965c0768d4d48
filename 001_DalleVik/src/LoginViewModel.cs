/*
 * Backs the login screen. Its text and check-box properties keep no fields here: they read and
 * write straight through to the shared Web.Instance object. Its five commands are created once in
 * the constructor and drive the login flow. A username and password login is checked locally and
 * then handed to LoginPage.Instance to finish, and the social-login button also goes to
 * LoginPage.Instance. Forgot-password and sign-up open their pages indirectly, by posting a
 * RequestPage message through Messages, and each command handler routes its exceptions to
 * ExceptionHandler.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace DalleVik
{
    public class LoginViewModel : BaseViewModel
    {
        /// <summary>
        /// Commands are assigned through the protected setters, so each assignment also raises
        /// PropertyChanged before any binding reads them.
        /// </summary>
        public LoginViewModel()
        {
            try
            {
                CancelCommand = new Command(Cancel);
                LoginCommand = new Command(Login);
                FacebookLoginCommand = new Command(FacebookLogin);
                ForgotPasswordCommand = new Command(ForgotPassword);
                SignUpCommand = new Command(SignUp);
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }

        /// <summary>
        /// The value lives only in Web.Instance, so a change made there by other code is seen here
        /// on the next read.
        /// </summary>
        public string Username
        {
            get
            {
                try
                {
                    return Web.Instance.Username;
                }
                catch (Exception e)
                {
                    ExceptionHandler.HandleException(e);
                }

                // Reached only when reading Web.Instance threw; bindings then see null instead of
                // an exception.
                return null;
            }
            set
            {
                // The comparison ignores case, so changing "Bob" to "bob" returns here and the
                // stored name stays "Bob".
                if (String.Equals(Username, value, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }

                try
                {
                    if (Web.Instance.Username != value)
                    {
                        Web.Instance.Username = value;
                        OnPropertyChanged(new PropertyChangedEventArgs("Username"));
                    }
                }
                catch (Exception e)
                {
                    // On failure the setter returns before notifying, so bindings keep showing the
                    // old value.
                    ExceptionHandler.HandleException(e);
                    return;
                }

                OnPropertyChanged(new PropertyChangedEventArgs("Username"));
            }
        }

        /// <summary>
        /// Stored in Web.Instance like Username, but the setter compares with ordinal,
        /// case-sensitive equality, so a change of case alone is saved.
        /// </summary>
        public string Password
        {
            get
            {
                try
                {
                    return Web.Instance.Password;
                }
                catch (Exception e)
                {
                    ExceptionHandler.HandleException(e);
                }

                return null;
            }
            set
            {
                if (String.Equals(Password, value, StringComparison.Ordinal))
                {
                    return;
                }

                try
                {
                    if (Web.Instance.Password != value)
                    {
                        Web.Instance.Password = value;
                        OnPropertyChanged(new PropertyChangedEventArgs("Password"));
                    }
                }
                catch (Exception e)
                {
                    ExceptionHandler.HandleException(e);
                    return;
                }

                OnPropertyChanged(new PropertyChangedEventArgs("Password"));
            }
        }

        /// <summary>
        /// Reads false whenever Web.Instance cannot be read, so a failure looks the same as an
        /// unchecked box.
        /// </summary>
        public bool RememberPassword
        {
            get
            {
                try
                {
                    return Web.Instance.RememberPassword;
                }
                catch (Exception e)
                {
                    ExceptionHandler.HandleException(e);
                }

                return false;
            }
            set
            {
                if (RememberPassword == value)
                {
                    return;
                }

                try
                {
                    if (Web.Instance.RememberPassword != value)
                    {
                        Web.Instance.RememberPassword = value;
                        OnPropertyChanged(new PropertyChangedEventArgs("RememberPassword"));
                    }
                }
                catch (Exception e)
                {
                    ExceptionHandler.HandleException(e);
                    return;
                }

                OnPropertyChanged(new PropertyChangedEventArgs("RememberPassword"));
            }
        }

        /// <summary>
        /// The protected setters skip the notification when the same command instance is assigned
        /// again.
        /// </summary>
        ICommand cancelCommand;
        public ICommand CancelCommand
        {
            get
            {
                return cancelCommand;
            }

            protected set
            {
                if (ReferenceEquals(cancelCommand, value))
                {
                    return;
                }

                cancelCommand = value;
                OnPropertyChanged(new PropertyChangedEventArgs("CancelCommand"));
            }
        }

        ICommand loginCommand;
        public ICommand LoginCommand
        {
            get
            {
                return loginCommand;
            }

            protected set
            {
                if (ReferenceEquals(loginCommand, value))
                {
                    return;
                }

                loginCommand = value;
                OnPropertyChanged(new PropertyChangedEventArgs("LoginCommand"));
            }
        }

        ICommand facebookLoginCommand;
        public ICommand FacebookLoginCommand
        {
            get
            {
                return facebookLoginCommand;
            }

            protected set
            {
                if (ReferenceEquals(facebookLoginCommand, value))
                {
                    return;
                }

                facebookLoginCommand = value;
                OnPropertyChanged(new PropertyChangedEventArgs("FacebookLoginCommand"));
            }
        }

        ICommand forgotPasswordCommand;
        public ICommand ForgotPasswordCommand
        {
            get
            {
                return forgotPasswordCommand;
            }

            protected set
            {
                if (ReferenceEquals(forgotPasswordCommand, value))
                {
                    return;
                }

                forgotPasswordCommand = value;
                OnPropertyChanged(new PropertyChangedEventArgs("ForgotPasswordCommand"));
            }
        }

        ICommand signUpCommand;
        public ICommand SignUpCommand
        {
            get
            {
                return signUpCommand;
            }

            protected set
            {
                if (ReferenceEquals(signUpCommand, value))
                {
                    return;
                }

                signUpCommand = value;
                OnPropertyChanged(new PropertyChangedEventArgs("SignUpCommand"));
            }
        }

        /// <summary>
        /// Nothing awaits an async void method, so this catch is what sends an exception thrown
        /// after the await to ExceptionHandler.
        /// </summary>
        async void Cancel()
        {
            try
            {
                await NavigationPage.Navigation.PopModalAsync();
                // Runs only after the modal pop finishes; if the pop throws, Reset is skipped.
                LoginPage.Reset();
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }

        /// <summary>
        /// Checks the username first and then the password, and stops with one alert at the first
        /// empty field, so when both are empty only the username alert shows. A null value counts
        /// as empty, and null is also what the getters return after a failure.
        /// </summary>
        async void Login()
        {
            try
            {
                if (String.IsNullOrEmpty(Username))
                {
                    await DisplayAlert("No Username Entered!", "Please enter your username.", null, "OK");
                    return;
                }

                if (String.IsNullOrEmpty(Password))
                {
                    await DisplayAlert("No Password Entered!", "Please enter your password.", null, "OK");
                    return;
                }

                // Clears the Facebook id before signing in, so the request uses username and
                // password.
                Web.Instance.FacebookID = null;
                // The credentials are not passed in; the properties above already hold them in
                // Web.Instance.
                await LoginPage.Instance.FinishAuthentication();
                return;
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }

        /// <summary>
        /// The login mode is switched on LoginPage.Instance before RequestSocialLogin is invoked.
        /// Swapping the two calls would start the request first.
        /// </summary>
        void FacebookLogin()
        {
            try
            {
                LoginPage.Instance.UseFacebook();
                LoginPage.Instance.RequestSocialLogin.Invoke();
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }

        void ForgotPassword()
        {
            try
            {
                // Does not navigate itself. It posts a RequestPage message carrying the page type,
                // and whatever object subscribed through Messages.RequestPageSubscribe opens the
                // page; with no subscriber, nothing happens.
                Messages.RequestPageSend(this, typeof(ForgotPasswordPage));
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }

        void SignUp()
        {
            try
            {
                // Follows the same message path as ForgotPassword, with SignUpPage as the
                // requested type and no parameter.
                Messages.RequestPageSend(this, typeof(SignUpPage));
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }
    }
}
