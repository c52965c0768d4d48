/*
 * Models one bet record from the server, with its match details and outcome, read from JSON
 * through the JsonProperty names. JSON-ignored computed properties turn the Started, Completed and
 * Result values into display text, visibility flags and colors. GetAllBets fetches a page of these
 * records, and Account loads the owning account by AccountId on first read and caches it in a
 * private field.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;

namespace DalleVik
{
	public class BetActivity
	{
		/// <summary>
		/// Cache behind the Account property; it stays null until the first read, and if the lookup
		/// returns null the next read tries again.
		/// </summary>
		private Account account;


		public BetActivity()
		{
		}

		[JsonProperty("bet_id")]
		public int BetId { get; set; }

		[JsonProperty("account_id")]
		public int AccountId { get; set; }

		[JsonProperty("bet_date")]
		public DateTime BetDate { get; set; }

		[JsonProperty("amount")]
		public double Amount { get; set; }

		[JsonProperty("odds_value")]
		public double OddsValue { get; set; }

		[JsonProperty("payout")]
		public double Payout { get; set; }

		[JsonProperty("match_id")]
		public int MatchId { get; set; }

		[JsonProperty("start_date")]
		public DateTime StartDate { get; set; }

		[JsonProperty("awayteam_location")]
		public string AwayteamLocation { get; set; }

		[JsonProperty("awayteam_name")]
		public string AwayteamName { get; set; }

		[JsonProperty("hometeam_location")]
		public string HometeamLocation { get; set; }

		[JsonProperty("hometeam_name")]
		public string HometeamName { get; set; }

		[JsonProperty("started")]
		public bool Started { get; set; }

		[JsonProperty("canceled")]
		public bool Canceled { get; set; }

		[JsonProperty("completed")]
		public bool Completed { get; set; }

		[JsonProperty("result")]
		public string Result { get; set; }

		[JsonProperty("results")]
		public List<BetResult> Results { get; set; }

		[JsonProperty("bet_friend_participants")]
		public List<FollowAccount> BetFriendParticipants { get; set; }

		[JsonIgnore]
		public string MatchName
		{
			get
			{
				// Example: away location X and name Y with home location P and name Q give "X Y @
				// P Q"; a null part becomes an empty string.
				return $"{AwayteamLocation} {AwayteamName} @ {HometeamLocation} {HometeamName}";
			}
		}

		[JsonIgnore]
		public string StatusLine1
		{
			get
			{
				// Checks run in order: Started, then Completed, then Result compared upper-cased,
				// so "win" and "WIN" match alike; any other Result on a completed game gives the
				// waiting message. Result must be non-null once Started and Completed are true, or
				// ToUpper throws.
				if (Started)
				{
					if (Completed)
					{
						// Example: Payout 150, Amount 50, OddsValue 3 give "Won $150 with a bet of
						// $50 at 3.0 odds!" under a US-dollar culture; C0 rounds to whole currency
						// units and N1 keeps one decimal.
						if (Result.ToUpper() == "WIN")
							return $"Won {Payout:C0} with a bet of {Amount:C0} at {OddsValue:N1} odds!";
						else if (Result.ToUpper() == "LOSE")
							return $"Lost a potential win of {Payout:C0} with a bet of {Amount:C0} at {OddsValue:N1} odds!";
						else if (Result.ToUpper() == "PUSH")
							return $"Push! You didn't win anything but hey, you didn't lose {Amount:C0} either!";
						else
							return $"Waiting on payout, check back in a few minutes!";
					}
					else
					{
						return $"The game has started!";
					}
				}
				else
					return $"Bet on this game for a potential win of {Payout:C0}!";
			}
		}
		[JsonIgnore]
		public string StatusLine2
		{
			get
			{
				return $"You have {Amount:C0} riding on this game.";
			}
		}

		[JsonIgnore]
		public bool StatusLine1IsVisible
		{
			get
			{
				return true;
			}
		}
		[JsonIgnore]
		public bool StatusLine2IsVisible
		{
			get
			{
				// True only while the game is under way, the one state where StatusLine1 gives no
				// amounts.
				if (Started && !Completed)
					return true;
				else
					return false;				
			}
		}

		[JsonIgnore]
		public Xamarin.Forms.Color StatusLine1TextColor
		{
			get
			{
				// Uses the same branch order as StatusLine1, so each status message gets its own
				// color, with the same need for a non-null Result.
				if (Started)
				{
					if (Completed)
					{
						if (Result.ToUpper() == "WIN")
							return Xamarin.Forms.Color.FromHex("#22C064");
						else if (Result.ToUpper() == "LOSE")
							return Xamarin.Forms.Color.FromHex("#DB1F25");
						else if (Result.ToUpper() == "PUSH")
							return Xamarin.Forms.Color.FromHex("#999999");
						else
							return Xamarin.Forms.Color.FromHex("#555555");
					}
					else
						return Xamarin.Forms.Color.FromHex("#0372BA");
				}
				else
					return Xamarin.Forms.Color.FromHex("#0064A9");
			}
		}
		[JsonIgnore]
		public Xamarin.Forms.Color StatusLine2TextColor
		{
			get
			{
				return Xamarin.Forms.Color.White;
			}
		}


		/// <summary>
		/// Gets the set account based on the AccountId.
		/// The account is lazy loaded on first access.
		/// </summary>
		/// <value>The account.</value>
		public Account Account
		{
			get
			{
				if (account == null)
				{
					// Runs the async lookup on the thread pool and blocks on Result, so this
					// getter holds the calling thread until the request ends; a failure surfaces
					// as an AggregateException.
					account = System.Threading.Tasks.Task.Run(() => DalleVik.Account.GetAccount(AccountId, true, true)).Result;
				}

				return account;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance is pending.
		/// </summary>
		/// <value><c>true</c> if this instance is pending; otherwise, <c>false</c>.</value>
		public bool IsPending
		{
			get
			{
				// Throws if Result is null.
				return Result.ToLower() == "pending";
			}
		}




		/// <summary>
		/// Sends limit and offset with the all-bets-by-match request; returns null when the
		/// response carries an exception, otherwise the list parsed from its bets field.
		/// </summary>
		public static async System.Threading.Tasks.Task<List<BetActivity>> GetAllBets(int limit = 50, int offset = 0)
		{
			var response = await Web.Instance.RequestDataAsync($"all-bets-by-match", new { limit = limit, offset = offset }, true, true);

			if (response.Exception != null)
				return null;

			// Turns the bets field back into a JSON string so it can be read into the typed list.
			var jsonString = response.Data["bets"].ToString();

			var activities = JsonConvert.DeserializeObject<List<BetActivity>>(jsonString);

			return activities;
		}
	}
}
