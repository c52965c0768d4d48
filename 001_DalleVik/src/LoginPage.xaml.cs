/*
 * Shows a login page modally, gathers Facebook profile fields from a social login result, and runs
 * authentication through the shared Web singleton. Callers reach the page through a lazily created
 * static instance. RequestLogin clears entries whose stored credentials are null and shows the
 * page. SocialLoginFinished copies the profile fields into Web.Instance and then calls
 * FinishAuthentication, which closes the page and sends a login-finished message on success or
 * when the user declines to retry. Exceptions in each member go to ExceptionHandler rather than
 * propagating.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DalleVik
{
  public partial class LoginPage : BaseContentPage
  {
    public LoginPage ()
    {
      InitializeComponent ();
    }

    private SocialLoginResult socialLoginResult;
    /// <summary>
    /// The setter skips the assignment and the change notification when the same reference is
    /// assigned again, so bindings refresh only on a real change.
    /// </summary>
    public SocialLoginResult SocialLoginResult
    {
      get { return socialLoginResult; }
      set
      {
        if (socialLoginResult == value)
          return;
        socialLoginResult = value;
        OnPropertyChanged ("SocialLoginResult");
      }
    }

    private SocialLoginSettings socialLoginSettings;
    public SocialLoginSettings SocialLoginSettings
    {
      get { return socialLoginSettings; }
      set
      {
        if (socialLoginSettings == value)
          return;
        socialLoginSettings = value;
        OnPropertyChanged ("SocialLoginSettings");
      }
    }

    private Func<Task> requestSocialLogin;
    public Func<Task> RequestSocialLogin
    {
      get { return requestSocialLogin; }
      set
      {
        if (requestSocialLogin == value)
          return;
        requestSocialLogin = value;
        OnPropertyChanged ("RequestSocialLogin");
      }
    }

    static LoginPage instance = null;
    /// <summary>
    /// The page is built on first access. If construction throws, the exception is handled and null
    /// is returned; the field stays null, so the next access tries again.
    /// </summary>
    public static LoginPage Instance
    {
      get
      {
        try
        {
          if (instance == null)
            instance = new LoginPage ();
          return instance;
        }
        catch (Exception ex)
        {
          ExceptionHandler.HandleException (ex);
        }
        return null;
      }
    }

    /// <summary>
    /// Clearing the field makes the next Instance access build a new page, dropping any entered
    /// text and settings.
    /// </summary>
    public static void Reset ()
    {
      try
      {
        instance = null;
      }
      catch (Exception ex)
      {
        ExceptionHandler.HandleException (ex);
      }
    }

    public async Task RequestLogin ()
    {
      try
      {
        if (Web.Instance.Username == null)
          usernameEntry.Text = null;
        if (Web.Instance.Password == null)
          passwordEntry.Text = null;

        // The containment check keeps the page from being pushed twice when login is requested
        // while it is already showing.
        if (!NavigationPage.Navigation.ModalStack.Contains (this))
          await NavigationPage.Navigation.PushModalAsync (this);
      }
      catch (Exception ex)
      {
        ExceptionHandler.HandleException (ex);
      }
    }

    public void UseFacebook ()
    {
      try
      {
        // A new settings object is assigned on each call, so the property always differs from the
        // old reference and raises its notification.
        SocialLoginSettings = new SocialLoginSettings ();
        SocialLoginSettings.ClientID = "YOUR_FACEBOOK_APP_ID";
        SocialLoginSettings.ClientSecret = "YOUR_FACEBOOK_APP_SECRET";
        SocialLoginSettings.Scope = "public_profile, email, user_friends";
        SocialLoginSettings.AuthorizeUrl = "https://m.facebook.com/dialog/oauth/";
        SocialLoginSettings.RedirectUrl = "http://www.facebook.com/connect/login_success.html";
      }
      catch (Exception ex)
      {
        ExceptionHandler.HandleException (ex);
      }
    }

    public async Task SocialLoginFinished ()
    {
      try
      {
        // Profile fields are copied only for an authenticated result; FinishAuthentication runs in
        // either case.
        if (SocialLoginResult.IsAuthenticated)
        {
          var json = (JToken) JsonConvert.DeserializeObject (SocialLoginResult.Json) ?? JToken.Parse ("{}");
          Web.Instance.FacebookID = json ["id"].Value<string> ();
          Web.Instance.Email = json ["email"].Value<string> ();
          Web.Instance.Verified = json ["verified"].Value<bool> ();
        }
        await FinishAuthentication ();
      }
      catch (Exception ex)
      {
        ExceptionHandler.HandleException (ex);
      }
    }

    public async Task FinishAuthentication ()
    {
      try
      {
        // Lockout is checked before any authentication call, and the page stays open after the
        // message.
        if (Web.Instance.IsLockedOut ())
          await ShowErrorMessage ("Too many login attempts", "Please try logging in later, you have failed to log in too many times in a row.");
        else
        {
          // There are three outcomes. True closes the page and reports success. False offers a
          // retry. No value does nothing and leaves the page open.
          bool? ok = await Web.Instance.AuthenticateAsync ();
          if (ok.HasValue && ok.Value)
          {
            if (NavigationPage.Navigation.ModalStack.Contains (this))
              await NavigationPage.Navigation.PopModalAsync ();
            Messages.LoginFinishedSend (this, ok.Value);
            return;
          }
          if (ok.HasValue && !ok.Value)
          {
            // DisplayAlert returns true for OK, so OK keeps the page open for another attempt;
            // Cancel closes it and reports false.
            bool result = await DisplayAlert ("Login Failed", "Please try again", "OK", "Cancel");
            if (result)
              return;
            if (NavigationPage.Navigation.ModalStack.Contains (this))
              await NavigationPage.Navigation.PopModalAsync ();
            Messages.LoginFinishedSend (this, ok.Value);
          }
        }
      }
      catch (Exception ex)
      {
        ExceptionHandler.HandleException (ex);
      }
    }

    public void usernameEntry_Completed (object sender, EventArgs e)
    {
      try
      {
        passwordEntry.Focus ();
      }
      catch (Exception ex)
      {
        ExceptionHandler.HandleException (ex);
      }
    }

    public void passwordEntry_Completed (object sender, EventArgs e)
    {
      try
      {
        // Pressing Enter in the password entry runs LoginCommand only when the binding context is
        // a LoginViewModel; otherwise nothing happens.
        LoginViewModel viewModel = BindingContext as LoginViewModel;
        if (viewModel != null)
          viewModel.LoginCommand.Execute (null);
      }
      catch (Exception ex)
      {
        ExceptionHandler.HandleException (ex);
      }
    }
  }
}
