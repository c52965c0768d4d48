using Newtonsoft.Json;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DalleVik
{
    /// <summary>
    /// A placed bet as the server returns it in JSON; the account and parlay flag are worked out on
    /// first use and kept.
    /// </summary>
    public class Bet
    {
        //Cache the associated account.
        Account account;

        //Cache whether the bet is parlay or not because it requires iterating through several lists.
        bool? isParlay;

        public Bet() { }

        [JsonProperty("bet_id")]
        public int BetId { get; set; }
        [JsonProperty("account_id")]
        public int AccountId { get; set; }
        [JsonProperty("date")]
        public DateTime Date { get; set; }
        [JsonProperty("amount")]
        public Double Amount { get; set; }
        [JsonProperty("result")]
        public string Result { get; set; }
        [JsonProperty("odds_value")]
        public Double OddsValue { get; set; }
        [JsonProperty("account_transaction_id")]
        public int AccountTransactionId { get; set; }
        [JsonProperty("account_point_id")]
        public Nullable<int> AccountPointId { get; set; }
        [JsonProperty("contest_id")]
        public object ContestId { get; set; }
        [JsonProperty("show_pregame_bets")]
        public bool ShowPregameBets { get; set; }
        [JsonProperty("payout")]
        public Double Payout { get; set; }
        [JsonProperty("points")]
        public Nullable<int> Points { get; set; }
        [JsonProperty("comment_count")]
        public int CommentCount { get; set; }
        [JsonProperty("matches")]
        public IList<Match> Matches { get; set; }

        #region Operations

        public Account Account
        {
            get
            {
                //Cache the associated account.
                if (account == null)
                {
                    // Runs the fetch on a pool thread and blocks on Result until it returns. If
                    // the fetch throws, the error comes out wrapped in an AggregateException.
                    Task<Account> t = Task.Run<Account>(async () =>
                    {
                        return await Account.GetAccount(AccountId, true, true);
                    });

                    // A null result is not cached, so the next read fetches again.
                    account = t.Result;
                }

                return account;
            }
        }

        /// <summary>
        /// Determines whether this bet is a parlay.
        /// </summary>
        public bool IsParlay
        {
            get
            {
                if(isParlay == null)
                {
                    // A parlay is either more than one match or one match with more than one bet
                    // line. A null Matches throws here, and the answer is kept even if Matches
                    // changes later.
                    isParlay = ((Matches.Count() > 1) || (Matches.Any(m => m.BetLines.Count > 1)));
                }

                return isParlay.Value;
            }
        }

        /// <summary>
        /// Determines whether the bet is still pending.
        /// </summary>
        public bool IsPending
        {
            get
            {
                // Compared without regard to case, so "Pending" and "PENDING" both count; a null
                // Result throws.
                return Result.ToLower() == "pending";
            }
        }

        /// <summary>
        /// Retrieves the specified bet from the server. Returns null if not found or the request reports an error.
        /// </summary>
        public static async Task<Bet> GetBet(int betId)
        {
            var result = await Web.Instance.RequestDataAsync("get-bet", new { bet_id = betId }, true, true);

            // A failed request returns null, the same as a bet that was not found.
            if (result.Exception != null) { return null; }

            string json = result.Data["bets"].ToString();

            var bets = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Bet>>(json);

            if (bets != null && bets.Count > 0)
            {
                // Only the first bet in the list is returned; any others are ignored.
                return bets[0];
            }

            return null;
        }

        /// <summary>
        /// Gets all the active bets for the logged in user.
        /// </summary>
        public static async Task<List<Bet>> GetActiveBets()
        {
            var result = await Web.Instance.RequestDataAsync("active-bets", null, true, true);

            // A failed request gives null, while a successful one with no bets gives whatever the
            // list deserializes to, so callers must handle both.
            if (result.Exception != null) { return null; }

            string json = result.Data["bets"].ToString();

            return Newtonsoft.Json.JsonConvert.DeserializeObject<List<Bet>>(json);
        }

        /// <summary>
        /// Places the specified bet on the website for processing.
        /// </summary>
        public static async Task<RequestResult> PlaceBet(BetTicket betTicket)
        {
            var result = await Web.Instance.RequestDataAsync("bet", betTicket, true, true);

            // The shared ticket is cleared once the bet is placed; a failed placement keeps the
            // player's picks.
            if (result.Exception == null)
                BetTicket.Instance.Lines.Clear();

            return result;
        }

        #endregion
    }
}
