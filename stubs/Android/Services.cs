// Stand-in for the outside services the Android head uses: Gcm.Client (push), Xamarin.Auth and
// Xamarin.Social (sign-in through an OAuth page), Android.Gms.Ads (the banner), and the Android
// halves of the Toasts and Media plug-ins. None of these services exists here: push registration
// issues its own registration id and hands it to the app's push service, sign-in asks the device
// user for the account, the banner records what it was asked to show, toasts are printed by the
// device, and a photo is a file path the device user types.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Media.Plugin.Abstractions;
using Toasts.Forms.Plugin.Abstractions;
using Xamarin.Auth;

namespace Gcm.Client
{
    /// <summary>
    /// Push registration. There is no push service: Register issues a registration id (the same
    /// one until UnRegister) and delivers it, as the broadcast receiver would, to the app's push
    /// service (the TService of its [BroadcastReceiver] GcmBroadcastReceiverBase) on the UI loop.
    /// </summary>
    public static class GcmClient
    {
        static string registrationId;

        /// <summary>The device always has the push service.</summary>
        public static void CheckDevice(Context context)
        {
        }

        /// <summary>Fails, as the real check does, when the app declares no push receiver.</summary>
        public static void CheckManifest(Context context) => ServiceType(context);

        public static void Register(Context context, params string[] senderIds)
        {
            var id = registrationId ??= "gcm-" + Guid.NewGuid().ToString("N");
            Deliver(context, service => service.HandleRegistered(context, id));
        }

        public static void UnRegister(Context context)
        {
            var id = registrationId;
            registrationId = null;
            Deliver(context, service => service.HandleUnRegistered(context, id));
        }

        public static string GetRegistrationId(Context context) => registrationId ?? "";

        static Type ServiceType(Context context)
        {
            var receiver = context.GetType().Assembly.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<BroadcastReceiverAttribute>() != null
                && t.BaseType != null && t.BaseType.IsGenericType && t.BaseType.GetGenericTypeDefinition() == typeof(GcmBroadcastReceiverBase<>));
            return receiver?.BaseType.GetGenericArguments()[0] ?? throw new InvalidOperationException("The app declares no [BroadcastReceiver] GcmBroadcastReceiverBase<TService>.");
        }

        static void Deliver(Context context, Action<GcmServiceBase> action)
        {
            var service = (GcmServiceBase)Activator.CreateInstance(ServiceType(context));
            Looper.MainLooper.Post(() => action(service));
        }
    }

    public abstract class GcmBroadcastReceiverBase<TService> : BroadcastReceiver where TService : GcmServiceBase
    {
    }

    public abstract class GcmServiceBase : Service
    {
        protected GcmServiceBase(params string[] senderIds)
        {
        }

        protected abstract void OnRegistered(Context context, string registrationId);
        protected abstract void OnUnRegistered(Context context, string registrationId);
        protected abstract void OnMessage(Context context, Intent intent);
        protected virtual bool OnRecoverableError(Context context, string errorId) => true;
        protected abstract void OnError(Context context, string errorId);

        internal void HandleRegistered(Context context, string registrationId) => OnRegistered(context, registrationId);
        internal void HandleUnRegistered(Context context, string registrationId) => OnUnRegistered(context, registrationId);
    }
}

namespace Xamarin.Auth
{
    public class Account
    {
        public string Username { get; set; }
        public Dictionary<string, string> Properties { get; set; } = new Dictionary<string, string>();
        public CookieContainer Cookies { get; set; } = new CookieContainer();
    }

    /// <summary>
    /// A request signed with the account: the provider is not reached; its profile request (/me)
    /// is answered from what the device user entered at sign-in.
    /// </summary>
    public class Request
    {
        readonly Uri url;
        readonly Account account;

        public Request(string method, Uri url, Account account)
        {
            this.url = url;
            this.account = account;
        }

        public Task<Response> GetResponseAsync()
        {
            if (account == null || url.AbsolutePath.TrimEnd('/') != "/me")
                return Task.FromResult(new Response("{\"error\": {\"message\": \"Unsupported request\"}}"));
            var profile = new System.Text.Json.Nodes.JsonObject
            {
                ["id"] = account.Properties["id"],
                ["email"] = account.Properties["email"],
                ["verified"] = true
            };
            return Task.FromResult(new Response(profile.ToJsonString()));
        }
    }

