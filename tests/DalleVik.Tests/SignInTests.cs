/*
 * Drives the app through sign-in, sign-up, logout, password reset, developer settings and session
 * expiry on a simulated device, checking both the screen and what reached the test server. Most
 * tests open the login page through OpenLogin and use AppSession.Begin(null, null) to start with
 * no signed-in account. The plain AppSession.Begin() starts already signed in, as LogOutAsksFirst
 * shows. Request counts taken before and after a step prove whether that step reached the server.
 */
using System;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;
using Xunit;

namespace DalleVik.Tests
{
    public class SignInTests
    {
        /// <summary>
        /// Counts every request the test server has recorded for one path, so a test can compare
        /// counts before and after a step.
        /// </summary>
        static int RequestsTo(string path) => AppSession.Server.State.Requests.Count(r => r.Path == path);

        /// <summary>
        /// Starts without credentials, taps Login on the start page and waits until the login page
        /// is shown.
        /// </summary>
        static TextDevice.DeviceHost OpenLogin()
        {
            var device = AppSession.Begin(null, null);
            device.Tap("[ Login ]");
            device.Await("=== Login");
            return device;
        }

        [Fact]
        public void LogInWithUsernameAndPassword()
        {
            var device = OpenLogin();

            // An empty username is rejected on the device, so the authenticate count must not
            // change.
            int sent = RequestsTo("authenticate");
            device.Tap("[ Login ]");
            Assert.Contains("No Username Entered!", device.Screen());
            device.Do("OK");
            Assert.Equal(sent, RequestsTo("authenticate"));

            device.Type("Username", "alice");
            // Typing the password is enough to submit, as the failure dialog follows with no tap.
            device.Type("(Password)", "wrong");
            Assert.Contains("Login Failed", device.Screen());
            Assert.Contains("=== Login", device.Do("OK"));

            device.Type("(Password)", "alice123");
            device.Await("Until The Next Game!");
            Assert.Contains("[ Logout ]", device.Screen());
        }

        [Fact]
        public void TenFailuresInARowLockTheUserOutForFiveMinutes()
        {
            var device = OpenLogin();
            device.Type("Username", "alice");
            int toasts = device.Toasts.Count;
            // Stops after ten wrong passwords or as soon as a new toast appears, dismissing any
            // failure dialog between tries so the next typing reaches the form.
            for (int attempt = 0; attempt < 10 && device.Toasts.Count == toasts; attempt++)
            {
                device.Type("(Password)", "wrong" + attempt);
                if (device.Dialog != null)
                    device.Do("OK");
            }
            Assert.Contains("Too many login attempts", device.Toasts.Last());
            // From here on the lock must hold, so further attempts add no authenticate requests.
            int sent = RequestsTo("authenticate");

            device.Type("(Password)", "alice123");
            Assert.Equal(sent, RequestsTo("authenticate"));
            // Two new toasts in all: the lockout notice and a second one for the attempt made
            // while locked.
            Assert.Equal(toasts + 2, device.Toasts.Count);

            // Five minutes after the last attempt the lock lifts.
            var lastAttempt = typeof(Web).GetField("lastLoginAttempt", BindingFlags.NonPublic | BindingFlags.Instance);
            // Moves the private last-attempt time back five minutes through reflection, so the
            // lock lifts without waiting.
            device.Invoke(() => lastAttempt.SetValue(Web.Instance, (DateTime?)DateTime.Now.AddMinutes(-5)));
            device.Tap("[ Login ]");
            device.Await("Until The Next Game!");
        }

        [Fact]
        public void LogOutAsksFirst()
        {
            var device = AppSession.Begin();

            device.Tap("Logout");
            // Cancelling the confirmation keeps the account signed in.
            device.Do("Cancel");
            Assert.Equal("alice", device.Invoke(() => Web.Instance.Username));

            device.Tap("Logout");
            device.Do("OK");
            device.Await("=== Login");
            Assert.Null(device.Invoke(() => Web.Instance.Username));
            Assert.Null(device.Invoke(() => Web.Instance.Password));
            // After logout the session cookie reads as empty rather than null.
            Assert.Equal(string.Empty, device.Invoke(() => Web.Instance.GetCookieValue("session")));
        }

        [Fact]
        public void SignUpCreatesTheAccountOrShowsWhyNot()
        {
            var device = OpenLogin();
            device.Tap("Sign Up");
            device.Type("Email Address", "dave@example.com");
            device.Type("Username", "dave");
            device.Type("(Password)", "dave123");
            // A mismatched confirmation is caught before any save-account request is sent.
            device.Type("Confirm Password", "dave12");
            device.Tap("Submit");
            Assert.Contains(device.Toasts, t => t.Contains("Passwords do not match"));
            Assert.Equal(0, RequestsTo("save-account"));

            device.Type("(Confirm Password)", "dave123");
            device.Tap("Submit");
            device.Await("=== Login");
            Assert.NotNull(AppSession.Server.State.FindAccount("dave"));
            Assert.Contains(device.Toasts, t => t.Contains("Your account has been created"));

            device.Tap("Sign Up");
            // An e-mail address already in use makes the server refuse, which shows a dialog and
            // leaves the user on the sign-up page.
            device.Type("Email Address", "alice@example.com");
            device.Type("Username", "alice2");
            device.Type("(Password)", "x1");
            device.Type("Confirm Password", "x1");
            device.Tap("Submit");
            Assert.NotNull(device.Dialog);
            Assert.Contains("=== Sign Up", device.Do("OK"));
        }

