/*
 * Carries a match-start entry of the activity feed as read from JSON and builds a one-line
 * announcement from the team fields.
 */
using System;
using Newtonsoft.Json;

namespace DalleVik
{
    public class MatchStartActivityData : ActivityData
    {
        public MatchStartActivityData() { }

        [JsonProperty("amount")]
        public double Amount { get; set; }

        [JsonProperty("show_pregame_bets")]
        public bool? ShowPregameBets { get; set; }

        [JsonProperty("awayteam_location")]
        public string AwayteamLocation { get; set; }

        [JsonProperty("awayteam_name")]
        public string AwayteamName { get; set; }

        [JsonProperty("hometeam_location")]
        public string HometeamLocation { get; set; }

        [JsonProperty("hometeam_name")]
        public string HometeamName { get; set; }

        [JsonProperty("match_id")]
        public int? MatchId { get; set; }

        [JsonProperty("sport_name")]
        public string SportName { get; set; }

        [JsonIgnore]
        public string MatchDescription
        {
			// The away team comes first, then the home team. For example, away location A and name
			// B with home location C and name D give "A B @ C D is starting!". A null field
			// formats as an empty string.
			get { return String.Format("{0} {1} @ {2} {3} is starting!", AwayteamLocation, AwayteamName, HometeamLocation, HometeamName); }
        }
    }
}
