/*
 * Maps the JSON of a reload feed entry, which names both the account and the bookie together with
 * an amount, and derives a profile photo URL for each of the two.
 */
using Newtonsoft.Json;

namespace DalleVik
{
	public class ReloadActivityData : ActivityData
	{
		public ReloadActivityData ()
		{
		}

		[JsonProperty ("account_photo_filename")]
		public string AccountPhotoFilename {
			get;
			set;
		}

		[JsonProperty ("account_username")]
		public string AccountUsername {
			get;
			set;
		}

		/// <summary>
		/// Not nullable, so a missing amount reads as 0.
		/// </summary>
		[JsonProperty ("amount")]
		public double Amount {
			get;
			set;
		}

		[JsonProperty ("bookie_photo_filename")]
		public string BookiePhotoFilename {
			get;
			set;
		}

		[JsonProperty ("bookie_username")]
		public string BookieUsername {
			get;
			set;
		}

		/// <summary>
		/// Both URLs come from GetProfilePhotoUrl on the running App at each read and, being
		/// JsonIgnore, are not written back.
		/// </summary>
		[JsonIgnore]
		public string AccountPhotoUrl {
			get { return ((App)App.Current).GetProfilePhotoUrl (AccountPhotoFilename); }
		}

		[JsonIgnore]
		public string BookiePhotoUrl {
			get { return ((App)App.Current).GetProfilePhotoUrl (BookiePhotoFilename); }
		}
	}
}
