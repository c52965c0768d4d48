/*
 * Exercises the social pages (followers and following, invitations, messages, feedback and
 * favorite teams) against the shared test server. Tests seed extra data straight into the server
 * state under its SyncRoot lock, then read the screen by counting "(row)" markers. Eventually
 * waits for changes the app sends to the server in the background. The tests check paging, local
 * search filtering, removal of duplicates across pages, and rollback when a request fails.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using DalleVik.Server;
using Xamarin.Forms;
using Xunit;

namespace DalleVik.Tests
{
    public class SocialTests
    {
        [Fact]
        public void FriendsButtonsOpenEachFollowListAndInvite()
        {
            // bob follows nobody, alice follows him, and carol is a third account to find.
            var device = AppSession.Begin("bob", "bob123");
            device.Tap("Friends");

            device.Tap("Following");
            device.Await("No records found.");
            device.Do("back");
            device.Tap("Followers");
            device.Await("(row) alice");
            // Followers lists only accounts that follow bob, so carol is absent.
            Assert.DoesNotContain("(row) carol", device.Screen());
            device.Do("back");
            device.Tap("Find Friends");
            device.Await("(row) carol");
            Assert.Contains("(row) alice", device.Screen());
            // The search list leaves out the signed-in account itself.
            Assert.DoesNotContain("(row) bob", device.Screen());
            Assert.Contains("=== Invite", device.Tap("[ Invite ]"));
            device.Do("back");
            device.Do("back");

            // The Friends page has its own Invite button besides the one on the search page.
            Assert.Contains("=== Invite", device.Tap("Invite"));
        }

        [Fact]
        public void FollowersComeInPagesAndSearchStaysWithinThem()
        {
            var device = AppSession.Begin();
            AddFollowersOfAlice(23);
            device.Tap("Friends");
            device.Tap("Followers");

            // Rows are sorted by username, so carol and fan01 to fan19 fill the first page of 20,
            // and scrolling adds fan20 to fan23 for 24.
            device.Await("(row) fan19");
            Assert.Equal(20, Rows(device.Screen()));
            Assert.Equal(24, Rows(device.Do("scroll")));

            // bob is not among alice's followers, so nothing matches.
            device.Type("Search", "bob");
            Assert.Contains("No records found.", device.Tap("[ Search ]"));
            // Matching ignores case, so "CAR" finds carol, and scrolling during a search adds no
            // rows.
            device.Type("Search", "CAR");
            Assert.Equal(1, Rows(device.Tap("[ Search ]")));
            Assert.Equal(1, Rows(device.Do("scroll")));
            // Clearing the search restores all 24 loaded rows without asking the server again, so
            // search filters only what is already loaded.
            var asked = AppSession.Server.State.Requests.Count(r => r.Path.EndsWith("-followers"));
            Assert.Equal(24, Rows(device.Type("Search", "")));
            Assert.Equal(asked, AppSession.Server.State.Requests.Count(r => r.Path.EndsWith("-followers")));

            device.Tap("(row) carol");
            var card = device.Invoke(() => ((App)Application.Current).NavigationPage.CurrentPage);
            Assert.IsType<BaseballCardPage>(card);
            // The card opens for carol's account, id 3, passed as the page parameter.
            Assert.Equal(3, ((BaseViewModel)card.BindingContext).Parameter);
        }

        [Fact]
        public void InvitesComposeTheServersTemplateByEmailOrText()
        {
            var device = AppSession.Begin();
            device.Tap("Friends");
            device.Tap("Invite");
            // Baseline for counting the activities the invite actions start.
            var started = device.StartedActivities.Count;

            device.Tap("Invite by E-mail");
            var email = device.StartedActivities.Last();
            Assert.Equal("android.intent.action.SEND", email.Action);
            Assert.Equal("message/rfc822", email.Type);
            Assert.Equal("alice invites you to DalleVik", email.Extras["android.intent.extra.SUBJECT"]);
            Assert.Contains("name alice as your referrer", email.Extras["android.intent.extra.TEXT"]);
            // Calls the e-mail service directly with a recipient, which must land in the EMAIL
            // extra.
            device.Invoke(() => DependencyService.Get<IMessageServices>().ComposeEmail("dana@example.com", "Join", "Come play", false));
            Assert.Equal("dana@example.com", device.StartedActivities.Last().Extras["android.intent.extra.EMAIL"]);

            device.Tap("Invite by Text Message");
            var text = device.StartedActivities.Last();
            Assert.Equal("sms:", text.Data.ToString());
            Assert.StartsWith("alice invites you", text.Extras["sms_body"]);

            device.Tap("Post to Facebook");
            device.Tap("Tweet");
            Assert.Contains(device.Toasts, t => t.Contains("Unable to post to Facebook on this device."));
            Assert.Contains(device.Toasts, t => t.Contains("Unable to compose a Tweet on this device."));
            // Three activities: the invite e-mail, the direct e-mail and the text message. The
            // Facebook and Tweet attempts only show toasts and fetch no templates.
            Assert.Equal(started + 3, device.StartedActivities.Count);
            Assert.DoesNotContain(AppSession.Server.State.Requests, r => r.Path.StartsWith("invite-template-facebook") || r.Path.StartsWith("invite-template-twitter"));
        }

        [Fact]
        public void MessagesPageSearchAndOpenMarkingThemRead()
        {
            var device = AppSession.Begin();
            device.Tap("Messages");

            device.Await("(row) Tonight's game");
            var screen = device.Screen();
            // The first page holds ten messages in the shown order; scrolling loads the last two,
            // for twelve.
            Assert.Equal(10, Rows(screen));
            Assert.True(screen.IndexOf("Tonight's game") < screen.IndexOf("Bonus points") && screen.IndexOf("Bonus points") < screen.IndexOf("Rematch"));
            Assert.Contains("(row) First bet", device.Do("scroll"));
            Assert.Equal(12, Rows(device.Screen()));

            // "bonus" also matches "Tonight's game", whose title lacks the word, so the search
            // looks beyond titles.
            device.Type("Search messages", "bonus");
            screen = device.Tap("[ Search ]");
            Assert.Equal(2, Rows(screen));
            Assert.Contains("(row) Tonight's game", screen);
            Assert.Equal(2, Rows(device.Do("scroll")));
            Assert.Equal(12, Rows(device.Type("Search messages", "")));

            device.Tap("(row) Bonus points");
            device.Await("Your streak earned you 50 points.");
            Assert.Contains("=== Message", device.Screen());
            // Opening message 3 must clear its unread flag on the server.
            var message = AppSession.Server.State.Data["account_messages"].AsArray().First(m => State.Int(m, "account_message_id") == 3);
            Assert.False(State.Bool(message, "unread"));
        }

        [Fact]
        public void FeedbackIsSentOnlyWhenTheServerTakesIt()
        {
            var device = AppSession.Begin();
            var feedback = AppSession.Server.State.Data["feedback"].AsArray();

            device.Tap("Feedback");
            // An empty message is not sent and the modal stays open.
            Assert.Contains("=== Feedback (modal)", device.Tap("Submit"));
            device.Type("editor", "Great game");
            Assert.Contains("=== DalleVik", device.Tap("Submit"));
            Assert.Equal("Great game", State.Str(feedback.Single(), "message"));
            // The feedback is stored once, under account 1, the signed-in account.
            Assert.Equal(1, State.Int(feedback.Single(), "account_id"));

            device.Tap("Feedback");
            device.Type("editor", "Never mind");
            Assert.Contains("=== DalleVik", device.Tap("Cancel"));
            // Cancelling sends nothing, so the list still holds one entry.
            Assert.Single(feedback);
        }

        [Fact]
        public void LeagueButtonListsItsTeamsAndTappingOneTogglesIt()
        {
            var device = AppSession.Begin();
            device.Tap("Favorites");

            // The NFL list shows four teams, with the Lanterns already a favorite.
            var screen = device.Tap("[ NFL ]");
            Assert.Contains("(row) Harbor City Lanterns | Favorite", screen);
            Assert.Equal(4, Rows(screen));
            Assert.Equal(Color.Red, device.Invoke(() => ((Xamarin.Forms.Button)device.Target(1)).BackgroundColor));
            Assert.NotEqual(Color.Red, device.Invoke(() => ((Xamarin.Forms.Button)device.Target(2)).BackgroundColor));

            Assert.Contains("(row) Pine Valley Otters | Favorite", device.Tap("(row) Pine Valley Otters"));
            // The screen updates before the server is told, so the server state is polled.
            Assert.True(Eventually(() => IsFavorite(1, 2)));
            Assert.DoesNotContain("Otters | Favorite", device.Tap("(row) Pine Valley Otters"));
            Assert.True(Eventually(() => !IsFavorite(1, 2)));

            // A toggle the server fails leaves the team as it was.
            var favorites = (FavoritesViewModel)device.Invoke(() => ((App)Application.Current).NavigationPage.CurrentPage.BindingContext);
            // Makes the next toggle fail; the team was left not favorite by the two toggles above
            // and must stay so.
            AppSession.Fail("toggle-favorite");
            device.Tap("(row) Pine Valley Otters");
            device.Await("Something went wrong");
            Assert.False(device.Invoke(() => favorites.Favorites.Single(f => f.TeamId == 2).IsFavorite));
        }

        [Fact]
        public void NoRecordsShowOnlyWhenTheListIsEmpty()
        {
            // A finished paging (the page after the last is empty) is no empty list.
            var device = AppSession.Begin();
            device.Tap("Friends");
            device.Tap("Following");
            device.Await("(row) carol");
            // Scrolling past the last page adds no "No records found." to a list that has rows.
            Assert.DoesNotContain("No records found.", device.Do("scroll"));

            device = AppSession.Begin("carol", "carol123");
            device.Tap("Messages");
            // An account with no messages gets the messages page's own empty text.
            device.Await("You have no messages.");
        }

        [Fact]
        public void AFollowerListThatShiftsBetweenPagesShowsEachAccountOnce()
        {
            var device = AppSession.Begin();
            AddFollowersOfAlice(23);
            device.Tap("Friends");
            device.Tap("Followers");
            device.Await("(row) fan19");

            // A new follower sorts first, so the second page starts with one already shown.
            AddFollowersOfAlice(1, "aardvark");
            var screen = device.Do("scroll");
            Assert.Equal(24, Rows(screen));
            Assert.Single(Regex.Matches(screen, @"\(row\) fan19"));
        }

        [Fact]
        public void VirtualTeamsAreNotOfferedAsFavorites()
        {
            var device = AppSession.Begin();
            // Server state is changed under SyncRoot, like the helpers below, because the server
            // reads the same collections.
            lock (AppSession.Server.State.SyncRoot)
                AppSession.Server.State.Teams.Add(new JsonObject { ["team_id"] = 99, ["sport_id"] = 1, ["location"] = "All", ["name"] = "Stars", ["virtual"] = true });
            device.Tap("Favorites");

            var screen = device.Tap("[ NFL ]");
            // A virtual team of the same sport is left out, so the count stays at four.
            Assert.Equal(4, Rows(screen));
            Assert.DoesNotContain("Stars", screen);
        }

        /// <summary>
        /// Each listed item shows as a line marked "(row)", so counting the markers gives the rows
        /// shown.
        /// </summary>
        static int Rows(string screen) => Regex.Matches(screen, @"\(row\)").Count;

        static void AddFollowersOfAlice(int count, string name = "fan")
        {
            var state = AppSession.Server.State;
            lock (state.SyncRoot)
                for (int i = 1; i <= count; i++)
                {
                    // Ids start 100 past the account count, so if 3 accounts exist the first new
                    // id is 103, and each one added moves the next up by one.
                    int id = state.Accounts.Count + 100;
                    // Two-digit numbering (fan01 to fan23) keeps name order equal to number order;
                    // a single follower takes the name unchanged.
                    state.Accounts.Add(new JsonObject { ["account_id"] = id, ["username"] = count == 1 ? name : name + i.ToString("00"), ["active"] = true });
                    state.Follows.Add(new JsonObject { ["account_id"] = id, ["follow_account_id"] = 1 });
                }
        }

        static bool IsFavorite(int accountId, int teamId)
        {
            // Reads favorites under the lock because the server may be writing them.
            lock (AppSession.Server.State.SyncRoot)
                return AppSession.Server.State.Data["favorites"].AsArray().Any(f => State.Int(f, "account_id") == accountId && State.Int(f, "team_id") == teamId);
        }

        /// <summary>
        /// Polls every 100 ms until the condition holds or AppSession.Timeout passes, then checks
        /// once more so the result reflects the final state.
        /// </summary>
        static bool Eventually(Func<bool> condition)
        {
            var deadline = DateTime.UtcNow + AppSession.Timeout;
            while (!condition() && DateTime.UtcNow < deadline)
                Thread.Sleep(100);
            return condition();
        }
    }
}
