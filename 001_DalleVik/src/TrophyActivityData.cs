/*
 * Maps the JSON of a trophy feed entry, covering the trophy itself and the account that received
 * it, and gives each a computed image URL.
 */
using Newtonsoft.Json;

namespace DalleVik
{
	public class TrophyActivityData : ActivityData
	{
		public TrophyActivityData ()
		{
		}

		[JsonProperty ("trophy_id")]
		public int? TrophyId { get; set; }

		[JsonProperty ("name")]
		public string Name { get; set; }

		[JsonProperty ("description")]
		public string Description { get; set; }

		[JsonProperty ("trophy_photo_filename")]
		public string TrophyPhotoFilename { get; set; }

		[JsonProperty ("recipient_account_id")]
		public int? RecipientAccountId { get; set; }

		[JsonProperty ("recipient_username")]
		public string RecipientUsername { get; set; }

		[JsonProperty ("recipient_photo_filename")]
		public string RecipientPhotoFilename { get; set; }

		[JsonIgnore]
		public string TrophyPhotoUrl {
			// Trophy images resolve through GetImageUrl with a static/ prefix, so gold.png becomes
			// GetImageUrl("static/gold.png"). A null filename still produces "static/".
			get { return ((App)Xamarin.Forms.Application.Current).GetImageUrl ("static/" + TrophyPhotoFilename); }
		}

		[JsonIgnore]
		public string RecipientPhotoUrl {
			// Recipient photos use the profile photo path instead, the same way the other activity
			// classes do.
			get { return ((App)Xamarin.Forms.Application.Current).GetProfilePhotoUrl (RecipientPhotoFilename); }
		}
	}
}
