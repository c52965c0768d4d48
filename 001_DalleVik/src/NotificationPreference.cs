using Newtonsoft.Json;

namespace DalleVik
{
	/// <summary>
	/// Whether the account gets e-mail for one notification type.
	/// </summary>
	public class NotificationPreference
	{
		[JsonProperty ("notification_type_id")]
		public int NotificationTypeID { get; set; }

		[JsonProperty ("email")]
		public bool Email { get; set; }
	}
}
