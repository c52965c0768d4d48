/*
 * Maps one line of a bet from JSON, with each JsonProperty naming the snake_case field the data
 * uses. The three nullable line ids let a line refer to an over/under, straight-up or spread line,
 * and nothing in this class checks how many of them are set.
 */
using System;
using Newtonsoft.Json;

namespace DalleVik
{
	public class BetLine
	{
		public BetLine()
		{
        }

        [JsonProperty("bet_line_id")]
		public int BetLineID { get; set; }

        [JsonProperty("bet_id")]
		public int BetID { get; set; }

        [JsonProperty("line_overunder_id")]
		public int? LineOverUnderID { get; set; }

        [JsonProperty("line_straightup_id")]
		public int? LineStraightUpID { get; set; }

        [JsonProperty("line_spread_id")]
		public int? LineSpreadID { get; set; }

        [JsonProperty("account_id")]
		public int AccountID { get; set; }

        [JsonProperty("date")]
		public DateTime Date { get; set; }

        [JsonProperty("amount")]
		public decimal Amount { get; set; }

        [JsonProperty("bet_result")]
		public string BetResult { get; set; }

        [JsonProperty("contest_id")]
		public int? ContestID { get; set; }

        [JsonProperty("match_id")]
		public int MatchID { get; set; }

        [JsonProperty("result")]
		public string Result { get; set; }

        [JsonProperty("line_type")]
		public string LineType { get; set; }

        [JsonProperty("odds_value")]
        public decimal OddsValue { get; set; }

        /// <summary>
        /// Derived for display and kept out of JSON. LineType must be non-null when this is read,
        /// because ToUpper on null throws NullReferenceException.
        /// </summary>
        [JsonIgnore]
        public string LineTypeUpper
        {
            get
            {
                return LineType.ToUpper();
            }
        }
    }
}
