/*
 * Checks behaviour that only the Android head shows. Push registration at start stores the device
 * token and platform on the signed-in account, and unregistering or registering again clears or
 * restores the token. The home page shows the ad banner. Labels and buttons get custom renderers
 * that load a typeface from the assets when a font family is set.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using TextView = Android.Widget.TextView;
using DalleVik.Droid;
using DalleVik.Server;
using Gcm.Client;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace DalleVik.Tests
{
    public class AndroidHeadTests
    {
        /// <summary>
        /// Reads under the server's SyncRoot lock because the server writes this state on its own
        /// threads.
        /// </summary>
        static string Token(string username)
        {
            var state = AppSession.Server.State;
            lock (state.SyncRoot)
                return State.Str(state.FindAccount(username), "device_token");
        }

        [Fact]
        public void PushRegistrationAtStartKeepsTheCurrentTokenOnTheSignedInAccount()
        {
            // Restart makes the app start fresh, so the push registration made at start runs
            // again.
            var device = AppSession.Restart("alice", "alice123");

            // Registration finishes asynchronously, so the test polls until the token appears or
            // the timeout passes.
            Assert.True(SpinWait.SpinUntil(() => Token("alice") != null, AppSession.Timeout));
            Assert.Equal(device.Invoke(() => GcmClient.GetRegistrationId(device.Activity)), Token("alice"));
            Assert.Equal("Android", State.Str(AppSession.Server.State.FindAccount("alice"), "device_platform"));

            device.Invoke(() => GcmClient.UnRegister(device.Activity));
            Assert.True(SpinWait.SpinUntil(() => Token("alice") == null, AppSession.Timeout));

            // Registering again gives the server a registration id again.
            device.Invoke(() => GcmClient.Register(device.Activity, GcmBroadcastReceiver.SENDER_IDS));
            Assert.True(SpinWait.SpinUntil(() => Token("alice") != null, AppSession.Timeout));
        }

        [Fact]
        public void HomePageShowsTheAdBanner()
        {
            var device = AppSession.Begin();

            Assert.Contains("[ad banner 320x50 for unit YOUR_ADMOB_AD_UNIT_ID (ad requested; none fetched)]", device.Screen());
        }

        [Fact]
        public void HomePageLabelsAndButtonsWithAFontFamilyGetTheAssetTypeface()
        {
            var device = AppSession.Begin();

            // Collected on the UI thread, which owns the renderers. Each label or button is paired
            // with its font family and its renderer.
            var shown = device.Invoke(() => Descendants(device.TopPage).Where(e => e is Label || e is Button)
                .Select(e => (Font: e is Label label ? label.FontFamily : ((Button)e).FontFamily, Renderer: Platform.GetRenderer((VisualElement)e)))
                .ToList());

            Assert.All(shown, s => Assert.True(s.Renderer is CustomLabelRenderer || s.Renderer is CustomButtonRenderer));
            var typefaces = shown.Select(s => (s.Font, ((TextView)s.Renderer.View).Typeface?.AssetPath)).ToList();
            // Exactly two elements use this family, and both load it from this asset file.
            Assert.Equal(2, typefaces.Count(t => t == ("OpenSans-Semibold", "opensans-semibold.ttf")));
            Assert.All(typefaces.Where(t => t.Font == null), t => Assert.Null(t.AssetPath));
        }

        /// <summary>
        /// Lists the element itself first, then its logical children, walked depth-first.
        /// </summary>
        static IEnumerable<Element> Descendants(Element element) =>
            new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(Descendants));
    }
}
