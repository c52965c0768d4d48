/*
 * These tests cover contests: the contest lists, registering and unregistering with the entry fee
 * moving between the account and the contest, prizes, and the hub that puts the app into contest
 * mode. They also cover games and bets limited to a contest, and the contest leaderboards. Each
 * test drives the app through the text device and checks the server's State. Balance reads either
 * the account balance or a contest entry's balance. OpenHub opens the Spring Showdown hub and
 * waits for it to load. AddContestBet puts a pending bet into contest 1 directly on the server.
 */
using System.Linq;
using System.Text.Json.Nodes;
using DalleVik.Server;
using TextDevice;
using Xamarin.Forms;
using Xunit;

namespace DalleVik.Tests
{
    /// <summary>
    /// The seed: alice is in the running Spring Showdown (every sport, from 36 hours ago to two days
    /// ahead; bob and carol too) and the ended Winter Cup; Gridiron Sprint (NFL, fee 50) and Hoops
    /// Classic (NBA, fee 2000) are upcoming.
    /// </summary>
    public class ContestTests
    {
        static State State => AppSession.Server.State;

        /// <summary>
        /// With no contest id this reads the account's own balance. Otherwise it reads the balance
        /// of the account's entry in that contest.
        /// </summary>
        static decimal? Balance(int accountId, int? contestId = null) => contestId == null
            ? State.Dec(State.FindAccount(accountId), "balance") : State.Dec(State.FindEntry(contestId, accountId), "balance");

        /// <summary>
        /// Waits for the player count so the hub's contest data has loaded before the screen is
        /// returned.
        /// </summary>
        static string OpenHub(DeviceHost device)
        {
            device.Tap("Contests");
            device.Tap("Spring Showdown");
            device.Await("Players: 3");
            return device.Screen();
        }

        /// <summary>
        /// Adds a pending single over bet of 20 at 1.91, paying 38.2, in contest 1 and dated an
        /// hour before reset. The line id repeats the bet id, and the over/under id is derived from
        /// the match: match 4 gives 45.
        /// </summary>
        static void AddContestBet(int betId, int accountId, int matchId)
        {
            lock (State.SyncRoot)
                State.Bets.Add(new JsonObject
                {
                    ["bet_id"] = betId, ["account_id"] = accountId, ["date"] = State.DateText(State.ResetTime.AddHours(-1)), ["amount"] = 20m, ["odds_value"] = 1.91m, ["payout"] = 38.2m, ["result"] = "pending", ["contest_id"] = 1,
                    ["lines"] = new JsonArray(new JsonObject { ["bet_line_id"] = betId, ["match_id"] = matchId, ["line_type"] = "over", ["line_overunder_id"] = matchId * 10 + 5, ["odds_value"] = 1.91m, ["result"] = "pending" }),
                });
        }

        [Fact]
        public void TheListsShowTheRunningAndUpcomingContestsOrSayThereAreNone()
        {
            var device = AppSession.Begin();

            device.Tap("Contests");
            var screen = device.Screen();
            // Winter Cup has ended, so it is in neither list.
            Assert.Matches(@"Your Contests\n\[1\] \(row\) Spring Showdown \| Ends .* \| Players: 3\nUpcoming Contests\n\[2\] \(row\) Gridiron Sprint \| NFL \| .*\n\[3\] \(row\) Hoops Classic \| NBA \|", screen);
            Assert.DoesNotContain("Winter Cup", screen);
            Assert.DoesNotContain("no upcoming contests", screen);

            lock (State.SyncRoot)
            {
                // The higher index is removed first so that index 1 still names the same contest,
                // which leaves only the first contest in the list.
                State.ContestEntries.Clear();
                State.Contests.RemoveAt(2);
                State.Contests.RemoveAt(1);
            }
            // Going back and opening Contests again reloads both lists from the changed state.
            device.Do("back");
            screen = device.Tap("Contests");
            Assert.Contains("Your Contests\nYou have not registered for any contests.\n(no rows)\nUpcoming Contests\nThere are no upcoming contests.\n(no rows)", screen);
        }