    public class Response
    {
        readonly string text;

        public Response(string text) => this.text = text;

        public string GetResponseText() => text;
    }
}

namespace Xamarin.Social
{
    /// <summary>
    /// An OAuth service. Its sign-in page is a dialog on the device that asks for the account's id
    /// and e-mail address; blank cancels (a null account).
    /// </summary>
    public abstract class Service
    {
        readonly List<Account> savedAccounts = new List<Account>();

        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public string Scope { get; set; }
        public Uri AuthorizeUrl { get; set; }
        public Uri RedirectUrl { get; set; }

        public Intent GetAuthenticateUI(Activity activity, Action<Account> completedHandler)
        {
            var page = AuthorizeUrl + "?client_id=" + Uri.EscapeDataString(ClientId ?? "") + "&redirect_uri=" + Uri.EscapeDataString(RedirectUrl?.ToString() ?? "") + "&scope=" + Uri.EscapeDataString(Scope ?? "");
            var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(page));
            intent.Started = () => new AlertDialog("Sign in at " + page, "Type the account's id and e-mail address (blank cancels)", Enumerable.Empty<string>(), true, answer =>
            {
                var fields = (answer ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries);
                Account account = null;
                if (fields.Length == 2)
                    account = new Account { Username = fields[1], Properties = { ["id"] = fields[0], ["email"] = fields[1] } };
                Looper.MainLooper.Post(() => completedHandler(account));
            }).Show();
            return intent;
        }

        public void SaveAccount(Context context, Account account) => savedAccounts.Add(account);

        public Request CreateRequest(string method, Uri url, Account account) => new Request(method, url, account);
    }
}

namespace Xamarin.Social.Services
{
    public class FacebookService : Service
    {
    }
}

namespace Android.Gms.Ads
{
    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize(320, 50);

        public AdSize(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }
        public int Height { get; }

        public override string ToString() => Width + "x" + Height;
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    /// <summary>A banner: it records its size, unit and request; no ad is fetched.</summary>
    public class AdView : Android.Views.View
    {
        public AdView(Context context) : base(context)
        {
        }

        public AdSize AdSize { get; set; }
        public string AdUnitId { get; set; }
        public AdRequest Request { get; private set; }

        public void LoadAd(AdRequest request) => Request = request;

        public override string ToString() => "ad banner " + AdSize + " for unit " + AdUnitId + (Request != null ? " (ad requested; none fetched)" : "");
    }
}

namespace Toasts.Forms.Plugin.Droid
{
    /// <summary>Shows each toast as an Android toast (one line on the device screen).</summary>
    public class ToastNotificatorImplementation : IToastNotificator
    {
        public static void Init() => global::Xamarin.Forms.DependencyService.Register<IToastNotificator, ToastNotificatorImplementation>();

        /// <summary>Completes when the toast goes away after its duration: false, it was not tapped.</summary>
        public async Task<bool> Notify(ToastNotificationType type, string title, string description, TimeSpan duration, object context)
        {
            var length = duration > TimeSpan.FromSeconds(2) ? ToastLength.Long : ToastLength.Short;
            Toast.MakeText(global::Xamarin.Forms.Forms.Context, "[" + type + "] " + title + (string.IsNullOrEmpty(description) ? "" : " - " + description), length).Show();
            await Task.Delay(duration);
            return false;
        }
    }
}

namespace Media.Plugin
{
    /// <summary>Picking or taking a photo asks the device user for an image file path (blank: none).</summary>
    public class MediaImplementation : IMedia
    {
        public Task<MediaFile> PickPhotoAsync() => Ask("Pick a photo: type the path of an image file (blank for none)");

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => Ask("Take a photo: type the path of an image file (blank for none)");

        static Task<MediaFile> Ask(string question)
        {
            var result = new TaskCompletionSource<MediaFile>();
            new AlertDialog(question, null, Enumerable.Empty<string>(), true, answer =>
            {
                var path = answer?.Trim();
                if (!string.IsNullOrEmpty(path) && !File.Exists(path))
                    Toast.MakeText(global::Xamarin.Forms.Forms.Context, "No such file: " + path, ToastLength.Short).Show();
                result.SetResult(string.IsNullOrEmpty(path) || !File.Exists(path) ? null : new MediaFile(path, () => File.OpenRead(path)));
            }).Show();
            return result.Task;
        }
    }
}
