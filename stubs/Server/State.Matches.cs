// Stand-in for the game server: the matches, their bet lines, match alerts, team histories and
// the bets placed on them (get-matches, get-match, get-match-bets, toggle-match-alert,
// get-team-matches, active-bets, bet).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace DalleVik.Server
{
    public partial class State
    {
        // The six lines of a match: the field of a ticket line that holds the id, the line_type a
        // bet records, and the prefix of the match's own fields (<prefix>_id, <prefix>_odds_value).
        private static readonly (string Field, string Type, string Prefix)[] LineKinds =
        {
            ("line_spread_id", "spread", "line_spread_home"), ("line_spread_id", "spread", "line_spread_away"),
            ("line_straightup_id", "straightup", "line_straightup_home"), ("line_straightup_id", "straightup", "line_straightup_away"),
            ("line_overunder_id", "over", "line_over"), ("line_overunder_id", "under", "line_under"),
        };

        /// <summary>
        /// Every bet: { bet_id, account_id, date, amount, odds_value (the product of the lines'
        /// odds), payout (amount × odds; what a pending bet would pay), result ("pending", "win",
        /// "loss", "push"), contest_id (null in free play), lines: [{ bet_line_id, match_id,
        /// line_type (spread, straightup, over, under), line_spread_id, line_straightup_id,
        /// line_overunder_id, odds_value, result }] }.
        /// </summary>
        public JsonArray Bets => List("bets");

        public JsonArray Seasons => List("seasons");

        /// <summary>
        /// { account_id, team_id }: the teams a user marked as favourites.
        /// </summary>
        public JsonArray Favorites => List("favorites");

        /// <summary>
        /// { contest_id, account_id, balance }: a player's money in a contest; bets made in contest
        /// mode are staked from it.
        /// </summary>
        public JsonArray ContestEntries => List("contest_entries");

        #region Endpoints

        // Body: { sport (a sport name; null or "null": all), latest (not used), limit, offset,
        // completed, started, searchTerms (comma separated; a team's location or name, or a match
        // id), favorites } — null flags filter nothing. In contest mode only the contest's matches.
        // Upcoming first by start; completed ones newest first.
        private JsonNode GetMatches(Request request)
        {
            string sport = request.Str("sport");
            bool? completed = request.Bool("completed");
            bool? started = request.Bool("started");
            var terms = (request.Str("searchTerms") ?? string.Empty).Split(',').Select(t => t.Trim()).Where(t => t.Length > 0).ToList();
            int? favoritesOf = request.Bool("favorites") == true ? RequireSession(request) : null;
            var favoriteTeams = favoritesOf == null ? null : Favorites.OfType<JsonObject>().Where(f => Int(f, "account_id") == favoritesOf).Select(f => Int(f, "team_id")).ToList();

            var matches = Matches.OfType<JsonObject>()
                .Where(m => IsBlank(sport) || sport == "null" || Same(Str(FindSport(Int(m, "sport_id") ?? 0), "sport_name"), sport))
                .Where(m => completed == null || (Bool(m, "completed") == true) == completed)
                .Where(m => started == null || (Bool(m, "started") == true) == started)
                .Where(m => favoriteTeams == null || favoriteTeams.Contains(Int(m, "hometeam_id")) || favoriteTeams.Contains(Int(m, "awayteam_id")))
                .Where(m => terms.Count == 0 || terms.Any(t => MatchesTerm(m, t)))
                .Where(m => InContest(m, request.ContestId));

            matches = completed == true ? matches.OrderByDescending(m => Date(m, "start_date")) : matches.OrderBy(m => Date(m, "start_date"));

            var page = matches.Skip(request.Int("offset") ?? 0).Take(request.Int("limit") ?? int.MaxValue);

            return new JsonObject { ["matches"] = new JsonArray(page.Select(m => (JsonNode)MatchJson(m, request)).ToArray()) };
        }

        // Body: { matchId }. Answers { match } with its totals from the bets on it.
        private JsonNode GetMatch(Request request)
        {
            return new JsonObject { ["match"] = MatchJson(RequireMatch(request), request) };
        }

        // Body: { matchId, limit, offset }. Answers { bets }: one row per bet with a line on the
        // match, newest first.
        private JsonNode GetMatchBets(Request request)
        {
            var match = RequireMatch(request);

            var rows = BetsOn(match, request.ContestId)
                .OrderByDescending(b => Date(b, "date"))
                .Skip(request.Int("offset") ?? 0)
                .Take(request.Int("limit") ?? int.MaxValue)
                .Select(b =>
                {
                    var account = FindAccount(Int(b, "account_id") ?? 0);
                    return (JsonNode)new JsonObject
                    {
                        ["bet_id"] = Int(b, "bet_id"), ["match_id"] = Int(match, "match_id"), ["account_id"] = Int(b, "account_id"),
                        ["username"] = Str(account, "username"), ["account_level"] = Str(account, "account_level"),
                        ["photo_filename"] = Str(account, "photo_filename"), ["balance"] = Dec(account, "balance"),
                        ["show_pregame_bets"] = Bool(account, "show_pregame_bets") ?? false,
                        ["amount"] = Dec(b, "amount"), ["date"] = Str(b, "date"), ["result"] = Str(b, "result"),
                    };
                });

            return new JsonObject { ["bets"] = new JsonArray(rows.ToArray()) };
        }

        // Body: { matchId }. Turns the session user's alert on the match on or off; answers
        // { alert_state } as it is now.
        private JsonNode ToggleMatchAlert(Request request)
        {
            int accountId = RequireSession(request);
            var match = RequireMatch(request);
            var alert = MatchAlerts.OfType<JsonObject>().FirstOrDefault(a => Int(a, "account_id") == accountId && Int(a, "match_id") == Int(match, "match_id"));

            if (alert != null)
            {
                MatchAlerts.Remove(alert);
            }
            else
            {
                MatchAlerts.Add(new JsonObject { ["account_id"] = accountId, ["match_id"] = Int(match, "match_id") });
            }

            return new JsonObject { ["alert_state"] = alert == null };
        }

        // Body: { team_id, limit, offset }. Answers { games }: the team's matches newest first, each
        // from the team's side, with its season (the match's season_id, else the team's). The
        // season record is the team's standing in its current season; older seasons have none
        // kept (all zero), and the app counts them from the games.
        private JsonNode GetTeamMatches(Request request)
        {
            int teamId = request.Int("team_id") ?? 0;
            var team = FindTeam(teamId) ?? throw new ApiError("resource_error", $"There is no team {teamId}.");

            var games = Matches.OfType<JsonObject>()
                .Where(m => Int(m, "hometeam_id") == teamId || Int(m, "awayteam_id") == teamId)
                .OrderByDescending(m => Date(m, "start_date"))
                .Skip(request.Int("offset") ?? 0)
                .Take(request.Int("limit") ?? int.MaxValue)
                .Select(m =>
                {
                    bool home = Int(m, "hometeam_id") == teamId;
                    var opponent = FindTeam(Int(m, home ? "awayteam_id" : "hometeam_id") ?? 0);
                    int seasonId = Int(m, "season_id") ?? Int(team, "season_id") ?? 0;
                    bool current = seasonId == Int(team, "season_id");

                    return (JsonNode)new JsonObject
                    {
                        ["start_date_tz"] = Str(m, "start_date"), ["started"] = Bool(m, "started") ?? false,
                        ["completed"] = Bool(m, "completed") ?? false, ["canceled"] = Bool(m, "canceled") ?? false,
                        ["in_progress"] = Bool(m, "started") == true && Bool(m, "completed") != true,
                        ["home_team_id"] = Int(m, "hometeam_id"), ["away_team_id"] = Int(m, "awayteam_id"), ["sport_id"] = Int(m, "sport_id"),
                        ["season_id"] = seasonId,
                        ["season_name"] = Str(Seasons.OfType<JsonObject>().FirstOrDefault(s => Int(s, "season_id") == seasonId), "season_name") ?? $"Season {seasonId}",
                        ["season_wins"] = current ? Int(team, "wins") ?? 0 : 0, ["season_losses"] = current ? Int(team, "losses") ?? 0 : 0,
                        ["season_ties"] = current ? Int(team, "ties") ?? 0 : 0,
                        ["team_id"] = teamId, ["team_name"] = Str(team, "name"), ["team_score"] = Int(m, home ? "hometeam_score" : "awayteam_score") ?? 0,
                        ["opponent_team_id"] = Int(opponent, "team_id"), ["opponent_name"] = Str(opponent, "name"),
                        ["opponent_score"] = Int(m, home ? "awayteam_score" : "hometeam_score") ?? 0,
                    };
                });

            return new JsonObject { ["games"] = new JsonArray(games.ToArray()) };
        }

        // Answers { bets }: the session user's pending bets in the current mode, newest first.
        private JsonNode ActiveBets(Request request)
        {
            int accountId = RequireSession(request);

            var bets = Bets.OfType<JsonObject>()
                .Where(b => Int(b, "account_id") == accountId && Int(b, "contest_id") == request.ContestId && Str(b, "result") == "pending")
                .OrderByDescending(b => Date(b, "date"));

            return new JsonObject { ["bets"] = new JsonArray(bets.Select(b => (JsonNode)BetJson(b, request)).ToArray()) };
        }

        // Body: the bet ticket { lines: [{ match_id, line_spread_id | line_straightup_id |
        // line_overunder_id, ... }], amount }. Every line must be offered on a match that has not
        // started, and the amount above 0 and within the balance of the mode (the account's in
        // free play, the contest entry's in contest mode). The ticket becomes one bet (a parlay
        // when it has several lines) whose odds are the product of its lines' odds.
        private JsonNode PlaceBet(Request request)
        {
            int accountId = RequireSession(request);
            var ticket = (request.Fields["lines"] as JsonArray)?.OfType<JsonObject>().ToList() ?? new List<JsonObject>();
            decimal amount = Dec(request.Fields, "amount") ?? 0;
            int betId = Bets.OfType<JsonObject>().Select(b => Int(b, "bet_id") ?? 0).DefaultIfEmpty(0).Max() + 1;
            int lineId = Bets.OfType<JsonObject>().SelectMany(b => (b["lines"] as JsonArray)?.OfType<JsonObject>() ?? Enumerable.Empty<JsonObject>())
                .Select(l => Int(l, "bet_line_id") ?? 0).DefaultIfEmpty(0).Max();
            var lines = new JsonArray();
            decimal odds = 1;

            if (ticket.Count == 0)
            {
                throw new ApiError("validation_error", "Your bet ticket has no lines.");
            }

            foreach (var line in ticket)
            {
                var match = FindMatch(Int(line, "match_id") ?? 0);
                var kinds = LineKinds.Where(k => Int(line, k.Field) != null && Int(match, k.Prefix + "_id") == Int(line, k.Field)).ToList();

                if (match == null || kinds.Count != 1 || LineKinds.Select(k => k.Field).Distinct().Count(f => Int(line, f) != null) != 1)
                {
                    throw new ApiError("validation_error", "A line on your ticket is not offered any more.");
                }

                if (Bool(match, "started") == true || Bool(match, "completed") == true || Bool(match, "canceled") == true || Date(match, "start_date") <= DateTime.Now)
                {
                    throw new ApiError("validation_error", $"The {TeamName(match, "awayteam_id")} @ {TeamName(match, "hometeam_id")} game has already started.");
                }

                decimal lineOdds = Dec(match, kinds[0].Prefix + "_odds_value") ?? 1;
                odds *= lineOdds;
                lines.Add(new JsonObject
                {
                    ["bet_line_id"] = ++lineId, ["match_id"] = Int(match, "match_id"), ["line_type"] = kinds[0].Type,
                    ["line_spread_id"] = Int(line, "line_spread_id"), ["line_straightup_id"] = Int(line, "line_straightup_id"),
                    ["line_overunder_id"] = Int(line, "line_overunder_id"), ["odds_value"] = lineOdds, ["result"] = "pending",
                });
            }

            if (amount <= 0)
            {
                throw new ApiError("validation_error", "Please enter an amount above 0.");
            }

            var account = FindAccount(accountId);
            var wallet = request.ContestId == null ? account
                : FindEntry(request.ContestId, accountId)
                    ?? throw new ApiError("validation_error", "You are not registered in this contest.");
            decimal balance = Dec(wallet, "balance") ?? 0;

            if (amount > balance)
            {
                throw new ApiError("validation_error", $"Your balance of {balance:0.00} does not cover a bet of {amount:0.00}.");
            }

            wallet["balance"] = balance - amount;

            if (request.ContestId == null)
            {
                account["pending"] = (Int(account, "pending") ?? 0) + 1;
                account["pending_amount"] = (Dec(account, "pending_amount") ?? 0) + amount;
                account["total_bets"] = (Int(account, "total_bets") ?? 0) + 1;
                account["total_bet_amount"] = (Dec(account, "total_bet_amount") ?? 0) + amount;
            }

            Bets.Add(new JsonObject
            {
                ["bet_id"] = betId, ["account_id"] = accountId, ["date"] = DateText(DateTime.Now), ["amount"] = amount, ["odds_value"] = odds,
                ["payout"] = Math.Round(amount * odds, 2), ["result"] = "pending", ["contest_id"] = request.ContestId, ["lines"] = lines,
            });
            RecordActivity(BetActivityType, accountId, request.ContestId, "bet_id", betId);

            string kind = lines.Count > 1 ? $"{lines.Count}-line parlay" : "bet";
            return new JsonObject { ["bet_id"] = betId, ["message"] = $"Your {kind} of {amount:0.00} at {odds:0.00} has been placed. It pays {Math.Round(amount * odds, 2):0.00} if it wins." };
        }

        #endregion

        #region Helpers for the handlers

        public JsonObject FindTeam(int id)
        {
            return Teams.OfType<JsonObject>().FirstOrDefault(t => Int(t, "team_id") == id);
        }

        public JsonObject FindSport(int id)
        {
            return Sports.OfType<JsonObject>().FirstOrDefault(s => Int(s, "sport_id") == id);
        }

        /// <summary>
        /// The bets in this mode (contestId null: free play) with a line on the match.
        /// </summary>
        public IEnumerable<JsonObject> BetsOn(JsonObject match, int? contestId)
        {
            return Bets.OfType<JsonObject>().Where(b => Int(b, "contest_id") == contestId
                && ((b["lines"] as JsonArray)?.OfType<JsonObject>().Any(l => Int(l, "match_id") == Int(match, "match_id")) ?? false));
        }

        /// <summary>
        /// The match as the client reads it: its own fields, its teams and sport, whether the
        /// session user has an alert on it or follows one of its teams, and the totals of the bets
        /// on it in the request's mode.
        /// </summary>
        public JsonObject MatchJson(JsonObject match, Request request)
        {
            var json = match.DeepClone().AsObject();
            int matchId = Int(match, "match_id") ?? 0;
            var bets = BetsOn(match, request.ContestId).ToList();
            var biggest = bets.OrderByDescending(b => Dec(b, "amount")).FirstOrDefault();
            var bettor = FindAccount(Int(biggest, "account_id") ?? 0);

            json["sport_name"] = Str(FindSport(Int(match, "sport_id") ?? 0), "sport_name");
            json["has_lines"] = LineKinds.Any(k => Int(match, k.Prefix + "_id") != null);
            json["match_alert_active"] = MatchAlerts.OfType<JsonObject>().Any(a => Int(a, "account_id") == request.AccountId && Int(a, "match_id") == matchId);

            foreach (string side in new[] { "hometeam", "awayteam" })
            {
                var team = FindTeam(Int(match, side + "_id") ?? 0);
                json[side + "_name"] = Str(team, "name");
                json[side + "_location"] = Str(team, "location");
                json[side + "_initials"] = Str(team, "initials");
                json[side + "_conference_name"] = Str(team, "conference");
                json[side + "_wins"] = Int(team, "wins");
                json[side + "_losses"] = Int(team, "losses");
                json[side + "_ties"] = Int(team, "ties");
                json[side + "_favorite"] = Favorites.OfType<JsonObject>().Any(f => Int(f, "account_id") == request.AccountId && Int(f, "team_id") == Int(team, "team_id"));
            }

            json["total_bets"] = bets.Count;
            json["total_wagers"] = bets.Sum(b => Dec(b, "amount") ?? 0);
            json["account_wagers"] = bets.Select(b => Int(b, "account_id")).Distinct().Count();
            json["biggest_wager"] = Dec(biggest, "amount");
            json["biggest_bettor"] = Str(bettor, "username");
            json["biggest_bettor_photo_filename"] = Str(bettor, "photo_filename");

            return json;
        }

        /// <summary>
        /// The bet as the client's Bet reads it: its fields, and its matches (MatchJson) each with
        /// the bet's lines on that match.
        /// </summary>
        public JsonObject BetJson(JsonObject bet, Request request)
        {
            var json = bet.DeepClone().AsObject();
            var lines = (bet["lines"] as JsonArray)?.OfType<JsonObject>().ToList() ?? new List<JsonObject>();
            var account = FindAccount(Int(bet, "account_id") ?? 0);

            json.Remove("lines");
            json["account_transaction_id"] = Int(bet, "account_transaction_id") ?? 0;
            json["show_pregame_bets"] = Bool(account, "show_pregame_bets") ?? false;
            json["comment_count"] = Int(bet, "comment_count") ?? 0;
            json["matches"] = new JsonArray(lines.GroupBy(l => Int(l, "match_id") ?? 0).Select(g =>
            {
                var match = MatchJson(FindMatch(g.Key), request);
                match["lines"] = new JsonArray(g.Select(l =>
                {
                    var line = l.DeepClone().AsObject();
                    line["bet_id"] = Int(bet, "bet_id");
                    line["account_id"] = Int(bet, "account_id");
                    line["date"] = Str(bet, "date");
                    line["amount"] = Dec(bet, "amount") ?? 0;
                    line["contest_id"] = Int(bet, "contest_id");
                    line["bet_result"] = Str(bet, "result");
                    return (JsonNode)line;
                }).ToArray());
                return (JsonNode)match;
            }).ToArray());

            return json;
        }

        private JsonObject RequireMatch(Request request)
        {
            int id = request.Int("matchId") ?? 0;
            return FindMatch(id) ?? throw new ApiError("resource_error", $"There is no match {id}.");
        }

        private string TeamName(JsonObject match, string key)
        {
            return Str(FindTeam(Int(match, key) ?? 0), "name");
        }

        private bool MatchesTerm(JsonObject match, string term)
        {
            if (Str(match, "match_id") == term)
            {
                return true;
            }

            return new[] { FindTeam(Int(match, "hometeam_id") ?? 0), FindTeam(Int(match, "awayteam_id") ?? 0) }
                .Any(t => new[] { Str(t, "location"), Str(t, "name"), Str(t, "location") + " " + Str(t, "name") }
                    .Any(n => n != null && n.Contains(term, StringComparison.OrdinalIgnoreCase)));
        }

        public static decimal? Dec(JsonNode node, string key)
        {
            var value = node?[key] as JsonValue;

            if (value == null)
            {
                return null;
            }

            if (value.TryGetValue(out decimal number))
            {
                return number;
            }

            return value.TryGetValue(out string text) && decimal.TryParse(text, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out number) ? number : null;
        }

        #endregion
    }
}
