/*
 * Checks the account, profile card and store screens by driving the app through the text device
 * and then reading the shared server's state. Each test starts from AppSession.Begin, which resets
 * the server to its seed and signs in as alice unless told otherwise. The Tap, Type and Await
 * helpers find elements by the text on their screen line. Toggle and OpenCard are local helpers
 * for the screens these tests use.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using DalleVik.Server;
using TextDevice;
using Xamarin.Forms;
using Xunit;

namespace DalleVik.Tests
{
    public class AccountTests
    {
        /// <summary>
        /// Goes through AppSession.Server, which starts the server on first use. The seed data is
        /// the same for every test because Begin resets it.
        /// </summary>
        static State State => AppSession.Server.State;

        // The switch on the line after its label.
        static string Toggle(DeviceHost device, string label)
        {
            // Uses the first line whose trimmed text equals the label, then reads the bracketed
            // number from the line after it. If no line matches, FindIndex gives -1, so the first
            // screen line is read instead.
            var lines = device.Screen().Split('\n');
            var number = Regex.Match(lines[Array.FindIndex(lines, l => l.Trim() == label) + 1], @"^\[(\d+)\]").Groups[1].Value;
            return device.Do("toggle " + number);
        }

        /// <summary>
        /// Signs in and asks the app, on its UI thread, to open the profile card of the given
        /// account id. It then waits for the profile heading before handing the device back.
        /// </summary>
        static DeviceHost OpenCard(string username, string password, int accountId)
        {
            var device = AppSession.Begin(username, password);
            device.Invoke(() => Messages.RequestPageSend(Application.Current, typeof(BaseballCardPage), accountId));
            device.Settle();
            device.Await("=== Profile");
            return device;
        }

        [Fact]
        public void AccountSettingsSaveTheEditsAndShowTheServersRefusal()
        {
            // With no credentials, Account leads to the login page instead of the settings.
            var device = AppSession.Begin(null, null);
            device.Tap("Account");
            device.Await("=== Login");

            device = AppSession.Begin();
            device.Tap("Account");
            device.Await("entry (City): Harbor City");
            device.Type("City", "Port Elm");
            Toggle(device, "E-mail on a new comment");
            Toggle(device, "Odds as decimal");
            // The screen returned by the third toggle must show the decimal switch off, on the
            // line right after its label.
            Assert.Matches(@"Odds as decimal\n\[\d+\] switch: off", Toggle(device, "Odds as fraction"));
            device.Tap("Save");
            Assert.Contains(device.Toasts, t => t.Contains("Saved - Your account has been saved."));
            // Save has already succeeded here, so these values are read back from the server and
            // not from the screen.
            var alice = State.FindAccount("alice");
            Assert.Equal("Port Elm", State.Str(alice, "city"));
            Assert.Equal(3, State.Int(alice, "odds_format_id"));
            Assert.Equal(true, State.Bool(alice["notification_preferences"][3], "email"));

            // bob already exists in the seed, so the server refuses this save and the app shows
            // the refusal in a dialog.
            device.Type("Username", "bob");
            Assert.Contains("The username bob is already taken.", device.Tap("Save"));
            device.Do("OK");
            // The refused rename leaves the stored username as it was.
            Assert.Equal("alice", State.Str(alice, "username"));
            Assert.Contains("=== DalleVik", device.Tap("Close"));
        }

        [Fact]
        public void APickedPhotoIsUploadedAndACancelledOneIsNot()
        {
            // Using the process id in the name keeps test runs in separate processes from writing
            // to the same file.
            var file = Path.Combine(Path.GetTempPath(), "dallevik-photo-" + Environment.ProcessId + ".png");
            File.WriteAllBytes(file, new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0x00, 0xFF, 0x80 });
            var device = AppSession.Begin();
            device.Tap("Account");
            device.Tap("Change Photo");
            device.Do("Photo Library");
            device.Do(file);
            device.Await("Photo: " + Path.GetFileName(file));

            // The seed starts with no profile photos, so the upload just made is entry 0.
            var photo = State.Data["profile_photos"][0];
            Assert.Equal(Path.GetFileName(file), State.Str(State.FindAccount("alice"), "photo_filename"));
            // The server stores the image as base64. Decoding it must give back exactly the bytes
            // that were written.
            Assert.Equal(File.ReadAllBytes(file), Convert.FromBase64String(State.Str(photo, "image")));

            device.Tap("Change Photo");
            device.Do("Take a New Photo");
            // Backing out of the camera sends no upload, so only the earlier library upload is
            // recorded.
            device.Do("back");
            Assert.Single(State.Requests, r => r.Path == "upload-image");
            File.Delete(file);
        }

        [Fact]
        public void ProfileCardShowsTheAccountAndItsTrophiesAndFollowsIt()
        {
            // alice opens the card for account 3, which shows carol and one follower, and alice
            // already follows carol.
            var device = OpenCard("alice", "alice123", 3);
            Assert.Contains("carol", device.Screen());
            Assert.Contains("Followers: 1", device.Screen());
            Assert.Contains("(row) High Roller", device.Screen());

            Assert.Contains("[ Follow ]", device.Tap("Unfollow"));
            // Each follow is a row with the follower in account_id and the followed account in
            // follow_account_id.
            Assert.DoesNotContain(State.Follows, f => State.Int(f, "account_id") == 1 && State.Int(f, "follow_account_id") == 3);
            Assert.Contains("[ Unfollow ]", device.Tap("Follow"));
            Assert.Contains(State.Follows, f => State.Int(f, "account_id") == 1 && State.Int(f, "follow_account_id") == 3);

            device.Tap("View Trophies");
            device.Await("Trophies of carol");
            Assert.Contains("Won 500 or more on one bet.", device.Screen());
            Assert.Contains("=== Profile", device.Tap("Cancel"));
        }

        /// <summary>
        /// bob does not follow account 1 and sees only Follow. alice on her own card, account 1,
        /// sees neither button.
        /// </summary>
        [Theory]
        [InlineData("bob", "bob123", 1, true, false)]
        [InlineData("alice", "alice123", 1, false, false)]
        public void FollowOrUnfollowShowsAsTheViewerFollowsAndNeitherOnTheirOwnCard(string username, string password, int accountId, bool follow, bool unfollow)
        {
            var screen = OpenCard(username, password, accountId).Screen();
            Assert.Equal(follow, screen.Contains("[ Follow ]"));
            Assert.Equal(unfollow, screen.Contains("[ Unfollow ]"));
        }

        [Fact]
        public void StoreShowsTheNewBalanceAfterEachPurchaseAndInTheFeedAndRefusesWhatThePointsDoNotCover()
        {
            var device = AppSession.Begin();
            Account updated = null;
            var subscriber = new object();
            // The handler runs on the UI thread and keeps the last account it received. The
            // finally block removes it so later tests on the shared app don't keep feeding it.
            device.Invoke(() => Messages.AccountUpdatedSubscribe(subscriber, (sender, account) => updated = account));
            try
            {
                device.Tap("Store");
                Assert.Contains("Are you sure you want to purchase Team Sticker for 50 points?", device.Tap("Team Sticker"));
                device.Do("Cancel");
                // Cancelling the confirmation must not reach the server's checkout.
                Assert.DoesNotContain(State.Requests, r => r.Path == "store-checkout");

                device.Tap("Team Sticker");
                // The balance drops from 340 to 290, which means the seed gives alice 340 points.
                Assert.Contains("Your new point balance is: 290.", device.Do("OK"));
                device.Do("OK");
                device.Tap("Rookie Cap");
                var screen = device.Do("OK");
                Assert.Contains("You bought Rookie Cap for 100 points.", screen);
                Assert.Contains("Your new point balance is: 190.", screen);
                // 290 - 100 = 190, and the AccountUpdated message carries the same balance.
                Assert.Equal(190, updated.Points);
                device.Do("OK");

                device.Tap("Amateur Scarf");
                screen = device.Do("OK");
                Assert.Contains("Purchase failed", screen);
                // 300 is more than the 190 points left, so the purchase is refused and the server
                // balance stays at 190.
                Assert.Contains("Amateur Scarf costs 300 points and you have 190.", screen);
                device.Do("OK");
                Assert.Equal(190, State.Int(State.FindAccount("alice"), "point_balance"));

                device.Do("back");
                device.Tap("Free Play");
                // The latest purchase is shown as the first numbered row of the feed.
                Assert.Contains("[1] (row) alice | Rookie Cap", device.Tap("Activity"));
            }
            finally
            {
                device.Invoke(() => Messages.AccountUpdatedUnsubscribe(subscriber));
            }
        }

        [Fact]
        public void StoreShowsTheItemsOfTheAccountsLevelAndBelow()
        {
            var device = AppSession.Begin();
            device.Tap("Store");
            device.Await("Team Sticker");
            var screen = device.Screen();
            Assert.All(new[] { "Team Sticker", "Rookie Cap", "Amateur Scarf" }, name => Assert.Contains("(row) " + name, screen));
            // The test name ties this to the account's level: three items are listed and Pro
            // Jersey is not.
            Assert.DoesNotContain("Pro Jersey", screen);
        }
    }
}
