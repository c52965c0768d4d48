/*
 * Holds one user's bet on a match as read from JSON, and derives the URL of the bettor's profile
 * photo. The numeric and flag fields are nullable, so a key missing from the reply stays null
 * instead of becoming zero or false.
 */
namespace DalleVik
{
    using Newtonsoft.Json;

    using Xamarin.Forms;

    public class MatchBet
    {
        public MatchBet()
        {
        }

        [JsonProperty("account_id")]
        public int? AccountId { get; set; }

        [JsonProperty("account_level")]
        public string AccountLevel { get; set; }

        [JsonProperty("amount")]
        public decimal? Amount { get; set; }

        [JsonProperty("balance")]
        public decimal? Balance { get; set; }

        [JsonProperty("bet_id")]
        public int? BetId { get; set; }

        /// <summary>
        /// The bet date is kept as the raw JSON string and is not parsed.
        /// </summary>
        [JsonProperty("date")]
        public string BetDate { get; set; }

        [JsonProperty("match_id")]
        public int? MatchId { get; set; }

        [JsonProperty("photo_filename")]
        public string PhotoFilename { get; set; }

        /// <summary>
        /// JsonIgnore keeps this computed URL out of serialization.
        /// </summary>
        [JsonIgnore]
        public string BettorPhotoUrl
        {
            get
            {
                // A null PhotoFilename falls back to the generic photo name, so the path always
                // starts with /profile_pics/. The cast requires Application.Current to be an App,
                // or it throws.
                return ((App)Application.Current).GetImageUrl("/profile_pics/" + (this.PhotoFilename ?? "generic_profile_photo.png"));
            }
        }

        [JsonProperty("result")]
        public string Result { get; set; }

        [JsonProperty("show_pregame_bets")]
        public bool? ShowPregameBets { get; set; }

        [JsonProperty("username")]
        public string Username { get; set; }
    }
}
