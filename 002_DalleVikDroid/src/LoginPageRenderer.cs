/*
 * Carries out Facebook sign-in for the shared LoginPage on Android. When the renderer attaches, it
 * installs RequestSocialLogin as the page's callback; when the page calls it, it builds a Facebook
 * OAuth service from the page's settings and starts the authentication activity. The completion
 * handler fills the page's SocialLoginResult, fetches the user's Graph profile, and calls
 * SocialLoginFinished on success, failure or a null account.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.Lang;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Social;
using Xamarin.Social.Services;

using DalleVik;
using DalleVik.Droid;
using Xamarin.Auth;

[assembly: ExportRenderer(typeof(LoginPage), typeof(LoginPageRenderer))]
namespace DalleVik.Droid
{
    public class LoginPageRenderer : PageRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Page> e)
        {
            base.OnElementChanged(e);

            // The cast relies on the ExportRenderer attribute pairing this renderer with
            // LoginPage; until this assignment runs, the page has no callback to start sign-in.
            var page = (LoginPage)Element;
            page.RequestSocialLogin = RequestSocialLogin;

        }
        protected async Task RequestSocialLogin()
        {
            // Context is cast to an Activity because the authentication UI is launched from it.
            var currentActivity = (Android.App.Activity)Context;
            var page = (LoginPage)Element;
            // A new result object is created for each attempt, so fields from an earlier attempt
            // do not carry over.
            page.SocialLoginResult = new SocialLoginResult();

            // System.Uri throws if AuthorizeUrl or RedirectUrl is null or not an absolute URI,
            // before any UI is shown.
            var facebook = new FacebookService()
            {
                ClientId = page.SocialLoginSettings.ClientID,
                Scope = page.SocialLoginSettings.Scope,
                ClientSecret = page.SocialLoginSettings.ClientSecret,
                AuthorizeUrl = new System.Uri(page.SocialLoginSettings.AuthorizeUrl),
                RedirectUrl = new System.Uri(page.SocialLoginSettings.RedirectUrl),
            };

            // A null account marks the attempt as not authenticated and skips the profile request,
            // so the page is told at once.
            var intent = facebook.GetAuthenticateUI(currentActivity, async delegate (Xamarin.Auth.Account account)
            {
                // save account
                page.SocialLoginResult.IsAuthenticated = account != null;
                if (account != null)
                {
                    facebook.SaveAccount(Context, account);

                    try
                    {
                        // The Graph /me request is signed with the new account, and its JSON body
                        // is stored as returned, without parsing.
                        var request = facebook.CreateRequest("GET", new System.Uri("https://graph.facebook.com/me"), account);
                        var response = await request.GetResponseAsync();
                        var json = response.GetResponseText();

                        // Username, Cookies and Properties are set only after the profile arrives;
                        // if the request fails they keep their defaults and IsAuthenticated is
                        // reset to false.
                        page.SocialLoginResult.Username = account.Username;
                        page.SocialLoginResult.Cookies = account.Cookies;
                        page.SocialLoginResult.Properties = account.Properties;
                        page.SocialLoginResult.Json = json;
                    }
                    catch (System.Exception e)
                    {
                        // Without the profile the sign-in did not succeed; the page is told so.
                        page.SocialLoginResult.IsAuthenticated = false;
                        ExceptionHandler.HandleException(e);
                    }
                    // The page is told once every result field is filled in, or the request failed.
                    await page.SocialLoginFinished();
                }
                else
                {
                    await page.SocialLoginFinished();
                }

            });
            // The method returns once the activity has started, so its Task completes before the
            // user signs in; the outcome reaches the page only through SocialLoginFinished.
            currentActivity.StartActivity(intent);
        }
    }
}
