using Android.App;
using Android.OS;
using Gcm.Client;
using Toasts.Forms.Plugin.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace DalleVik.Droid
{
    /// <summary>
    /// The start: the activity Android launches. It sets up Forms and the toast plug-in, loads the
    /// shared app, then registers for push messages (GcmService gets the registration id).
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

            GcmClient.CheckDevice(this);
            GcmClient.CheckManifest(this);
            GcmClient.Register(this, GcmBroadcastReceiver.SENDER_IDS);
        }
    }
}
