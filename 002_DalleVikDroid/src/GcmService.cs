/*
 * Hooks the app into Google Cloud Messaging through the Gcm.Client library. The assembly
 * attributes add the manifest permissions, and the receiver's intent filters route registration,
 * message and retry broadcasts to GcmService, which the base receiver starts. The service keeps
 * the account's device token in step with each registration change and does nothing with incoming
 * messages or errors.
 */
using System;
using Gcm.Client;
using Android.App;
using Android.Content;
using Android.Widget;
using Android.Content.PM;
using Android.Graphics;

[assembly: Permission(Name = "@PACKAGE_NAME@.permission.C2D_MESSAGE")]
[assembly: UsesPermission(Name = "@PACKAGE_NAME@.permission.C2D_MESSAGE")]
[assembly: UsesPermission(Name = "com.google.android.c2dm.permission.RECEIVE")]

//GET_ACCOUNTS is only needed for android versions 4.0.3 and below
[assembly: UsesPermission(Name = "android.permission.GET_ACCOUNTS")]
[assembly: UsesPermission(Name = "android.permission.INTERNET")]
[assembly: UsesPermission(Name = "android.permission.WAKE_LOCK")]

namespace DalleVik.Droid
{
    [BroadcastReceiver(Permission = "com.google.android.c2dm.permission.SEND")]
    [IntentFilter(new string[] { "com.google.android.c2dm.intent.RECEIVE" }, Categories = new string[] { "@PACKAGE_NAME@" })]
    [IntentFilter(new string[] { "com.google.android.c2dm.intent.REGISTRATION" }, Categories = new string[] { "@PACKAGE_NAME@" })]
    [IntentFilter(new string[] { "com.google.android.gcm.intent.RETRY" }, Categories = new string[] { "@PACKAGE_NAME@" })]
    public class GcmBroadcastReceiver : GcmBroadcastReceiverBase<GcmService>
    {
        //IMPORTANT: Change this to your own Sender ID!
        //The SENDER_ID is your Google API Console App Project Number
        public static string[] SENDER_IDS = new string[] { "YOUR_GCM_SENDER_ID" };
    }


    [Service] //Must use the service tag
    public class GcmService : GcmServiceBase
    {
        /// <summary>
        /// Registration uses the sender ids from the receiver's static array, so both classes work
        /// from that single list.
        /// </summary>
        public GcmService() : base(GcmBroadcastReceiver.SENDER_IDS) { }

        /// <summary>
        /// Runs each time GCM issues a registration id, and Account.UpdateDeviceToken is given the
        /// new id.
        /// </summary>
        protected override void OnRegistered(Context context, string registrationId)
        {
            Account.UpdateDeviceToken(registrationId);
        }

        /// <summary>
        /// On unregistration the same id is passed to Account.DeleteDeviceToken, which undoes the
        /// update made in OnRegistered.
        /// </summary>
        protected override void OnUnRegistered(Context context, string registrationId)
        {
            Account.DeleteDeviceToken(registrationId);
        }

        protected override void OnMessage(Context context, Intent intent)
        {
        }

        /// <summary>
        /// Returning true tells the library to retry after a recoverable error rather than give up.
        /// </summary>
        protected override bool OnRecoverableError(Context context, string errorId)
        {
            return true;
        }

        protected override void OnError(Context context, string errorId)
        {
        }
    }
}
