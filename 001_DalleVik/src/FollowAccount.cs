/*
 * Fetches lists of accounts linked to the signed-in user from the web service and turns them into
 * FollowAccount objects. Every method sends one named request through
 * Web.Instance.RequestDataAsync with strict and login set, returns null when the result carries an
 * exception, and otherwise deserializes one array from the response data. Follower and following
 * lists are paged by limit and offset, while the searches send a single search string.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace DalleVik
{
	public class FollowAccount : Account
	{
		public FollowAccount()
		{
		}

		/// <summary>
		/// A null result means the request failed, so callers must check for null before using the
		/// list.
		/// </summary>
		public static async Task<List<FollowAccount>> GetFollowers(int limit, int offset)
		{
			// limit and offset go to the server as given, so paging happens on the server side.
			RequestResult response = await Web.Instance.RequestDataAsync("get-followers", new
			{
				limit = limit,
				offset = offset
			}, strict: true, login: true);

			if (response.Exception != null) {
				return null;
			}

			// The array sits under the "follow" key and is turned back into JSON text so Json.NET
			// can read it as a list.
			string followJson = response.Data ["follow"].ToString();
			List<FollowAccount> accounts = JsonConvert.DeserializeObject<List<FollowAccount>> (followJson);

			return accounts;
		}

		public static async Task<List<FollowAccount>> GetFollowing(int limit, int offset)
		{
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

			return accounts;
		}

		public static async Task<List<FollowAccount>> SearchFollowing(string searchTerms)
		{
			RequestResult response = await Web.Instance.RequestDataAsync("search-following", new
			{
				search = searchTerms
			}, strict: true, login: true);

			if (response.Exception != null) {
				return null;
			}

			string followJson = response.Data ["follow"].ToString();
			List<FollowAccount> accounts = JsonConvert.DeserializeObject<List<FollowAccount>> (followJson);

			return accounts;
		}

		public static async Task<List<FollowAccount>> SearchFollowers(string searchTerms)
		{
			RequestResult response = await Web.Instance.RequestDataAsync("search-followers", new
			{
				search = searchTerms
			}, strict: true, login: true);

			if (response.Exception != null) {
				return null;
			}

			string followJson = response.Data ["follow"].ToString();
			List<FollowAccount> accounts = JsonConvert.DeserializeObject<List<FollowAccount>> (followJson);

			return accounts;
		}

		public static async Task<List<FollowAccount>> SearchFollowAccounts(string searchTerms)
		{
			RequestResult response = await Web.Instance.RequestDataAsync("search-accounts", new
			{
				search = searchTerms,
			}, strict: true, login: true);

			if (response.Exception != null) {
				return null;
			}

			// Unlike the other lookups, this reply keeps its list under "accounts" rather than
			// "follow".
			string accountJson = response.Data ["accounts"].ToString();
			List<FollowAccount> accounts = JsonConvert.DeserializeObject<List<FollowAccount>> (accountJson);

			return accounts;
		}
	}
}
