/*
 * These tests drive the app through a text device that taps, types and reads back a rendered
 * screen. They check the outcome against the in-process server's State: the requests it recorded,
 * the bets it holds and the account balances. Each UI test starts a session with AppSession.Begin
 * (alice unless other credentials are given) and usually walks from the Free Play hub to a sport
 * list and then a match's bet page. Some tests change server state under State.SyncRoot before the
 * app reloads. The last two build Match and TeamMatchGroup objects directly and check their
 * formatted values without any server.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using DalleVik.Server;
using TextDevice;
using Xunit;

namespace DalleVik.Tests
{
    public class BettingTests
    {
        /// <summary>
        /// Looks up the server state through AppSession.Server on every access instead of holding
        /// it in a field.
        /// </summary>
        static State State => AppSession.Server.State;

        /// <summary>
        /// Walks from the hub to the sport list and then the match row. It waits for the "Match
        /// Alert" text, which only the bet page shows, so the returned screen is the loaded bet
        /// page and not a page still in transition.
        /// </summary>
        static string OpenBetPage(DeviceHost device, string sport, string row)
        {
            device.Tap("Free Play");
            device.Tap(sport);
            device.Tap(row);
            device.Await("Match Alert");
            return device.Screen();
        }

        [Fact]
        public void TheHubLeavesContestModeAndBadgesThePendingBets()
        {
            // carol is put in contest 4 before the hub opens. Opening Free Play must drop that
            // mode, so the active-bets request goes out with no contest id.
            var device = AppSession.Begin("carol", "carol123");
            device.Invoke(() => Contest.SetContestMode(4));

            device.Tap("Free Play");

            // The badge under the "Your Bets" button must read 1, the count of carol's pending
            // bets.
            Assert.Matches(@"\[ Your Bets \]\n1\n", device.Screen());
            Assert.Null(State.Requests.Last(r => r.Path == "active-bets").ContestId);
            Assert.Contains("Northgate Glaciers", device.Tap("Hockey"));
            // Tapping Hockey must ask the server for the NHL games.
            Assert.Equal("NHL", State.Requests.Last(r => r.Path == "get-matches").Str("sport"));
        }

        [Fact]
        public void TheGamesListGroupsByDateSearchesAndShowsPastGames()
        {
            var device = AppSession.Begin();
            Assert.Contains("Past games", device.Tap("Upcoming Games"));
            device.Do("back");

            device.Tap("Free Play");
            var screen = device.Tap("Basketball");
            // Each match under the heading of its date, one heading a date.
            var days = device.Invoke(() => new[] { State.ResetTime.AddMinutes(150).ToString("D"), State.ResetTime.AddDays(1).ToString("D") });
            // Takes the screen lines above the first line that holds the row and picks the last
            // heading among them, which is the nearest date heading above that match.
            string HeadingOf(string row) => screen.Split('\n').TakeWhile(l => !l.Contains(row)).Last(l => l.StartsWith("-- "));
            Assert.Equal(($"-- {days[0]} --", $"-- {days[1]} --"), (HeadingOf("Cedar Bay Owls"), HeadingOf("Lakeside Herons")));
            // There must be exactly one heading for each distinct date. If both matches fell on
            // the same day, only one heading would be expected.
            Assert.Equal(days.Distinct().Count(), screen.Split('\n').Count(l => l.StartsWith("-- ")));

            // The Herons count is taken before any search, so that clearing the search can be
            // checked for duplicated rows.
            int herons = Regex.Matches(screen, "Herons").Count;
            // Gets the games view model from the current page's binding context, so SearchText can
            // be set directly as the search bar's clear button would set it.
            var games = (FreePlayGamesViewModel)device.Invoke(() => ((App)Xamarin.Forms.Application.Current).NavigationPage.CurrentPage.BindingContext);
            screen = device.Type("Search teams", "herons");
            Assert.DoesNotContain("Cedar Bay Owls", screen);
            // The bar's clear button sends no search: the games from before it come back, each once.
            device.Invoke(() => games.SearchText = "");
            screen = device.Screen();
            Assert.Contains("Cedar Bay Owls", screen);
            Assert.Equal(herons, Regex.Matches(screen, "Herons").Count);

            // "toggle 1" switches the list to past games. The finished Sparks @ Herons game
            // appears and the upcoming Owls game is gone.
            screen = device.Do("toggle 1");
            Assert.Contains("Ironwood Sparks | 98 | @ Lakeside Herons | 101 | Final", screen);
            Assert.DoesNotContain("Cedar Bay Owls", screen);

            // Upcoming games asked for during a search leave no past game behind once it is cleared.
            device.Type("Search teams", "herons");
            device.Do("toggle 1");
            device.Invoke(() => games.SearchText = "");
            Assert.DoesNotContain("Ironwood Sparks", device.Screen());

            // Clearing the search through the device restores the list, and tapping a game row
            // opens its bet page.
            device.Type("Search teams", "");
            Assert.Contains("=== Bet ===", device.Tap("Cedar Bay Owls"));
        }

        [Fact]
        public void ALineButtonPutsTheLineOnTheTicket()
        {
            var device = AppSession.Begin();
            OpenBetPage(device, "Football", "Stonebridge Comets");

            // Tapping a line button opens the ticket modal with that line on it. The row names the
            // team and the spread, and the odds follow in brackets.
            var screen = device.Tap("Spread +6.5");

            Assert.Contains("=== Bet Ticket (modal) ===\n-- COMETS @ FOXES --\n[1] (row) Foxes +6.5 (1.91)", screen);
            Assert.Equal((4, 41), device.Invoke(() => (BetTicket.Instance.Lines.Single().MatchID, BetTicket.Instance.Lines.Single().LineSpreadID.Value)));
        }

        [Fact]
        public void TheMatchAlertTogglesAndTheHomeCountdownFollowsIt()
        {
            var device = AppSession.Begin();
            Assert.Contains("Match alert on", OpenBetPage(device, "Football", "Stonebridge Comets"));

            // Tapping the button again turns the alert for this match off.
            Assert.Contains("Match alert off", device.Tap("Match Alert"));

            // Alice's next alerted match is now the one a day away.
            device = AppSession.Relaunch();
            // Relaunch returns a new device. The countdown text is awaited before the screen is
            // read so that the home page has loaded.
            device.Await("Until The Next Game!");
            // The expected date is formatted inside the app with "f", the full date and short
            // time, so it uses the same culture as the screen.
            Assert.Contains(device.Invoke(() => State.ResetTime.AddDays(1).ToString("f")), device.Screen());
        }

        [Fact]
        public void TeamStatsGroupTheGamesBySeasonAndLoadMore()
        {
            var device = AppSession.Begin();
            // Holds the same SyncRoot lock that every direct edit of server state in these tests
            // holds.
            lock (State.SyncRoot)
            {
                // 21 Lanterns games last season, won, lost and tied in turn; the first page of 20 holds 18.
                for (int i = 0; i < 21; i++)
                {
                    // Score pairs are picked by i % 3: i = 0 gives 21-14 (a win), i = 1 gives
                    // 10-17 (a loss), and i = 2 gives 20-20 (a tie). Over 21 games that is 7 of
                    // each.
                    int[] score = { 21, 14, 10, 17, 20, 20 };
                    State.Matches.Add(new JsonObject
                    {
                        ["match_id"] = 100 + i, ["sport_id"] = 1, ["hometeam_id"] = 1, ["awayteam_id"] = 3, ["season_id"] = 2,
                        ["start_date"] = State.DateText(State.ResetTime.AddDays(-200 - i)), ["started"] = true, ["completed"] = true,
                        ["canceled"] = false, ["hometeam_score"] = score[i % 3 * 2], ["awayteam_score"] = score[i % 3 * 2 + 1],
                    });
                }
            }
            // The extra games are added before the bet page opens, so the stats page requested
            // from it includes them.
            OpenBetPage(device, "Football", "Harbor City Lanterns");

            var screen = device.Tap("Lanterns Stats");
            // The average counts the combined score of decided games only. The first page's 18
            // games give 6 of each result, and with (35 + 27) / 2 the average is 31.0.
            Assert.Contains("-- LANTERNS | THIS SEASON | Wins: 6 | Losses: 3 | Ties: 1 | Average points: 41.0 --", screen);
            Assert.Contains("-- LANTERNS | LAST SEASON | Wins: 6 | Losses: 6 | Ties: 6 | Average points: 31.0 --", screen);

            screen = device.Tap("More Games");
            // After More Games all 21 games are counted, which gives 7 wins, 7 losses and 7 ties.
            Assert.Contains("LAST SEASON | Wins: 7 | Losses: 7 | Ties: 7", screen);
            Assert.Equal(23, Regex.Matches(screen, @"\(row\)").Count);

            // Cancel closes the stats and returns to the bet page.
            Assert.Contains("=== Bet ===", device.Tap("Cancel"));
        }

        [Fact]
        public void APlacedParlayIsOneBetAtTheProductOfItsOdds()
        {
            var device = AppSession.Begin();
            bool placed = false;
            // The handler records that the bet-placed message was sent. It is unsubscribed right
            // after placing so it does not outlive the test.
            device.Invoke(() => Messages.BetPlacedSubscribe(this, sender => placed = true));
            OpenBetPage(device, "Football", "Stonebridge Comets");
            // Both lines are on the same match. Closing the ticket between the two taps returns to
            // the bet page to pick the second line.
            device.Tap("Over 47.5");
            device.Tap("Close");
            device.Tap("Win 3.10");

            var screen = device.Type("Amount", "50");
            Assert.Contains("-- COMETS @ FOXES --\n[1] (row) Over 47.5 (1.91)\n[2] (row) Foxes to win (3.10)", screen);
            screen = device.Tap("Place Bet");
            device.Invoke(() => Messages.BetPlacedUnsubscribe(this));

            // 1.91 × 3.10 = 5.921, so 50 pays 296.05.
            Assert.Contains("=== Bet ===", screen);
            Assert.Contains(device.Toasts, t => t.Contains("Your 2-line parlay of 50.00 at 5.92 has been placed. It pays 296.05"));
            var bet = State.Bets.OfType<JsonObject>().Last();
            Assert.Equal((1, 5.921m, 296.05m, "pending", 2), (State.Int(bet, "account_id"), State.Dec(bet, "odds_value"), State.Dec(bet, "payout"), State.Str(bet, "result"), bet["lines"].AsArray().Count));
            // The stake is taken from alice's account: 1250.50 − 50 = 1200.50.
            Assert.Equal(1200.50m, State.Dec(State.FindAccount(1), "balance"));
            Assert.True(placed);
            // A placed ticket is emptied.
            Assert.Equal(0, device.Invoke(() => BetTicket.Instance.Lines.Count));
        }

        [Fact]
        public void TheServerRefusesABadTicketThroughAnAlertAndTheLinesStay()
        {
            var device = AppSession.Begin();
            OpenBetPage(device, "Football", "Stonebridge Comets");
            device.Tap("Spread +6.5");

            // Types the amount, taps Place Bet and checks the alert text. It then sends "1" to
            // close the alert, so the ticket is back for the next try.
            void Refused(string amount, string message)
            {
                device.Type("Amount", amount);
                Assert.Contains(message, device.Tap("Place Bet"));
                device.Do("1");
            }

            // A non-empty amount is typed first, so the empty amount that follows replaces a real
            // value.
            device.Type("Amount", "30");
            Refused("", "Please enter an amount above 0.");
            // One cent above the 1250.50 balance is already refused.
            Refused("1250.51", "Your balance of 1250.50 does not cover a bet of 1250.51.");

            Assert.Contains("[1] (row) Foxes +6.5 (1.91)", device.Screen());
            // The bet count stays at 4 and the balance is unchanged, so neither refused ticket was
            // stored.
            Assert.Equal(4, State.Bets.Count);
            Assert.Equal(1250.50m, State.Dec(State.FindAccount(1), "balance"));
        }

        [Fact]
        public void AStartedMatchSumsUpTheBetsOnItAndListsThem()
        {
            var device = AppSession.Begin();
            device.Tap("Free Play");
            device.Tap("Football");
            // "toggle 1" shows past games, where the finished match's row carries "Final".
            device.Do("toggle 1");

            var screen = device.Tap("Final");
            // Two bets of 100 and 40 sum to 140.00, and alice's 100 is the biggest.
            Assert.Contains("Total bets: 2\nTotal wagers: 140.00\nBettors: 2\nBiggest wager: 100.00\nBiggest bettor: alice", screen);

            screen = device.Tap("View Bets");
            Assert.Contains("[1] (row) alice | 100.00 | win\n[2] (row) bob | 40.00 | loss", screen);

            // After the bets are cleared, the list is opened again and must be loaded anew, which
            // shows the empty-list message.
            lock (State.SyncRoot)
                State.Bets.Clear();
            device.Do("back");
            Assert.Contains("No bets have been placed on this match.", device.Tap("View Bets"));
        }

        [Fact]
        public void AMatchsLinesReadAsItsButtonsShowThem()
        {
            // The invariant culture fixes the decimal point the formatted strings are compared
            // against.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            var match = new Match
            {
                AwayteamName = "Comets", LineOverValue = 47.5m, LineSpreadHomeValue = 6.5m, LineSpreadAwayValue = -7m,
                LineStraightUpHomeOddsValue = -3.1m, LineStraightUpAwayOddsValue = 1.38m,
            };

            // A positive spread gets a plus sign and a negative one keeps its minus with one
            // decimal. The odds of −3.1 show as 3.10, without the sign and with two decimals.
            Assert.Equal(("+6.5", "-7.0", "3.10", "1.38", "47.5"), (match.LineSpreadHomeValueString, match.LineSpreadAwayValueString,
                match.LineStraightUpHomeOddsValueString, match.LineStraightUpAwayOddsValueString, match.LineOverValueString));
            // With the away team "Comets", the line begins "COME", followed by the away spread and
            // the over/under.
            Assert.Equal("COME -7.0  O/U 47.5", match.DetailLine2);

            // A spread of zero and odds of null both read "N/A".
            match.LineSpreadHomeValue = 0;
            match.LineStraightUpAwayOddsValue = null;
            Assert.Equal(("N/A", "N/A"), (match.LineSpreadHomeValueString, match.LineStraightUpAwayOddsValueString));
        }

        [Fact]
        public void ASeasonKeepsTheServersRecordOrCountsItsOwnGames()
        {
            // Builds one game for the Lanterns in last season. Completed and SeasonWins can be set
            // for each game.
            TeamMatch Game(int us, int them, bool completed = true, int wins = 0) => new TeamMatch
            {
                TeamName = "Lanterns", SeasonName = "Last Season", SportType = SportType.NFL, Completed = completed,
                TeamScore = us, OpponentScore = them, SeasonWins = wins,
            };

            // Three completed games give one win, one loss and one tie. The unfinished 30-0 game
            // adds to no count.
            var counted = new TeamMatchGroup(2) { Game(21, 14), Game(10, 17), Game(20, 20), Game(30, 0, completed: false) };
            // Each group's totals are read only after FinishedLoading has been called on it.
            counted.FinishedLoading();
            var kept = new TeamMatchGroup(1) { Game(21, 14, wins: 6), Game(20, 20, wins: 6) };
            kept.FinishedLoading();

            // Ties and unplayed games stay out of the average.
            Assert.Equal(("LANTERNS", "LAST SEASON", true, 1, 1, 1, 31.0), (counted.TeamName, counted.SeasonName, counted.ShowTies, counted.Wins, counted.Losses, counted.Ties, counted.AveragePoints));
            // The kept group reports the 6 wins carried on its games, with no losses or ties. Its
            // average of 35.0 comes from the only decided game, 21 + 14.
            Assert.Equal((6, 0, 0, 35.0), (kept.Wins, kept.Losses, kept.Ties, kept.AveragePoints));
        }
    }
}
