/*
 * Checks what the app shows at start-up, depending on the saved credentials and the server's
 * answers, and that an error from the home page's buttons leads back home. Restart gives a fresh
 * start from saved credentials or none. Begin gives a signed-in device. Server settings and routes
 * changed by a test are put back in finally blocks, because later tests share the same server.
 */
using System;
using System.Text.RegularExpressions;
using DalleVik.Server;
using Xunit;

namespace DalleVik.Tests
{
    public class StartTests
    {
        [Fact]
        public void ReturningUserSeesTheCountdownToTheirNextAlertedMatch()
        {
            var device = AppSession.Restart("alice", "alice123");

            // Alice's next alerted match starts two hours after the server's seed was laid.
            device.Await("Until The Next Game!");
            // Reads the hh:mm:ss countdown. Time has passed since the seed, so anything from 118
            // to 120 minutes is accepted.
            var countdown = Regex.Match(device.Screen(), @"(\d\d):(\d\d):(\d\d) Until The Next Game!");
            var left = new TimeSpan(int.Parse(countdown.Groups[1].Value), int.Parse(countdown.Groups[2].Value), int.Parse(countdown.Groups[3].Value));
            Assert.InRange(left, TimeSpan.FromMinutes(118), TimeSpan.FromMinutes(120));
            // The match time is shown in the full date and short time format of the current
            // culture.
            Assert.Contains(AppSession.Server.State.ResetTime.AddHours(2).ToString("f"), device.Screen());
        }

        [Fact]
        public void WithNothingSavedTheLoginPageOpensAtStart()
        {
            var device = AppSession.Restart();

            device.Await("=== Login");
            Assert.Contains("Password", device.Screen());
        }

        [Fact]
        public void AServerThatNeedsANewerAppOpensTheUpgradePage()
        {
            AppSession.Server.MinAppVersion = new Version(2, 0);
            try
            {
                var device = AppSession.Restart("alice", "alice123");
                device.Await("=== Upgrade");
                Assert.Contains("Head to the Play Store to get the new version.", device.Screen());
            }
            finally
            {
                // Cleared even on failure, so later restarts don't open the upgrade page.
                AppSession.Server.MinAppVersion = null;
            }
        }

        [Fact]
        public void HomeButtonsOpenTheirPagesAndAnErrorReturnsHome()
        {
            var device = AppSession.Begin();

            Assert.Contains("=== Developer Settings", device.Tap("Developer Settings"));
            Assert.Contains(AppSession.Server.BaseUrl, device.Screen());
            device.Do("back");

            var routes = AppSession.Server.State.Routes;
            routes.TryGetValue("get-store-items", out var storeItems);
            // Replaces the store route with one that always throws an internal error.
            routes["get-store-items"] = request => throw new ApiError("internal_error", "down");
            try
            {
                device.Tap("Store");
                device.Await("=== Error");
                Assert.Contains("=== DalleVik", device.Tap("Home"));
            }
            finally
            {
                if (storeItems == null)
                    routes.Remove("get-store-items");
                else
                    routes["get-store-items"] = storeItems;
            }
        }
    }
}
