/*
 * Describes one game from a given team's side as read from JSON, and derives score text, combined
 * points and win, loss and tie flags. GetTeamMatches asks the web layer for one page of a team's
 * games and deserializes the "games" entry of the reply into a list. TeamMatchGroup reads these
 * objects to fill in its season header and record.
 */
namespace DalleVik
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using Newtonsoft.Json;

    public class TeamMatch
    {
        public TeamMatch()
        {
        }

        /// <summary>
        /// Json.NET parses the start_date_tz text into a DateTime.
        /// </summary>
        [JsonProperty("start_date_tz")]
        public DateTime StartDate { get; set; }

        [JsonProperty("started")]
        public bool Started { get; set; }

        [JsonProperty("completed")]
        public bool Completed { get; set; }

        [JsonProperty("canceled")]
        public bool Canceled { get; set; }

        [JsonProperty("in_progress")]
        public bool InProgress { get; set; }

        [JsonProperty("home_team_id")]
        public int HomeTeamId { get; set; }

        [JsonProperty("away_team_id")]
        public int AwayTeamId { get; set; }

        /// <summary>
        /// The numeric sport_id is read straight into the SportType enum.
        /// </summary>
        [JsonProperty("sport_id")]
        public SportType SportType { get; set; }

        [JsonProperty("season_id")]
        public int SeasonId { get; set; }

        [JsonProperty("season_name")]
        public string SeasonName { get; set; }

        /// <summary>
        /// These season totals come from the server and can all be zero, in which case
        /// TeamMatchGroup counts results itself.
        /// </summary>
        [JsonProperty("season_wins")]
        public int SeasonWins { get; set; }

        [JsonProperty("season_losses")]
        public int SeasonLosses { get; set; }

        [JsonProperty("season_ties")]
        public int SeasonTies { get; set; }

        [JsonProperty("team_id")]
        public int TeamId { get; set; }

        [JsonProperty("team_name")]
        public string TeamName { get; set; }

        [JsonProperty("team_score")]
        public int TeamScore { get; set; }

        [JsonProperty("opponent_team_id")]
        public int OpponentTeamId { get; set; }

        [JsonProperty("opponent_name")]
        public string OpponentName { get; set; }

        [JsonProperty("opponent_score")]
        public int OpponentScore { get; set; }

        public string Scores
        {
            get
            {
                // The team's own score comes first: TeamScore 21 and OpponentScore 14 give "21 -
                // 14".
                return string.Format("{0} - {1}", this.TeamScore, this.OpponentScore);
            }
        }

        public int TotalPoints
        {
            get
            {
                return this.TeamScore + this.OpponentScore;
            }
        }

        public bool Won
        {
            get
            {
                // A game counts as a result only when completed and not canceled, so a canceled
                // game is none of Won, Lost or Tied. Completed at 3 to 3 gives Tied.
                return this.Completed && !this.Canceled && this.TeamScore > this.OpponentScore;
            }
        }

        public bool Lost
        {
            get
            {
                return this.Completed && !this.Canceled && this.TeamScore < this.OpponentScore;
            }
        }

        public bool Tied
        {
            get
            {
                return this.Completed && !this.Canceled && this.TeamScore == this.OpponentScore;
            }
        }

        public string OpponentNameUpper
        {
            get
            {
                // OpponentName must be set, since ToUpper on null throws.
                return this.OpponentName.ToUpper();
            }
        }

        public bool ShowTies
        {
            get
            {
                // Ties are shown only for NFL games.
                return this.SportType == SportType.NFL;
            }
        }

        public static async Task<List<TeamMatch>> GetTeamMatches(int teamId, int limit, int offset)
        {
            // The anonymous object sends the values under the names team_id, limit and offset.
            RequestResult result = await Web.Instance.RequestDataAsync("get-team-matches", new { team_id = teamId, limit, offset }, true, true);

            // A failed request gives callers null, not an empty list.
            if (result.Exception != null)
            {
                return null;
            }

            // The "games" entry is turned back into JSON text so Json.NET can map it onto
            // TeamMatch through the JsonProperty names.
            string matchesJson = result.Data["games"].ToString();

            return JsonConvert.DeserializeObject<List<TeamMatch>>(matchesJson);
        }
    }
}
