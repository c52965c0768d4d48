using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DalleVik.Server;
using TextDevice;
using Xamarin.Forms;

namespace DalleVik.Tests
{
    /// <summary>
    /// One game-server stand-in and one app, started through MainActivity on the device stand-in,
    /// shared by every test; each test begins from a known state with Begin or Restart.
    /// </summary>
    public static class AppSession
    {
        public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(15);

        static readonly string propertiesFile = Path.Combine(Path.GetTempPath(), "dallevik-tests-" + Environment.ProcessId + ".forms");

        static ServerHost server;

        static readonly System.Collections.Generic.Dictionary<string, Func<Request, System.Text.Json.Nodes.JsonNode>> failing = new();

        public static ServerHost Server => server ??= ServerHost.Start();

        public static DeviceHost Device { get; private set; }

        /// <summary>
        /// A fresh start of the app with only these saved properties (and the server's address).
        /// </summary>
        public static DeviceHost Restart(string username = null, string password = null)
        {
            Device?.Stop();
            LoginPage.Reset();
            File.Delete(propertiesFile);
            Server.State.Reset();
            RestoreFailedRoutes();
            DeviceHost.SaveProperty(propertiesFile, "username", username);
            DeviceHost.SaveProperty(propertiesFile, "password", password);
            Device = DeviceHost.Start(Server.BaseUrl, propertiesFile);
            return Device;
        }

        /// <summary>
        /// The app closed and started again as a returning user: its saved properties and the
        /// server's state are kept.
        /// </summary>
        public static DeviceHost Relaunch()
        {
            Device.Stop();
            Device = DeviceHost.Start(Server.BaseUrl, propertiesFile);
            return Device;
        }

        /// <summary>
        /// The shared app on its home page with the server at its seed, signed in as the user, or
        /// signed out when username is null.
        /// </summary>
        public static DeviceHost Begin(string username = "alice", string password = "alice123")
        {
            if (Device == null || Device.IsFinished)
                Restart();
            Server.State.Reset();
            RestoreFailedRoutes();
            while (Device.Dialog != null)
                Device.Do("back");
            Device.Invoke(() =>
            {
                var navigation = ((App)Application.Current).NavigationPage.Navigation;
                while (navigation.ModalStack.Count > 0)
                    navigation.PopModalAsync(false);
                navigation.PopToRootAsync(false);
                BetTicket.Instance.Lines.Clear();
                Web.Instance.Logout();
                Web.Instance.Username = username;
                Web.Instance.Password = password;
            });
            Device.Settle();
            if (username != null)
                Device.Invoke(() => LoginPage.Instance.FinishAuthentication());
            Device.Settle();
            Device.Invoke(() =>
            {
                var navigation = ((App)Application.Current).NavigationPage.Navigation;
                while (navigation.ModalStack.Count > 0)
                    navigation.PopModalAsync(false);
            });
            Device.Settle();
            return Device;
        }

        /// <summary>
        /// The server answers the path with an error of this code until the next Begin or Restart.
        /// </summary>
        public static void Fail(string path, string code = "internal_error")
        {
            lock (Server.State.SyncRoot)
            {
                failing.TryAdd(path, Server.State.Routes[path]);
                Server.State.Routes[path] = request => throw new ApiError(code, "The request failed.");
            }
        }

        static void RestoreFailedRoutes()
        {
            lock (Server.State.SyncRoot)
            {
                foreach (var route in failing)
                    Server.State.Routes[route.Key] = route.Value;
                failing.Clear();
            }
        }

        /// <summary>
        /// Taps the numbered element whose line on the screen shows the text.
        /// </summary>
        public static string Tap(this DeviceHost device, string text)
        {
            return device.Do("tap " + Number(device, text));
        }

        /// <summary>
        /// Types into the numbered entry whose line shows the text (its placeholder or value).
        /// </summary>
        public static string Type(this DeviceHost device, string text, string value)
        {
            return device.Do("type " + Number(device, text) + " " + value);
        }

        public static void Await(this DeviceHost device, string text)
        {
            if (!device.WaitFor(text, Timeout))
                throw new Xunit.Sdk.XunitException("The screen never showed \"" + text + "\":\n" + device.Screen());
        }

        static int Number(DeviceHost device, string text)
        {
            device.Await(text);
            var line = device.Screen().Split('\n').FirstOrDefault(l => l.StartsWith("[") && l.Contains(text));
            if (line == null)
                throw new Xunit.Sdk.XunitException("No element shows \"" + text + "\":\n" + device.Screen());
            return int.Parse(Regex.Match(line, @"^\[(\d+)\]").Groups[1].Value);
        }
    }
}
