using Android.App;
using Android.OS;
using Toasts.Forms.Plugin.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace DalleVik.Droid
{
    /// <summary>
    /// The start: the activity Android launches. It sets up Forms and the toast plug-in, then loads
    /// the shared app.
    /// </summary>
    [Activity(Label = "DalleVik", MainLauncher = true)]
    public class MainActivity : FormsApplicationActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            Forms.Init(this, bundle);
            ToastNotificatorImplementation.Init();

            LoadApplication(new App());
        }

        /// <summary>
        /// The app stops hearing page requests with its activity, or a later start in the same
        /// process would open every page twice.
        /// </summary>
        protected override void OnDestroy()
        {
            Messages.RequestPageUnsubscribe(Xamarin.Forms.Application.Current);

            base.OnDestroy();
        }
    }
}
