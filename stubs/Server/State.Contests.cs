// Stand-in for the game server's contests: the contest lists, registering and unregistering (the
// entry fee taken from and given back to the free-play balance), and the prizes, computed from the
// seed's contests, contest_entries and contest_prizes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace DalleVik.Server
{
    public partial class State
    {
        /// <summary>
        /// { contest_id, name, sport_id (null: every sport), begin_date, end_date, entry_fee,
        /// starting_balance (an entry's balance at registration), create_date }. A contest is active
        /// until its end date; its matches are those of its sport that start between its dates.
        /// </summary>
        public JsonArray Contests => List("contests");

        /// <summary>
        /// { contest_prize_id, contest_id, begin_rank, end_rank, title, create_date }: the players
        /// ranked begin_rank to end_rank (both included) win the title.
        /// </summary>
        public JsonArray ContestPrizes => List("contest_prizes");

        #region Contest endpoints

        // Body: { contest_id }. Answers { contest }.
        private JsonNode GetContest(Request request)
        {
            return new JsonObject { ["contest"] = ContestJson(RequireContest(request.Int("contest_id"))) };
        }

        // Answers { contests }: the contests not begun yet that the session user has not registered
        // for, soonest first.
        private JsonNode UpcomingContests(Request request)
        {
            int accountId = RequireSession(request);
            var contests = Contests.OfType<JsonObject>()
                .Where(c => Date(c, "begin_date") > DateTime.Now && FindEntry(Int(c, "contest_id"), accountId) == null)
                .OrderBy(c => Date(c, "begin_date"));

            return new JsonObject { ["contests"] = new JsonArray(contests.Select(c => (JsonNode)ContestJson(c)).ToArray()) };
        }

        // Body: { active } (true: not ended yet; false: ended; null: all). Answers { contests }: the
        // session user's contests, soonest first.
        private JsonNode RegisteredContests(Request request)
        {
            int accountId = RequireSession(request);
            bool? active = request.Bool("active");
            var contests = Contests.OfType<JsonObject>()
                .Where(c => FindEntry(Int(c, "contest_id"), accountId) != null && (active == null || IsActive(c) == active))
                .OrderBy(c => Date(c, "begin_date"));

            return new JsonObject { ["contests"] = new JsonArray(contests.Select(c => (JsonNode)ContestJson(c)).ToArray()) };
        }

        // Body: { contest_id }. The entry fee comes off the session user's free-play balance, and the
        // user gets an entry with the contest's starting balance. Answers { message }.
        private JsonNode ContestRegister(Request request)
        {
            int accountId = RequireSession(request);
            var contest = RequireContest(request.Int("contest_id"));
            var account = FindAccount(accountId);
            decimal fee = Dec(contest, "entry_fee") ?? 0;
            decimal balance = Dec(account, "balance") ?? 0;

            if (FindEntry(Int(contest, "contest_id"), accountId) != null)
            {
                throw new ApiError("validation_error", $"You are already registered for the {Str(contest, "name")} contest.");
            }

            if (Date(contest, "begin_date") <= DateTime.Now)
            {
                throw new ApiError("validation_error", $"The {Str(contest, "name")} contest has already begun.");
            }

            if (fee > balance)
            {
                throw new ApiError("validation_error", $"Your balance of {balance:0.00} does not cover the entry fee of {fee:0.00}.");
            }

            account["balance"] = balance - fee;
            ContestEntries.Add(new JsonObject { ["contest_id"] = Int(contest, "contest_id"), ["account_id"] = accountId, ["balance"] = Dec(contest, "starting_balance") ?? 0 });

            return new JsonObject { ["message"] = $"You are registered for the {Str(contest, "name")} contest. The entry fee of {fee:0.00} was taken from your balance." };
        }

        // Body: { contest_id }. Drops the session user's entry and refunds the entry fee. Answers
        // { message }.
        private JsonNode ContestUnregister(Request request)
        {
            int accountId = RequireSession(request);
            var contest = RequireContest(request.Int("contest_id"));
            var entry = FindEntry(Int(contest, "contest_id"), accountId)
                ?? throw new ApiError("validation_error", $"You are not registered for the {Str(contest, "name")} contest.");
            var account = FindAccount(accountId);
            decimal fee = Dec(contest, "entry_fee") ?? 0;

            ContestEntries.Remove(entry);
            account["balance"] = (Dec(account, "balance") ?? 0) + fee;

            return new JsonObject { ["message"] = $"You have left the {Str(contest, "name")} contest. The entry fee of {fee:0.00} was refunded to your balance." };
        }

        // Body: { contest_id } or { contest_prize_id }. Answers { contest_prizes }: the contest's
        // prizes by rank, or the one prize.
        private JsonNode GetContestPrizes(Request request)
        {
            int? prizeId = request.Int("contest_prize_id");
            int? contestId = request.Int("contest_id");
            var prizes = ContestPrizes.OfType<JsonObject>()
                .Where(p => prizeId != null ? Int(p, "contest_prize_id") == prizeId : Int(p, "contest_id") == contestId)
                .OrderBy(p => Int(p, "begin_rank"));

            return new JsonObject { ["contest_prizes"] = new JsonArray(prizes.Select(p => p.DeepClone()).ToArray()) };
        }

        #endregion

        #region Helpers for the handlers

        public JsonObject FindContest(int? id)
        {
            return Contests.OfType<JsonObject>().FirstOrDefault(c => Int(c, "contest_id") == id);
        }

        public JsonObject FindEntry(int? contestId, int accountId)
        {
            return ContestEntries.OfType<JsonObject>().FirstOrDefault(e => Int(e, "contest_id") == contestId && Int(e, "account_id") == accountId);
        }

        /// <summary>
        /// Whether the match belongs to the contest of the contest_id cookie: of its sport (any when
        /// it has none) and starting between its dates. Every match does in free play.
        /// </summary>
        private bool InContest(JsonObject match, int? contestId)
        {
            var contest = FindContest(contestId);

            return contest == null || ((Int(contest, "sport_id") == null || Int(contest, "sport_id") == Int(match, "sport_id"))
                && Date(match, "start_date") >= Date(contest, "begin_date") && Date(match, "start_date") <= Date(contest, "end_date"));
        }

        private static bool IsActive(JsonObject contest)
        {
            return Date(contest, "end_date") > DateTime.Now;
        }

        private JsonObject RequireContest(int? id)
        {
            return FindContest(id) ?? throw new ApiError("resource_error", $"There is no contest {id}.");
        }

        /// <summary>
        /// The contest as the client reads it: its fields, its sport's name, whether it is active and
        /// how many players it has.
        /// </summary>
        private JsonObject ContestJson(JsonObject contest)
        {
            var json = contest.DeepClone().AsObject();
            json["sport_name"] = Str(FindSport(Int(contest, "sport_id") ?? 0), "sport_name");
            json["active"] = IsActive(contest);
            json["player_count"] = ContestEntries.OfType<JsonObject>().Count(e => Int(e, "contest_id") == Int(contest, "contest_id"));
            return json;
        }

        #endregion
    }
}
