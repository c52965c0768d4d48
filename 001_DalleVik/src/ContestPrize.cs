using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace DalleVik
{
	/// <summary>Represents a contest prize that can be won.</summary>
	public class ContestPrize
	{
		/// <summary>Instantiates a new <see cref="ContestPrize"/> instance.</summary>
		public ContestPrize()
		{
		}


		/// <summary>
		/// The JSON names use snake_case and are mapped to these properties when the server data is
		/// read.
		/// </summary>
		[JsonProperty("contest_prize_id")]
		public int ContestPrizeId { get; set; }
		[JsonProperty("contest_id")]
		public int ContestId { get; set; }
		[JsonProperty("begin_rank")]
		public int BeginRank { get; set; }
		[JsonProperty("end_rank")]
		public int EndRank { get; set; }
		[JsonProperty("title")]
		public string Title { get; set; }
		[JsonProperty("create_date")]
		public DateTime CreateDate { get; set; }


		/// <summary>Gets the rank description.</summary>
		public string Rank
		{ 
			// A single rank shows alone, and a range gets thousand separators, e.g. 1 and 1 gives
			// "1", while 11 and 1000 gives "11-1,000" in an English culture.
			get
			{
				// Verify the values are the same
				if (BeginRank == EndRank) { return BeginRank.ToString(); }
			
				// The values are not the same
				return string.Format("{0:N0}-{1:N0}", BeginRank, EndRank);
			}
		}
		

		#region Methods (Static)
		/// <summary>Gets the matching <see cref="ContestPrize"/> object.</summary>
		public static async Task<ContestPrize> GetContestPrize(int contest_prize_id)
		{
			// Request result from server
			var result = await Web.Instance.RequestDataAsync("contest-prizes", new { contest_prize_id });
			// A failed request gives null and is not rethrown, so callers must check for null.
			if (result.Exception != null) { return null; }

			// Deserialize the result type
			var prizesJson = result.Data["contest_prizes"].ToString();
			// The server answers with a list even for a single id, so the first entry is taken,
			// giving null when the list is empty.
			var prizes = JsonConvert.DeserializeObject<List<ContestPrize>>(prizesJson);

			// Return result
			return prizes.FirstOrDefault();
		}


		/// <summary>Gets a new list containing <see cref="ContestPrize"/> instances.</summary>
		public static async Task<List<ContestPrize>> GetContestPrizes(int contest_id)
		{
			// Request result from server
			var result = await Web.Instance.RequestDataAsync("contest-prizes", new { contest_id });
			// As above, a failure gives null and not an empty list.
			if (result.Exception != null) { return null; }

			// Deserialize the result type
			var prizesJson = result.Data["contest_prizes"].ToString();
			var prizes = JsonConvert.DeserializeObject<List<ContestPrize>>(prizesJson);

			// Return result
			return prizes;
		}
		#endregion
	}
}
