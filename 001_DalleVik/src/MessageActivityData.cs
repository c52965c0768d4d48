/*
 * Maps the JSON of a message feed entry built by the activity converter, including the sender's
 * identity, and adds a computed photo URL for the sender.
 */
using Newtonsoft.Json;

namespace DalleVik
{
	public class MessageActivityData : ActivityData
	{
		public MessageActivityData ()
		{
		}

		[JsonProperty ("account_message_id")]
		public int? AccountMessageId { get; set; }

		[JsonProperty ("subject")]
		public string Subject {
			get;
			set;
		}

		[JsonProperty ("message")]
		public string Message {
			get;
			set;
		}

		[JsonProperty ("sender_account_id")]
		public int? SenderAccountId {
			get;
			set;
		}

		[JsonProperty ("sender_username")]
		public string SenderUsername {
			get;
			set;
		}

		[JsonProperty ("sender_photo_filename")]
		public string SenderPhotoFilename {
			get;
			set;
		}

		/// <summary>
		/// Built on each read from SenderPhotoFilename by the running App, and kept out of
		/// serialization by JsonIgnore.
		/// </summary>
		[JsonIgnore]
		public string PhotoUrl {
			get { return ((App)App.Current).GetProfilePhotoUrl (SenderPhotoFilename); }
		}
	}
}