        [Fact]
        public void RegisteringTakesTheFeeAndMovesTheContestToYourContests()
        {
            var device = AppSession.Begin();
            // The app is in contest 1 when it registers, yet the registration request carries no
            // contest id.
            device.Invoke(() => Contest.SetContestMode(1));
            device.Tap("Contests");

            Assert.Contains("Gridiron Sprint\nNFL\nBegins", device.Tap("Gridiron Sprint"));
            Assert.Contains("Are you sure you want to spend", device.Tap("Register"));
            var screen = device.Do("OK");

            Assert.Contains(device.Toasts, t => t.Contains("You are registered for the Gridiron Sprint contest. The entry fee of 50.00 was taken from your balance."));
            Assert.Matches(@"=== Contests ===\nYour Contests\n.*Spring Showdown.*\n.*Gridiron Sprint \| NFL \| Ends .* \| Players: 1\nUpcoming Contests\n\[3\] \(row\) Hoops Classic", screen);
            Assert.Null(State.Requests.Last(r => r.Path == "contest-register").ContestId);
            // The fee of 50 is taken from the account (1250.50 → 1200.50), and the new entry
            // starts at 500.
            Assert.Equal((1200.50m, 500m), (Balance(1), Balance(1, 2)));
        }

        [Fact]
        public void ThePrizesShowTheirRanksAndCancelCloses()
        {
            var device = AppSession.Begin();
            OpenHub(device);

            var screen = device.Tap("View Prizes");
            Assert.Contains("=== Prizes (modal) ===\nSpring Showdown\n[1] (row) 1 | Gold cup\n[2] (row) 2-3 | 500 store points\n[3] (row) 4-10 | 100 store points", screen);

            Assert.Contains("=== Contest ===", device.Tap("Cancel"));
        }

        [Fact]
        public void TheHubEntersContestModeFiltersItsGamesAndUnregisters()
        {
            var device = AppSession.Begin();
            var screen = OpenHub(device);
            Assert.Contains("Spring Showdown\nBegins", screen);
            // Opening the hub makes contest 1 the current contest.
            Assert.Equal(1, device.Invoke(() => Contest.GetCurrentContest()));

            screen = device.Tap("Basketball");
            Assert.Contains("Cedar Bay Owls", screen);
            Assert.DoesNotContain("Stonebridge Comets", screen);
            device.Do("back");
            // Of alice's favourites the Lanterns play in three days, after the contest ends.
            screen = device.Tap("Favorites");
            Assert.Contains("Westport Mariners", screen);
            Assert.DoesNotContain("Lanterns", screen);
            device.Do("back");

            // Unregister asks for confirmation first, and "OK" accepts it.
            device.Tap("Unregister");
            screen = device.Do("OK");
            Assert.Contains(device.Toasts, t => t.Contains("You have left the Spring Showdown contest. The entry fee of 100.00 was refunded to your balance."));
            Assert.Contains("Your Contests\nYou have not registered for any contests.", screen);
            // The refunded fee of 100 brings the account from 1250.50 to 1350.50, and the entry is
            // removed.
            Assert.Equal(1350.50m, Balance(1));
            Assert.Null(State.FindEntry(1, 1));

            // A contest of one sport has no sport buttons.
            lock (State.SyncRoot)
                State.ContestEntries.Add(new JsonObject { ["contest_id"] = 2, ["account_id"] = 1, ["balance"] = 500m });
            // Goes back and opens the contest list again so that it reloads with the new entry for
            // Gridiron Sprint.
            device.Do("back");
            device.Tap("Contests");
            screen = device.Tap("Gridiron Sprint");
            // Waits for Gridiron Sprint's hub to load before its screen is checked for sport
            // buttons.
            device.Await("Players: 1");
            Assert.DoesNotContain("Football", device.Screen());
        }

        [Fact]
        public void ContestGamesKeepToTheContestAndBetsComeFromItsBalance()
        {
            var device = AppSession.Begin();
            OpenHub(device);

            var screen = device.Tap("All Games");
            Assert.Contains("Stonebridge Comets", screen);
            // The Otters (two days ago) and Lanterns (three days ahead) games fall outside the contest.
            Assert.DoesNotContain("Harbor City Lanterns", screen);
            // "toggle 1" shows the contest's past games, and the second toggle returns to upcoming
            // games.
            screen = device.Do("toggle 1");
            Assert.Contains("Ironwood Sparks | 98 | @ Lakeside Herons | 101 | Final", screen);
            Assert.DoesNotContain("Pine Valley Otters", screen);
            device.Do("toggle 1");
            Assert.DoesNotContain("Cedar Bay Owls", device.Type("Search teams", "comets"));
            Assert.Contains("Cedar Bay Owls", device.Type("Search teams", ""));

            // Moves match 7 into the contest window and then starts the page's pull-to-refresh on
            // its only ListView. The Lanterns row appearing shows that the list reloaded.
            lock (State.SyncRoot)
                State.FindMatch(7)["start_date"] = State.DateText(State.ResetTime.AddDays(1));
            device.Invoke(() => ((ContentPage)((App)Application.Current).NavigationPage.CurrentPage).Content.LogicalChildren.OfType<ListView>().Single().BeginRefresh());
            device.Await("Harbor City Lanterns");

            device.Tap("Stonebridge Comets");
            device.Tap("Spread +6.5");
            device.Type("Amount", "50");
            device.Tap("Place Bet");
            Assert.Contains(device.Toasts, t => t.Contains("Your bet of 50.00 at 1.91 has been placed."));
            // The stake comes from the contest balance (1150 → 1100), while the account keeps its
            // 1250.50.
            Assert.Equal((1100m, 1250.50m), (Balance(1, 1), Balance(1)));
            // The stored bet records the contest it was placed in.
            Assert.Equal(1, State.Int(State.Bets.Last(), "contest_id"));
        }

