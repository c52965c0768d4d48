/*
 * Holds a leaderboard returned by the server: four record-holder entries and a list of leaders,
 * raising PropertyChanged when any of them is replaced. Each static method requests one endpoint
 * through Web.Instance and returns null if the result carries an exception. Otherwise it turns the
 * response data into text and deserializes it with Json.NET into a Leaderboard. The records map
 * through their JsonProperty names, and Leaders binds by its property name, which Json.NET matches
 * without regard to case. GetRanking reuses this shape but hands back only the first leader.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace DalleVik
{
	public class Leaderboard:INotifyPropertyChanged
	{
		private AlltimeBiggestBalance _alltimeBiggestBalanceRecord;
		private BiggestBet _biggestBetRecord;
		private BiggestGamble _biggestGambleRecord;
		private BiggestWin _biggestWinRecord;
		private IList<Leader> _leaders;

		[JsonProperty("alltime_biggest_balance")]
		public AlltimeBiggestBalance AlltimeBiggestBalanceRecord
		{
			get { return _alltimeBiggestBalanceRecord; }
			set
			{
				// Setting the value already held returns without raising PropertyChanged; the
				// other setters follow the same rule.
				if (_alltimeBiggestBalanceRecord == value)
				{
					return;
				}

				_alltimeBiggestBalanceRecord = value;
				OnPropertyChanged();
			}
		}

		[JsonProperty("biggest_bet")]
		public BiggestBet BiggestBetRecord
		{
			get { return _biggestBetRecord; }
			set
			{
				if (_biggestBetRecord == value)
				{
					return;
				}

				_biggestBetRecord = value;
				OnPropertyChanged();
			}
		}

		[JsonProperty("biggest_gamble")]
		public BiggestGamble BiggestGambleRecord
		{
			get { return _biggestGambleRecord; }
			set
			{
				if (_biggestGambleRecord == value)
				{
					return;
				}

				_biggestGambleRecord = value;
				OnPropertyChanged();
			}
		}

		[JsonProperty("biggest_win")]
		public BiggestWin BiggestWinRecord
		{
			get { return _biggestWinRecord; }
			set
			{
				if (_biggestWinRecord == value)
				{
					return;
				}

				_biggestWinRecord = value;
				OnPropertyChanged();
			}
		}

		public IList<Leader> Leaders
		{
			get { return _leaders; }
			set
			{
				if (_leaders == value)
				{
					return;
				}

				_leaders = value;
				OnPropertyChanged();
			}
		}
			public static async Task<Leaderboard> GetFriendsLeaderboard()
			{
				RequestResult result = await Web.Instance.RequestDataAsync("get-leaders", null, true, true);
				if(result.Exception != null){
					return null;
				}
				// Data is converted to its string form and then parsed again into a typed
				// Leaderboard.
				var response = result.Data.ToString();
				Leaderboard board = JsonConvert.DeserializeObject<Leaderboard>(response);
				return board;
			}

			public static async Task<Leaderboard> GetGlobalLeaderboard()
			{		
				RequestResult result = await Web.Instance.RequestDataAsync("get-leaders-global", null, true, true);
				if(result.Exception != null){
					return null;
				}
				var response = result.Data.ToString();
				Leaderboard board = JsonConvert.DeserializeObject<Leaderboard>(response);
				return board;
			}

		public static async Task<Leader> GetRanking()
		{
			RequestResult result = await Web.Instance.RequestDataAsync("get-leaderboard-ranking", null, true, true);
			if(result.Exception != null){
				return null;
			}
			var response = result.Data.ToString();
			Leaderboard board = JsonConvert.DeserializeObject<Leaderboard>(response);

			// Yields null when the response has no leaders list or an empty one; for a list of
			// three, the caller gets only the first entry.
			return board.Leaders == null || board.Leaders.Count == 0 ? null: board.Leaders[0];
		}		
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// CallerMemberName fills in the calling property's name, so the setters call this without
		/// an argument. The handler is copied first, so it cannot become null between the check and
		/// the call.
		/// </summary>
		public virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			var changed = PropertyChanged;
			if (changed != null)
			{
				changed(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
