using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace DalleVik
{
	/// <summary>
	/// Wraps the calls that list and search the accounts the signed-in user follows or is followed
	/// by; every call returns null when the request failed.
	/// </summary>
	public class FollowAccount : Account
	{
		public FollowAccount()
		{
		}

		public static async Task<List<FollowAccount>> GetFollowers(int limit, int offset)
		{
			List<FollowAccount> followers = new List<FollowAccount>();

			// Paging is passed straight to the server; the list returned is whatever the server
			// sends for this limit and offset.
			RequestResult response = await Web.Instance.RequestDataAsync("get-followers", new
			{
				limit = limit,
				offset = offset
			}, strict: true, login: true);

			// Null means the request failed, which callers must tell apart from an empty list; any
			// error is already shown to the user.
			if (response.Exception != null) {
				return null;
			}

			// The result sits under "follow"; a missing key throws here rather than returning
			// null.
			string followJson = response.Data ["follow"].ToString();
			List<FollowAccount> accounts = JsonConvert.DeserializeObject<List<FollowAccount>> (followJson);

			followers = accounts;

			return followers;
		}

		/// <summary>
		/// Same as GetFollowers but for accounts the user follows; results come back under the same
		/// "follow" key.
		/// </summary>
		public static async Task<List<FollowAccount>> GetFollowing(int limit, int offset)
		{
			List<FollowAccount> following = new List<FollowAccount>();

			RequestResult response = await Web.Instance.RequestDataAsync("get-following", new
			{
				limit = limit,
				offset = offset
			}, strict: true, login: true);

			if (response.Exception != null) {
				return null;
			}

			string followJson = response.Data ["follow"].ToString();
			List<FollowAccount> accounts = JsonConvert.DeserializeObject<List<FollowAccount>> (followJson);

			following = accounts;

			return following;
		}

		/// <summary>
		/// Sends the search text as is, with no paging, so the server decides how many matches come
		/// back.
		/// </summary>
		public static async Task<List<FollowAccount>> SearchFollowing(string searchTerms)
		{
			List<FollowAccount> followers = new List<FollowAccount>();

			RequestResult response = await Web.Instance.RequestDataAsync("search-following", new
			{
				search = searchTerms
			}, strict: true, login: true);

			if (response.Exception != null) {
				return null;
			}

			string followJson = response.Data ["follow"].ToString();
			List<FollowAccount> accounts = JsonConvert.DeserializeObject<List<FollowAccount>> (followJson);

			followers = accounts;

			return followers;
		}

		public static async Task<List<FollowAccount>> SearchFollowers(string searchTerms)
		{
			List<FollowAccount> following = new List<FollowAccount>();

			RequestResult response = await Web.Instance.RequestDataAsync("search-followers", new
			{
				search = searchTerms
			}, strict: true, login: true);

			if (response.Exception != null) {
				return null;
			}

			string followJson = response.Data ["follow"].ToString();
			List<FollowAccount> accounts = JsonConvert.DeserializeObject<List<FollowAccount>> (followJson);

			following = accounts;

			return following;
		}

		/// <summary>
		/// Searches all accounts, not just followed ones; unlike the follow calls, the results come
		/// back under "accounts".
		/// </summary>
		public static async Task<List<FollowAccount>> SearchFollowAccounts(string searchTerms)
		{
			List<FollowAccount> result = new List<FollowAccount>();

			RequestResult response = await Web.Instance.RequestDataAsync("search-accounts", new
			{
				search = searchTerms,
			}, strict: true, login: true);

			if (response.Exception != null) {
				return null;
			}

			string accountJson = response.Data ["accounts"].ToString();
			List<FollowAccount> accounts = JsonConvert.DeserializeObject<List<FollowAccount>> (accountJson);

			result = accounts;

			return result;
		}
	}
}
