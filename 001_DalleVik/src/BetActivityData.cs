/*
 * Maps the JSON of a feed entry that the activity converter builds for both bet and bet-result
 * type ids, and adds a computed photo URL for the bettor.
 */
using Newtonsoft.Json;

namespace DalleVik
{
	public class BetActivityData : ActivityData
	{
		public BetActivityData ()
		{
		}

		/// <summary>
		/// Not nullable, so Amount stays 0 when the key is absent. The nullable fields below stay
		/// null in that case instead.
		/// </summary>
		[JsonProperty ("amount")]
		public double Amount { get; set; }

		[JsonProperty ("bet_id")]
		public int? BetId { get; set; }

		[JsonProperty ("bettor_account_id")]
		public int? BettorAccountId { get; set; }

		[JsonProperty ("bettor_account_level")]
		public string BettorAccountLevel { get; set; }

		[JsonProperty ("bettor_balance")]
		public double? BettorBalance { get; set; }

		[JsonProperty ("bettor_photo_filename")]
		public string BettorPhotoFilename { get; set; }

		[JsonProperty ("bettor_username")]
		public string BettorUsername { get; set; }

		[JsonProperty ("description")]
		public string Description { get; set; }

		[JsonProperty ("odds_value")]
		public double? OddsValue { get; set; }

		[JsonProperty ("result")]
		public string Result { get; set; }

		[JsonProperty ("show_pregame_bets")]
		public bool? ShowPregameBets { get; set; }

		/// <summary>
		/// Computed on each read from BettorPhotoFilename through the running App. JsonIgnore keeps
		/// it out of the serialized output.
		/// </summary>
		[JsonIgnore]
		public string PhotoUrl {
			get { return ((App)App.Current).GetProfilePhotoUrl (BettorPhotoFilename); }
		}
	}
}
