/*
 * Implements IMessageServices on Android and registers it with the Xamarin.Forms
 * DependencyService. Email and SMS are passed to whichever app handles the matching intent. The
 * Can flags report email and text as available and tweets and Facebook posts as not, and the two
 * matching methods throw.
 */
using System;
using Xamarin.Forms;
using Android.Content;
using Android.Text;
using Android.Net;
using Android.Gms.Ads;
using Java.Lang;

[assembly: Xamarin.Forms.Dependency(typeof(DalleVik.Droid.MessageServices_Droid))]

namespace DalleVik.Droid
{
    public class MessageServices_Droid : Java.Lang.Object, IMessageServices
    {
        /// <summary>
        /// All four flags are constants and do not check whether an email or SMS app is installed.
        /// </summary>
        public bool CanSendEmail { get { return true; } }
        public bool CanSendText { get { return true; } }
        public bool CanSendTweet { get { return false; } }
        public bool CanPostToFacebook { get { return false; } }

        public MessageServices_Droid()
        {
        }

        public void ComposeEmail(string to, string subject, string message, bool isHtml = true)
        {
            var intent = new Intent(Intent.ActionSend);

            intent.PutExtra(Intent.ExtraEmail, new[] { to });
            intent.PutExtra(Intent.ExtraSubject, subject);

            // With isHtml set, the body goes into both the plain and the HTML extras, so clients
            // that ignore the HTML extra still show the text.
            if (isHtml)
            {
                intent.PutExtra(Intent.ExtraText, message);
                intent.PutExtra(Intent.ExtraHtmlText, message);
            }
            else
                intent.PutExtra(Intent.ExtraText, message);

            // The message/rfc822 type limits the apps that can take this intent to those that
            // handle email.
            intent.SetType("message/rfc822");

            Xamarin.Forms.Forms.Context.StartActivity(intent);

        }

        public void ComposeText(string message)
        {
            // An sms: URI with no number opens a messaging app with the body filled in from the
            // sms_body extra and leaves the recipient for the user to choose.
            var uri = Android.Net.Uri.Parse("sms:");
            var intent = new Intent(Intent.ActionView, uri);
            intent.PutExtra("sms_body", message);
            Xamarin.Forms.Forms.Context.StartActivity(intent);

        }

        /// <summary>
        /// CanSendTweet and CanPostToFacebook return false, so callers that check those flags never
        /// reach these throwing methods.
        /// </summary>
        public void ComposeTweet(string message, string url = "", string imageFilename = "")
        {
            throw new NotImplementedException();
        }

        public void ComposeFacebookMessage(string message, string url = "", string imageFilename = "")
        {
            throw new NotImplementedException();
        }



    }
}
