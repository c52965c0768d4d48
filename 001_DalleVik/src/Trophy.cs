using Newtonsoft.Json;

namespace DalleVik
{
	/// <summary>
	/// A trophy an account has won.
	/// </summary>
	public class Trophy
	{
		[JsonProperty ("trophy_id")]
		public int TrophyId { get; set; }

		[JsonProperty ("name")]
		public string Name { get; set; }

		[JsonProperty ("description")]
		public string Description { get; set; }
	}
}
