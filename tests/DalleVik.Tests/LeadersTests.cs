/*
 * These tests cover the Free Play social pages: the player's bets list and bet detail, the
 * activity feed and its paging, the global and friends leaderboards, the hall of fame and the
 * footer. They drive the app through the text device and check the requests and state recorded by
 * the in-process server. A theory makes one request fail for each page and checks that the page is
 * no longer busy afterwards. Two tests build BetActivity directly, or switch into a contest
 * created inside the test, to check the status text and the rankings.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using DalleVik.Server;
using TextDevice;
using Xamarin.Forms;
using Xunit;

namespace DalleVik.Tests
{
    public class LeadersTests
    {
        static State State => AppSession.Server.State;

        /// <summary>
        /// Counts list rows by the "(row)" marker the device prints before each one.
        /// </summary>
        static int Rows(string screen) => Regex.Matches(screen, @"\(row\)").Count;

        /// <summary>
        /// Reads the top page of the app's navigation page inside the app.
        /// </summary>
        static Page CurrentPage(DeviceHost device) => device.Invoke(() => ((App)Application.Current).NavigationPage.CurrentPage);

        [Fact]
        public void YourBetsListEachBetByMatchReloadAndOpenTheDetail()
        {
            var device = AppSession.Begin("bob", "bob123");
            // Formats amounts inside the app as currency without decimals, so the expectations
            // match the device's culture.
            string Money(int amount) => device.Invoke(() => amount.ToString("C0"));
            device.Tap("Free Play");

            var screen = device.Tap("Your Bets");
            // A lost bet of 40 at 1.9 had a potential win of 76.
            Assert.Contains($"[2] (row) Pine Valley Otters @ Harbor City Lanterns | Lost a potential win of {Money(76)} with a bet of {Money(40)} at 1.9 odds!", screen);

            // A parlay on two matches is one row a match.
            lock (State.SyncRoot)
                State.Bets.Add(new JsonObject
                {
                    ["bet_id"] = 5, ["account_id"] = 2, ["date"] = State.DateText(State.ResetTime), ["amount"] = 20m, ["odds_value"] = 3m, ["payout"] = 60m,
                    ["result"] = "pending", ["contest_id"] = null, ["lines"] = new JsonArray(
                        new JsonObject { ["match_id"] = 4, ["line_type"] = "over", ["line_overunder_id"] = 45, ["odds_value"] = 1.5m, ["result"] = "pending" },
                        new JsonObject { ["match_id"] = 5, ["line_type"] = "spread", ["line_spread_id"] = 51, ["odds_value"] = 2m, ["result"] = "pending" }),
                });
            // Reload fetches the list again. The new parlay on matches 4 and 5 gives two rows,
            // each showing its 20 × 3 = 60 payout.
            screen = device.Tap("Reload");
            Assert.Contains($"[2] (row) Stonebridge Comets @ Redmoor Foxes | Bet on this game for a potential win of {Money(60)}!\n"
                + $"[3] (row) Lakeside Herons @ Ironwood Sparks | Bet on this game for a potential win of {Money(60)}!\n[4] (row) Pine Valley Otters", screen);

            Assert.Contains("Stake: 40.00", device.Tap("Lost a potential"));
            // Opening the lost bet asks the server for bet 2.
            Assert.Equal(2, State.Requests.Last(r => r.Path == "get-bet").Int("bet_id"));

            // The session ended and the password changed elsewhere: the load fails.
            device.Do("back");
            lock (State.SyncRoot)
            {
                // Clearing every session and changing bob's password means the next request cannot
                // be served under his old session or login.
                State.Sessions.Clear();
                State.FindAccount(2)["password"] = "changed";
            }
            device.Tap("Reload");
            // The failed load ends at the login modal, with a toast saying the bets could not be
            // loaded.
            device.Await("=== Login (modal) ===");
            Assert.Contains(device.Toasts, t => t.Contains("Your bets could not be loaded. Please try again."));
        }

        [Fact]
        public void APlacedBetShowsInTheFeedAndItsDetailOpensItsMatch()
        {
            var device = AppSession.Begin();
            device.Tap("Free Play");
            device.Tap("Football");
            device.Tap("Stonebridge Comets");
            device.Tap("Spread +6.5");
            device.Type("Amount", "50");
            device.Tap("Place Bet");
            // Goes back twice, from the bet page and then from the games list, to the hub.
            device.Do("back");
            device.Do("back");

            var screen = device.Tap("Activity");
            Assert.Contains("[1] (row) alice | bet 50.00 on Comets @ Foxes", screen);

            screen = device.Tap("alice | bet 50.00");
            // The detail's payout is 50 × 1.91 = 95.50.
            Assert.Contains("Stake: 50.00\nOdds: 1.91\nPayout: 95.50\nResult: pending\n[1] (row) Stonebridge Comets | @ Redmoor Foxes | SPREAD | 1.91 | pending", screen);

            screen = device.Tap("Stonebridge Comets");
            Assert.Contains("=== Match Summary ===", screen);
            // Tapping the line's team opens the summary of match 4.
            Assert.Equal(4, State.Requests.Last(r => r.Path == "get-match").Int("matchId"));
        }

        [Fact]
        public void TheLeaderboardOpensGlobalSwitchesToFriendsAndOpensAProfile()
        {
            // carol follows alice only.
            var device = AppSession.Begin("carol", "carol123");
            device.Tap("Free Play");

            var screen = device.Tap("Leaderboard");
            // Ranks are shown as ordinals, and balances use thousands separators.
            Assert.Contains("Global ranking\n[3] (row) 1st | carol | 2,100.00\n[4] (row) 2nd | alice | 1,250.50\n[5] (row) 3rd | bob | 980.00\n", screen);
            screen = device.Tap("Friends");
            Assert.Contains("Friends ranking\n[3] (row) 1st | carol | 2,100.00\n[4] (row) 2nd | alice | 1,250.50\nPRO MEMBER", screen);
            // Switching back to Global shows all three players again.
            Assert.Equal(3, Rows(device.Tap("Global")));

            Assert.Contains("=== Profile ===", device.Tap("3rd | bob"));
            // The profile opened from bob's row is given bob's account id, 2.
            Assert.Equal(2, ((BaseViewModel)CurrentPage(device).BindingContext).Parameter);
        }

        [Fact]
        public void TheHallOfFameShowsTheFourRecords()
        {
            var device = AppSession.Begin();
            lock (State.SyncRoot)
                State.FindAccount(2)["biggest_balance"] = 2500m;
            device.Tap("Free Play");

            Assert.Contains("All-time biggest balance\nbob\n2,500.00\nBiggest bet\ncarol\n200.00\nBiggest gamble\ncarol\nOdds 2.40\n100.00\n"
                + "Biggest win\ncarol\n382.00", device.Tap("Hall of Fame"));
        }

        [Fact]
        public void TheActivityFeedComesNewestFirstInPagesAndShowsANewFollow()
        {
            var device = AppSession.Begin();
            device.Tap("Free Play");

            var screen = device.Tap("Activity");
            // The feed loads 5 entries at a time, newest first.
            Assert.Equal(5, Rows(screen));
            Assert.Contains("[1] (row) carol | bet 100.00 on Ptarmigans @ Glaciers", screen);
            Assert.Contains("[3] (row) 100.00 | Pine Valley Otters @ Harbor City Lanterns is starting!", screen);
            screen = device.Do("scroll");
            Assert.Contains("[6] (row) carol | follows alice", screen);
            Assert.Contains("[9] (row) carol | Welcome to the league, Alice!", screen);
            Assert.Contains("[10] (row) bob | carol | 500.00", screen);
            screen = device.Do("scroll");
            Assert.Contains("[11] (row) Won 500 or more on one bet. | High Roller | carol", screen);
            Assert.Contains("[12] (row) carol | Welcome aboard", screen);
            // Three pages bring 5 + 5 + 2 = 12 entries. A fourth scroll, asking from offset 12,
            // adds nothing.
            Assert.Equal(12, Rows(device.Do("scroll")));
            Assert.Equal(new int?[] { 0, 5, 10, 12 }, State.Requests.Where(r => r.Path == "get-activity").Select(r => r.Int("offset")));

            device.Do("back");
            device.Tap("Leaderboard");
            device.Tap("bob");
            // Unfollowing and then following bob again records a new follow, which heads the feed
            // when it is reopened.
            device.Tap("Unfollow");
            device.Tap("Follow");
            device.Do("back");
            device.Do("back");
            Assert.Contains("[1] (row) alice | follows bob", device.Tap("Activity"));
        }

        [Fact]
        public void AFeedEntryOfAKindWithoutItsOwnShapeStillShows()
        {
            var device = AppSession.Begin();
            device.Tap("Free Play");
            lock (State.SyncRoot)
                State.RecordActivity(8, 1, null, "amount", 25);
            device.Tap("Activity");
            var feed = (FreePlayActivityViewModel)CurrentPage(device).BindingContext;
            // The first page still holds 5 entries and none of them is null.
            Assert.Equal(5, device.Invoke(() => feed.Activities.Count(a => a != null)));
        }

        [Theory]
        [InlineData(typeof(FreePlayActivityPage), "get-activity", "Free Play", "Activity")]
        [InlineData(typeof(FreePlayLeaderboardPage), "get-leaders", "Free Play", "Leaderboard", "Friends")]
        [InlineData(typeof(ContestLeaderboardPage), "get-leaders", "Contests", "Spring Showdown", "Leaderboard", "Friends")]
        [InlineData(typeof(FavoritesPage), "get-favorites", "Favorites", "[ NFL ]")]
        [InlineData(typeof(BetPage), "toggle-match-alert", "Free Play", "Football", "Stonebridge Comets", "Match Alert")]
        [InlineData(typeof(BaseballCardPage), "toggle-follow", "Free Play", "Leaderboard", "3rd | bob", "ollow ]")]
        [InlineData(typeof(BaseballCardTrophiesPage), "get-account-trophies", "Free Play", "Leaderboard", "3rd | bob", "View Trophies")]
        public void AFailedRequestLeavesItsPageNotBusy(Type pageType, string path, params string[] taps)
        {
            var device = AppSession.Begin();
            // Every tap but the last is done normally. The request is made to fail just before the
            // last tap, which is the one that sends it.
            foreach (var tap in taps.SkipLast(1))
                device.Tap(tap);
            AppSession.Fail(path);
            device.Tap(taps.Last());
            device.Await("Something went wrong");
            var navigation = device.Invoke(() => ((App)Application.Current).NavigationPage.Navigation);
            // The failing page may be on the modal stack, so both stacks are searched and the last
            // page of the expected type is taken.
            var page = device.Invoke(() => navigation.NavigationStack.Concat(navigation.ModalStack).Last(p => p.GetType() == pageType));
            Assert.False(device.Invoke(() => ((BaseViewModel)page.BindingContext).IsBusy));
        }

        [Fact]
        public void TheFooterShowsTheAccountCountdownTicketAndRanking()
        {
            var device = AppSession.Begin();
            var screen = device.Tap("Free Play");
            device.Await("Ranked 2nd");
            // The footer shows the member level and name, a countdown as hh:mm:ss, and the rank.
            Assert.Matches(@"AMATEUR MEMBER - ALICE\n\[10\] \(tap\) 01:\d\d:\d\d Until The Next Game!\n\[11\] \(tap\) Ranked 2nd", device.Screen());
            // An empty ticket has no footer button.
            Assert.DoesNotContain("Ticket", device.Screen());

            device.Tap("Football");
            device.Tap("Stonebridge Comets");
            device.Tap("Spread +6.5");
            screen = device.Tap("Close");
            // Once a line is on the ticket, the footer shows the line count and a button that
            // opens the ticket.
            Assert.Contains("1 Line\n[", screen);
            Assert.Contains("=== Bet Ticket (modal) ===", device.Tap("[ Ticket ]"));
            device.Tap("Close");

            device.Tap("Until The Next Game!");
            // Tapping the countdown opens the games list.
            Assert.IsType<FreePlayGamesPage>(CurrentPage(device));
            Assert.Contains("=== Profile ===\nalice", device.Tap("Ranked 2nd"));
            // Tapping the rank opens alice's own profile, whose parameter is account id 1.
            Assert.Equal(1, ((BaseViewModel)CurrentPage(device).BindingContext).Parameter);
        }

        [Theory]
        [InlineData(false, false, null, "Bet on this game for a potential win of $240!", "#0064A9", false)]
        [InlineData(true, false, null, "The game has started!", "#0372BA", true)]
        [InlineData(true, true, "Win", "Won $240 with a bet of $100 at 2.4 odds!", "#22C064", false)]
        [InlineData(true, true, "lose", "Lost a potential win of $240 with a bet of $100 at 2.4 odds!", "#DB1F25", false)]
        [InlineData(true, true, "Push", "Push! You didn't win anything but hey, you didn't lose $100 either!", "#999999", false)]
        [InlineData(true, true, "Pending", "Waiting on payout, check back in a few minutes!", "#555555", false)]
        public void ABetsStatusLinesFollowItsMatchAndResult(bool started, bool completed, string result, string line1, string colour, bool line2Shown)
        {
            // en-US fixes the dollar format used by the expected lines.
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            // A bet of 100 at 2.4 pays 240. In the data, only a started match that has not
            // completed shows the second line.
            var bet = new BetActivity { Started = started, Completed = completed, Result = result, Amount = 100, OddsValue = 2.4, Payout = 240 };

            Assert.Equal((line1, Color.FromHex(colour), line2Shown), (bet.StatusLine1, bet.StatusLine1TextColor, bet.StatusLine2IsVisible));
            Assert.Equal("You have $100 riding on this game.", bet.StatusLine2);
        }

        [Fact]
        public void AContestRanksItsEntriesOnTheBoardAndInTheFooter()
        {
            var device = AppSession.Begin();
            device.Tap("Free Play");
            device.Tap("Leaderboard");
            device.Await("Ranked 2nd");

            // Adds entries to contest 9 whose balances put bob first and alice last.
            lock (State.SyncRoot)
                foreach (var (account, balance) in new[] { (1, 500m), (2, 700m), (3, 600m) })
                    State.ContestEntries.Add(new JsonObject { ["contest_id"] = 9, ["account_id"] = account, ["balance"] = balance });
            // Switches to contest 9 and sends the contest-switched message, so the open pages
            // reload for the contest.
            device.Invoke(() =>
            {
                Contest.SetContestMode(9);
                Messages.ContestSwitchedSend(this);
            });
            var screen = device.Tap("Global");
            Assert.Contains("(row) 1st | bob | 700.00\n[4] (row) 2nd | carol | 600.00\n[5] (row) 3rd | alice | 500.00\n", screen);
            // The footer's rank follows the contest ranking as well.
            device.Await("Ranked 3rd");
            // Contest mode is cleared at the end, which returns the app to Free Play.
            device.Invoke(() => Contest.SetContestMode(null));
        }
    }
}
