/*
 * Maps contest records from the server's JSON and wraps the contest requests and the
 * current-contest cookie. Each request helper sends one named request through
 * Web.Instance.RequestDataAsync, re-serializes one entry of the returned data, and deserializes it
 * with Json.NET. All of them return null when the result carries an exception, so callers must
 * read null as failure. SetContestMode writes the "contest_id" cookie and GetCurrentContest reads
 * it back.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DalleVik
{
	public class Contest
	{
		public Contest()
		{
		}

		/// <summary>
		/// These JsonProperty names tie the server's snake_case fields to the properties when
		/// GetContest and the list helpers deserialize.
		/// </summary>
		[JsonProperty("contest_id")]
		public int ContestId { get; set; }
		[JsonProperty("name")]
		public string Name { get; set; }
		[JsonProperty("begin_date")]
		public DateTime BeginDate { get; set; }
		[JsonProperty("end_date")]
		public DateTime EndDate { get; set; }
		[JsonProperty("entry_fee")]
		public decimal EntryFee { get; set; }
		/// <summary>
		/// Nullable, so a contest whose sport_id is null still deserializes.
		/// </summary>
		[JsonProperty("sport_id")]
		public int? SportId { get; set; }
		[JsonProperty("sport_name")]
		public string SportName { get; set; }
		[JsonProperty("active")]
		public bool Active { get; set; }
		[JsonProperty("player_count")]
		public int PlayerCount { get; set; }
		[JsonProperty("create_date")]
		public DateTime CreateDate { get; set; }

		public static int? GetCurrentContest()
		{
			var contestId = Web.Instance.GetCookieValue("contest_id");

			// Null, empty or whitespace cookie text yields null instead of an id.
			if (!string.IsNullOrWhiteSpace(contestId))
			{
				// Expects the decimal text SetContestMode writes; other text makes int.Parse throw
				// FormatException.
				return int.Parse(contestId);
			}

			return null;
		}

		/// <summary>
		/// For example, SetContestMode(7) stores "7", which GetCurrentContest parses back to 7.
		/// </summary>
		public static void SetContestMode(int? contestId)
		{
			if (contestId.HasValue)
				Web.Instance.SetCookieValue("contest_id", contestId.Value.ToString());
			else
				Web.Instance.SetCookieValue("contest_id", null);
		}

		public static async Task<Contest> GetContest(int contest_id)
		{
			// The anonymous object's property name, contest_id, is the parameter name sent with
			// the request.
			var result = await Web.Instance.RequestDataAsync("get-contest", new { contest_id = contest_id });

			if (result.Exception != null)
			{
				return null;
			}

			var json = result.Data["contest"].ToString();

			var contest = JsonConvert.DeserializeObject<Contest>(json);

			return contest;
		}

		public static async Task<List<Contest>> GetUpcomingContests()
		{
			var result = await Web.Instance.RequestDataAsync("upcoming-contests");

			if (result.Exception != null)
			{
				return null;
			}

			var json = result.Data["contests"].ToString();

			var contests = JsonConvert.DeserializeObject<List<Contest>>(json);

			return contests;
		}

		/// <summary>
		/// The active flag is forwarded as the request's active parameter.
		/// </summary>
		public static async Task<List<Contest>> GetRegisteredContests(bool active)
		{
			var result = await Web.Instance.RequestDataAsync("registered-contests", new { active = active });

			if (result.Exception != null)
			{
				return null;
			}

			var json = result.Data["contests"].ToString();

			var contests = JsonConvert.DeserializeObject<List<Contest>>(json);

			return contests;
		}

		/// <summary>
		/// The server's message text on success, or null on failure;
		/// ContestRegisterViewModel.Register depends on that null.
		/// </summary>
		public static async Task<string> Register(int contest_id)
		{
			var result = await Web.Instance.RequestDataAsync("contest-register", new { contest_id = contest_id });

			if (result.Exception != null)
			{
				return null;
			}

			return result.Data["message"].ToString();
		}

		public static async Task<string> Unregister(int contest_id)
		{
			var result = await Web.Instance.RequestDataAsync("contest-unregister", new { contest_id = contest_id });

			if (result.Exception != null)
			{
				return null;
			}

			return result.Data["message"].ToString();
		}
	}
}