        [Fact]
        public void TheContestLeaderboardRanksByContestBalanceAndOpensAProfile()
        {
            // carol opens the hub so the friends board can be checked against the accounts she
            // follows.
            var device = AppSession.Begin("carol", "carol123");
            OpenHub(device);

            var screen = device.Tap("Leaderboard");
            // Waits for the last name on the board before the whole ranking is read.
            device.Await("bob");
            // Rows are ordered by contest balance, highest first.
            Assert.Matches(@"Global leaderboard\n\[3\] \(row\) 1 \| carol \| 1320\.00\n\[4\] \(row\) 2 \| alice \| 1150\.00\n\[5\] \(row\) 3 \| bob \| 900\.00", device.Screen());

            // carol follows alice only.
            screen = device.Tap("Friends");
            Assert.Contains("Friends leaderboard", screen);
            Assert.Contains("alice | 1150.00", screen);
            Assert.DoesNotContain("bob", screen);

            // Tapping a leaderboard row opens that player's profile, and its text is awaited until
            // the profile has loaded.
            screen = device.Tap("alice");
            Assert.Contains("=== Profile ===", screen);
            device.Await("Feeling lucky");
        }

        [Fact]
        public void ContestBetsListThoseFriendsAlsoBetOn()
        {
            var device = AppSession.Begin();
            // alice and carol both bet on match 4 in the contest, and alice alone bets on match 8.
            AddContestBet(11, 1, 4);
            AddContestBet(12, 3, 4);
            AddContestBet(13, 1, 8);
            OpenHub(device);

            var screen = device.Tap("Your Bets");
            device.Await("Stonebridge Comets @ Redmoor Foxes");
            screen = device.Screen();
            // The row for match 4 names carol as also having bet on it.
            Assert.Contains(" | Pending | Also bet: carol", screen);
            Assert.DoesNotContain("Cedar Bay Owls", screen);

            Assert.Contains("=== Bet Detail ===", device.Tap("Stonebridge Comets @ Redmoor Foxes"));
        }

        [Fact]
        public void AnEntryFeeUpToTheBalanceRegistersAndMoreIsRefused()
        {
            var device = AppSession.Begin();
            lock (State.SyncRoot)
                State.FindAccount(1)["balance"] = 2000m;
            device.Tap("Contests");

            device.Tap("Hoops Classic");
            device.Tap("Register");
            device.Do("OK");
            // Registering spends the whole balance, leaving 0, and the entry starts at 5000.
            Assert.Equal((0m, 5000m), (Balance(1), Balance(1, 3)));

            device.Tap("Gridiron Sprint");
            device.Tap("Register");
            // With a balance of 0, the fee of 50 is refused before any confirmation dialog or
            // request.
            Assert.Null(device.Dialog);
            Assert.Contains(device.Toasts, t => t.Contains("Unable to register - You do not have enough money to register for this contest!"));
            // Only the Hoops Classic registration reached the server.
            Assert.Single(State.Requests, r => r.Path == "contest-register");
        }

        [Fact]
        public void APrizeRankIsOneNumberOrARangeWithThousandsSeparated()
        {
            var device = AppSession.Begin();
            device.Tap("Contests");
            device.Tap("Hoops Classic");

            // A single rank prints as one number. A range prints as "first-last", with thousands
            // separated as in 1,000.
            Assert.Contains("[1] (row) 1 | Champion ring\n[2] (row) 2-1,000 | Team sticker", device.Tap("View Prizes"));
        }
    }
}