        [Fact]
        public void TermsAndPrivacyShowTheStatements()
        {
            var device = OpenLogin();
            device.Tap("Sign Up");

            Assert.Contains("=== Terms of Use", device.Tap("Terms of Use"));
            // The terms page's view model carries the statement as inline HTML, which must equal
            // the text on the About page.
            var source = device.Invoke(() => ((WebPageViewModel)device.TopPage.BindingContext).WebSource);
            Assert.Equal(AboutViewModel.TermsStatement, ((HtmlWebViewSource)source).Html);
            Assert.Contains("=== Sign Up", device.Tap("Cancel"));
            Assert.Contains("=== Privacy Policy", device.Tap("Privacy Policy"));
        }

        [Fact]
        public void ForgottenPasswordSendsTheRequest()
        {
            var device = OpenLogin();
            device.Tap("Forgot Password");

            // An empty form is refused locally with no reset request.
            device.Tap("Submit");
            Assert.Contains(device.Toasts, t => t.Contains("Please type in your Username or Email Address."));
            Assert.Equal(0, RequestsTo("reset-password-request"));

            device.Type("Username or Email Address", "alice");
            device.Tap("Submit");
            device.Await("=== Login");
            // The server marks the request by storing a reset key on the account.
            Assert.NotNull(AppSession.Server.State.FindAccount("alice")["password_reset_key"]);
        }

        [Fact]
        public void LogInWithFacebook()
        {
            var device = OpenLogin();

            device.Tap("Login with Facebook");
            Assert.Contains("Type the account's id and e-mail address", device.Screen());
            // The simulated Facebook prompt takes the id and the e-mail in one answer, separated
            // by a space, and the server links them to account 2.
            device.Do("1000001 bob@example.com");

            device.Await("Until The Next Game!");
            Assert.Equal("1000001", device.Invoke(() => Web.Instance.FacebookID));
            Assert.Contains(AppSession.Server.State.Requests, r => r.Path == "authenticate-facebook" && r.AccountId == 2);
        }

        [Fact]
        public void AboutShowsTheStatements()
        {
            var device = AppSession.Begin();

            var screen = device.Tap("About");
            Assert.Contains(AboutViewModel.TermsStatement, screen);
            Assert.Contains(AboutViewModel.PrivacyStatement, screen);
        }

        [Fact]
        public void DeveloperSettingsPickTheApiServer()
        {
            var device = AppSession.Begin();
            // Points at the same test server under another host name, so a change of setting can
            // be seen in BaseUri.
            var local = AppSession.Server.BaseUrl.Replace("127.0.0.1", "localhost");
            device.Tap("Developer Settings");
            try
            {
                device.Type(AppSession.Server.BaseUrl, local);
                // The typed address gains "scrapi/" to form the API base.
                Assert.Equal(new Uri(local + "scrapi/"), device.Invoke(() => Web.Instance.BaseUri));

                // A blank entry removes the stored setting and falls back to the built-in address.
                device.Type(local, " ");
                Assert.False(device.Invoke(() => Application.Current.Properties.ContainsKey("apiServer")));
                Assert.Equal("https://dallevik.example/scrapi/", device.Invoke(() => Web.Instance.BaseUri.ToString()));
            }
            finally
            {
                // Tests share one process, so the test server address must be restored even if an
                // assertion fails.
                device.Invoke(() => Application.Current.Properties["apiServer"] = AppSession.Server.BaseUrl);
            }
        }

        [Fact]
        public void ARequestRefusedAgainAfterSigningInAgainIsNotRepeated()
        {
            var device = AppSession.Begin();
            device.Tap("Free Play");
            // Makes get-activity answer authentication_error, which sends the app to sign in again
            // and retry.
            AppSession.Fail("get-activity", "authentication_error");
            device.Tap("Activity");
            device.Await("Something went wrong");
            // Two requests mean one retry; a second refusal shows an error instead of looping.
            Assert.Equal(2, RequestsTo("get-activity"));
        }

        [Fact]
        public void GoingToSleepForgetsAnUnrememberedPassword()
        {
            var device = OpenLogin();
            // Flips the switch at index 3, which, as the property check below shows, leaves the
            // password unstored.
            device.Do("toggle " + 3);
            device.Type("Username", "alice");
            device.Type("(Password)", "alice123");
            device.Await("Until The Next Game!");
            Assert.False(device.Invoke(() => Application.Current.Properties.ContainsKey("password")));

            // After the app goes to sleep the username survives but the unstored password is
            // cleared.
            device.Stop();
            Assert.Equal("alice", Web.Instance.Username);
            Assert.Null(Web.Instance.Password);
        }
    }
}
