// Stand-in for the game server: the user's bets by match, one bet, the leaderboards with their
// records, the user's ranking and the activity feed (all-bets-by-match, get-bet, get-leaders,
// get-leaders-global, get-leaderboard-ranking, get-activity), computed from the accounts, bets,
// follows and activities; in contest mode (the contest_id cookie) from that contest's bets and
// its contest_entries' balances.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace DalleVik.Server
{
    public partial class State
    {
        // The client's ActivityType numbers of the activities kept here.
        public const int CommentActivityType = 1;
        public const int MessageActivityType = 4;
        public const int TrophyActivityType = 5;
        public const int ReloadActivityType = 6;
        public const int PurchaseActivityType = 7;
        public const int ReferralActivityType = 9;
        public const int FollowActivityType = 10;
        public const int MatchStartActivityType = 11;
        public const int BetActivityType = 12;

        /// <summary>
        /// { activity_id, activity_type_id, account_id, activity_date, contest_id (the bet's; null in
        /// free play) } and by type: 1 account_id commented (comment); 4 account_id sent
        /// account_message_id; 5 account_id won trophy_id; 6 bookie_account_id reloaded account_id
        /// with amount; 7 account_id bought store_item_id; 9 account_id referred referral_account_id;
        /// 10 account_id followed follow_account_id; 11 match_id, on which account_id bet, started;
        /// 12 account_id placed bet_id.
        /// </summary>
        public JsonArray Activities => List("activities");

        #region Endpoints

        // Body: { limit, offset }. Answers { bets }: one row per bet and match of the session user's
        // bets in the mode, newest bet first, with the match's state, the bet's result, the results
        // of its lines on that match, and whom the user follows who bet on that match too.
        private JsonNode AllBetsByMatch(Request request)
        {
            int accountId = RequireSession(request);
            var followed = FollowedBy(accountId).ToList();

            var rows = ModeBets(request.ContestId)
                .Where(b => Int(b, "account_id") == accountId)
                .OrderByDescending(b => Date(b, "date")).ThenByDescending(b => Int(b, "bet_id"))
                .SelectMany(b => BetLines(b).GroupBy(l => Int(l, "match_id") ?? 0).Select(g =>
                {
                    var match = FindMatch(g.Key);
                    decimal amount = Dec(b, "amount") ?? 0;
                    var row = new JsonObject
                    {
                        ["bet_id"] = Int(b, "bet_id"), ["account_id"] = accountId, ["bet_date"] = Str(b, "date"), ["amount"] = amount,
                        ["odds_value"] = Dec(b, "odds_value") ?? 0,
                        // What the bet pays if it wins (a lost bet's stored payout is 0).
                        ["payout"] = Math.Round(amount * (Dec(b, "odds_value") ?? 0), 2),
                        ["match_id"] = g.Key, ["start_date"] = Str(match, "start_date"),
                        ["started"] = Bool(match, "started") ?? false, ["canceled"] = Bool(match, "canceled") ?? false,
                        ["completed"] = Bool(match, "completed") ?? false, ["result"] = ResultName(Str(b, "result")),
                        ["results"] = new JsonArray(g.Select(l => (JsonNode)new JsonObject { ["result"] = ResultName(Str(l, "result")) }).ToArray()),
                        ["bet_friend_participants"] = new JsonArray(followed
                            .Where(f => BetsOn(match, request.ContestId).Any(o => Int(o, "account_id") == Int(f, "account_id")))
                            .Select(f => (JsonNode)AccountJson(f, accountId)).ToArray()),
                    };

                    foreach (string side in new[] { "hometeam", "awayteam" })
                    {
                        var team = FindTeam(Int(match, side + "_id") ?? 0);
                        row[side + "_location"] = Str(team, "location");
                        row[side + "_name"] = Str(team, "name");
                    }

                    return row;
                }))
                .Skip(Math.Max(request.Int("offset") ?? 0, 0))
                .Take(Math.Max(request.Int("limit") ?? 50, 0));

            return new JsonObject { ["bets"] = new JsonArray(rows.Select(r => (JsonNode)r).ToArray()) };
        }

        // Body: { bet_id }. Answers { bets: [bet] } (BetJson) when the bet is one of the mode's.
        private JsonNode GetBet(Request request)
        {
            int id = request.Int("bet_id") ?? 0;
            var bet = ModeBets(request.ContestId).FirstOrDefault(b => Int(b, "bet_id") == id)
                ?? throw new ApiError("resource_error", $"There is no bet {id}.");

            return new JsonObject { ["bets"] = new JsonArray(BetJson(bet, request)) };
        }

        // Answers { leaders }: the session user and the accounts they follow, ranked among
        // themselves by their balance in the mode.
        private JsonNode GetLeaders(Request request)
        {
            int accountId = RequireSession(request);
            var friends = FollowedBy(accountId).Select(a => Int(a, "account_id")).Append(accountId).ToList();

            return new JsonObject { ["leaders"] = LeadersJson(Standings(request.ContestId).Where(s => friends.Contains(Int(s.Account, "account_id")))) };
        }

        // Answers { leaders, alltime_biggest_balance, biggest_bet, biggest_gamble, biggest_win }:
        // every player of the mode ranked by balance, and the mode's records (each null while
        // nothing holds it).
        private JsonNode GetLeadersGlobal(Request request)
        {
            int? contestId = request.ContestId;
            var standings = Standings(contestId).ToList();
            var bets = ModeBets(contestId).ToList();
            var board = new JsonObject { ["leaders"] = LeadersJson(standings) };

            // The highest balance ever held: an account's biggest_balance (or its balance when
            // higher); in a contest, whose entry is highest now.
            var richest = standings
                .Select(s => (s.Account, Biggest: contestId == null ? Math.Max(Dec(s.Account, "biggest_balance") ?? 0, s.Balance) : s.Balance, s.Balance))
                .OrderByDescending(s => s.Biggest).FirstOrDefault();

            if (richest.Account != null)
            {
                var record = RecordJson(richest.Account, richest.Balance);
                record["biggest_balance"] = richest.Biggest;
                record["biggest_balance_date"] = contestId == null && (Dec(richest.Account, "biggest_balance") ?? 0) >= richest.Balance
                    ? Str(richest.Account, "biggest_balance_date") : DateText(DateTime.Now);
                board["alltime_biggest_balance"] = record;
            }
            else
            {
                board["alltime_biggest_balance"] = null;
            }

            // The largest stake, the longest odds, and the largest payout of a won bet (its amount
            // is what it paid).
            board["biggest_bet"] = BetRecordJson(bets.OrderByDescending(b => Dec(b, "amount")).FirstOrDefault(), "amount", contestId);
            board["biggest_gamble"] = BetRecordJson(bets.OrderByDescending(b => Dec(b, "odds_value")).FirstOrDefault(), "amount", contestId);
            board["biggest_win"] = BetRecordJson(bets.Where(b => Str(b, "result") == "win").OrderByDescending(b => Dec(b, "payout")).FirstOrDefault(), "payout", contestId);

            return board;
        }

        // Answers { leaders: [the session user's row] } of the mode's global board; no rows when
        // the user has no place in it (a contest not entered).
        private JsonNode GetLeaderboardRanking(Request request)
        {
            int accountId = RequireSession(request);
            var board = LeadersJson(Standings(request.ContestId));

            return new JsonObject { ["leaders"] = new JsonArray(board.OfType<JsonObject>().Where(l => Int(l, "account_id") == accountId).Select(l => l.DeepClone()).ToArray()) };
        }

        // Body: { limit, offset }. Answers { activities }: newest first, the activities of the mode
        // by the session user and whom they follow, and the follows of the user.
        private JsonNode GetActivity(Request request)
        {
            int accountId = RequireSession(request);
            var friends = FollowedBy(accountId).Select(a => Int(a, "account_id")).Append(accountId).ToList();

            var page = Activities.OfType<JsonObject>()
                .Where(a => Int(a, "contest_id") == request.ContestId)
                .Where(a => friends.Contains(Int(a, "account_id")) || (Int(a, "activity_type_id") == FollowActivityType && Int(a, "follow_account_id") == accountId))
                .OrderByDescending(a => Date(a, "activity_date")).ThenByDescending(a => Int(a, "activity_id"))
                .Skip(Math.Max(request.Int("offset") ?? 0, 0))
                .Take(Math.Max(request.Int("limit") ?? 5, 0))
                .Select(a => (JsonNode)ActivityJson(a, accountId, request.ContestId));

            return new JsonObject { ["activities"] = new JsonArray(page.ToArray()) };
        }

        #endregion

        #region Helpers for the handlers

        /// <summary>
        /// Adds an activity of the type by the account, about what the key names (bet_id,
        /// follow_account_id, store_item_id or referral_account_id).
        /// </summary>
        public void RecordActivity(int typeId, int accountId, int? contestId, string key, int id)
        {
            Activities.Add(new JsonObject
            {
                ["activity_id"] = Activities.OfType<JsonObject>().Select(a => Int(a, "activity_id") ?? 0).DefaultIfEmpty(0).Max() + 1,
                ["activity_type_id"] = typeId, ["account_id"] = accountId, ["activity_date"] = DateText(DateTime.Now),
                ["contest_id"] = contestId, [key] = id,
            });
        }

        // The account's id, username and photo under the names prefix_account_id, prefix_username and
        // prefix_photo_filename.
        private static void AccountFields(JsonObject data, string prefix, JsonObject account)
        {
            data[prefix + "_account_id"] = Int(account, "account_id");
            data[prefix + "_username"] = Str(account, "username");
            data[prefix + "_photo_filename"] = Str(account, "photo_filename");
        }

        // The first item of the list whose key holds the id.
        private JsonObject Find(string list, string key, int? id)
        {
            return List(list).OfType<JsonObject>().FirstOrDefault(i => Int(i, key) == id);
        }

        private IEnumerable<JsonObject> ModeBets(int? contestId)
        {
            return Bets.OfType<JsonObject>().Where(b => Int(b, "contest_id") == contestId);
        }

        private static IEnumerable<JsonObject> BetLines(JsonObject bet)
        {
            return (bet["lines"] as JsonArray)?.OfType<JsonObject>() ?? Enumerable.Empty<JsonObject>();
        }

        // A stored result as the client names it: Win, Lose, Push, Pending.
        private static string ResultName(string result)
        {
            switch (result)
            {
                case "win": return "Win";
                case "loss": return "Lose";
                case "push": return "Push";
                case "pending": return "Pending";
                default: return result;
            }
        }

        /// <summary>
        /// The players of the mode and their balance: the active accounts in free play, the
        /// contest's entries in a contest.
        /// </summary>
        private IEnumerable<(JsonObject Account, decimal Balance)> Standings(int? contestId)
        {
            if (contestId == null)
            {
                return Accounts.OfType<JsonObject>().Where(a => Bool(a, "active") == true).Select(a => (a, Dec(a, "balance") ?? 0));
            }

            return ContestEntries.OfType<JsonObject>().Where(e => Int(e, "contest_id") == contestId)
                .Select(e => (FindAccount(Int(e, "account_id") ?? 0), Dec(e, "balance") ?? 0)).Where(s => s.Item1 != null);
        }

        private decimal ModeBalance(JsonObject account, int? contestId)
        {
            return Standings(contestId).Where(s => s.Account == account).Select(s => s.Balance).FirstOrDefault();
        }

        /// <summary>
        /// Highest balance first; a player's rank is one more than the number of players with more
        /// money, so equal balances share a rank (1, 2, 2, 4).
        /// </summary>
        private static JsonArray LeadersJson(IEnumerable<(JsonObject Account, decimal Balance)> standings)
        {
            var list = standings.ToList();

            return new JsonArray(list.OrderByDescending(s => s.Balance).ThenBy(s => Str(s.Account, "username"), StringComparer.OrdinalIgnoreCase)
                .Select(s => (JsonNode)new JsonObject
                {
                    ["account_id"] = Int(s.Account, "account_id"), ["rank"] = 1 + list.Count(o => o.Balance > s.Balance),
                    ["username"] = Str(s.Account, "username"), ["balance"] = s.Balance,
                }).ToArray());
        }

        // The account fields every record carries.
        private static JsonObject RecordJson(JsonObject account, decimal balance)
        {
            return new JsonObject
            {
                ["account_id"] = Int(account, "account_id") ?? 0, ["account_level"] = Str(account, "account_level"), ["balance"] = balance,
                ["mood"] = Str(account, "mood"), ["mood_date"] = Str(account, "mood_date"), ["photo_filename"] = Str(account, "photo_filename"),
                ["username"] = Str(account, "username"),
            };
        }

        // A bet record: the bettor, the bet, and as its amount the bet's field named amountKey.
        private JsonObject BetRecordJson(JsonObject bet, string amountKey, int? contestId)
        {
            if (bet == null)
            {
                return null;
            }

            var account = FindAccount(Int(bet, "account_id") ?? 0);
            var record = RecordJson(account, ModeBalance(account, contestId));
            record["amount"] = Dec(bet, amountKey) ?? 0;
            record["bet_id"] = Int(bet, "bet_id") ?? 0;
            record["date"] = Str(bet, "date");
            record["odds_value"] = Dec(bet, "odds_value") ?? 0;
            return record;
        }

        // The activity as the client reads it: its fields beside activity_data, which holds the
        // BetActivityData or FollowActivityData fields.
        private JsonObject ActivityJson(JsonObject activity, int viewerId, int? contestId)
        {
            int accountId = Int(activity, "account_id") ?? 0;
            int typeId = Int(activity, "activity_type_id") ?? 0;
            var account = FindAccount(accountId);
            var data = new JsonObject
            {
                ["activity_date"] = Str(activity, "activity_date"), ["activity_type_id"] = typeId, ["account_id"] = accountId,
                ["private_activity"] = false, ["own_activity"] = accountId == viewerId,
            };

            if (typeId == BetActivityType)
            {
                var bet = Bets.OfType<JsonObject>().FirstOrDefault(b => Int(b, "bet_id") == Int(activity, "bet_id"));
                var matches = BetLines(bet).Select(l => Int(l, "match_id") ?? 0).Distinct()
                    .Select(m => $"{TeamName(FindMatch(m), "awayteam_id")} @ {TeamName(FindMatch(m), "hometeam_id")}");

                data["amount"] = Dec(bet, "amount") ?? 0;
                data["bet_id"] = Int(bet, "bet_id");
                data["bettor_account_id"] = accountId;
                data["bettor_account_level"] = Str(account, "account_level");
                data["bettor_balance"] = ModeBalance(account, contestId);
                data["bettor_photo_filename"] = Str(account, "photo_filename");
                data["bettor_username"] = Str(account, "username");
                data["description"] = $"bet {Dec(bet, "amount") ?? 0:0.00} on {string.Join(", ", matches)}";
                data["odds_value"] = Dec(bet, "odds_value");
                data["result"] = ResultName(Str(bet, "result"));
                data["show_pregame_bets"] = Bool(account, "show_pregame_bets") ?? false;
            }
            else if (typeId == FollowActivityType)
            {
                AccountFields(data, "follower", account);
                AccountFields(data, "follow", FindAccount(Int(activity, "follow_account_id") ?? 0));
            }
            else if (typeId == CommentActivityType)
            {
                AccountFields(data, "commenter", account);
                data["comment"] = Str(activity, "comment");
            }
            else if (typeId == MessageActivityType)
            {
                var message = Find("account_messages", "account_message_id", Int(activity, "account_message_id"));

                AccountFields(data, "sender", account);
                data["account_message_id"] = Int(message, "account_message_id");
                data["subject"] = Str(message, "subject");
                data["message"] = Str(message, "message");
            }
            else if (typeId == TrophyActivityType)
            {
                var trophy = Find("trophies", "trophy_id", Int(activity, "trophy_id"));

                AccountFields(data, "recipient", account);
                data["trophy_id"] = Int(trophy, "trophy_id");
                data["name"] = Str(trophy, "name");
                data["description"] = Str(trophy, "description");
            }
            else if (typeId == ReloadActivityType)
            {
                AccountFields(data, "account", account);
                AccountFields(data, "bookie", FindAccount(Int(activity, "bookie_account_id") ?? 0));
                data["amount"] = Dec(activity, "amount") ?? 0;
            }
            else if (typeId == PurchaseActivityType)
            {
                var item = Find("store_items", "store_item_id", Int(activity, "store_item_id"));

                AccountFields(data, "recipient", account);
                data["store_item_id"] = Int(item, "store_item_id");
                data["item_name"] = Str(item, "name");
                data["item_description"] = Str(item, "description");
                data["item_price"] = Int(item, "price") ?? 0;
                data["item_photo_filename"] = Str(item, "image_filename");
            }
            else if (typeId == ReferralActivityType)
            {
                AccountFields(data, "referrer", account);
                AccountFields(data, "referral", FindAccount(Int(activity, "referral_account_id") ?? 0));
            }
            else if (typeId == MatchStartActivityType)
            {
                var match = FindMatch(Int(activity, "match_id") ?? 0);
                var away = FindTeam(Int(match, "awayteam_id") ?? 0);
                var home = FindTeam(Int(match, "hometeam_id") ?? 0);

                // The account's stake on the match.
                data["amount"] = ModeBets(contestId).Where(b => Int(b, "account_id") == accountId && BetLines(b).Any(l => Int(l, "match_id") == Int(match, "match_id")))
                    .Sum(b => Dec(b, "amount") ?? 0);
                data["show_pregame_bets"] = Bool(account, "show_pregame_bets") ?? false;
                data["awayteam_location"] = Str(away, "location");
                data["awayteam_name"] = Str(away, "name");
                data["hometeam_location"] = Str(home, "location");
                data["hometeam_name"] = Str(home, "name");
                data["match_id"] = Int(match, "match_id");
                data["sport_name"] = Str(FindSport(Int(match, "sport_id") ?? 0), "sport_name");
            }

            return new JsonObject
            {
                ["account_id"] = accountId, ["activity_date"] = Str(activity, "activity_date"), ["activity_type_id"] = typeId,
                ["unread"] = false, ["activity_data"] = data,
            };
        }

        #endregion
    }
}
