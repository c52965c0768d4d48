using Newtonsoft.Json;

namespace DalleVik
{
	/// <summary>
	/// One leaderboard row: the account, its rank and its balance.
	/// </summary>
	public class Leader
	{
		[JsonProperty ("account_id")]
		public int AccountId { get; set; }

		[JsonProperty ("rank")]
		public int Rank { get; set; }

		[JsonProperty ("username")]
		public string Username { get; set; }

		[JsonProperty ("balance")]
		public decimal Balance { get; set; }
	}
}
