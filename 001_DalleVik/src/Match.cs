namespace DalleVik {
	using Newtonsoft.Json;
	using System;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Linq;
	using System.Threading.Tasks;
	using System.Collections.Generic;

	/// <summary>
	/// A model class representing a match aka. event.
	/// </summary>
	public class Match : INotifyPropertyChanged {

		#region Properties

		/// <summary>
		/// The number of accounts that have a wager on this match.
		/// </summary>
		[JsonProperty("account_wagers")]
		public int? AccountWagers {
			get {
				return this.accountWagers;
			}
			set {
				// Lifted == on the nullable treats two nulls as equal, and string == compares by
				// value, so reassigning the same data on a refresh raises no events. Every setter
				// in this class follows the same check, assign, notify order.
				if(this.accountWagers == value) {
					return;
				}
				this.accountWagers = value;
				this.OnPropertyChanged("AccountWagers");
			}
		}
		/// <summary>
		/// This hides the backing field from debugger windows, so only the property appears there.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		int? accountWagers;

		/// <summary>
		/// The awayteam's conference name.
		/// </summary>
		[JsonProperty("awayteam_conference_name")]
		public string AwayteamConferenceName {
			get {
				return this.awayteamConferenceName;
			}
			set {
				if(this.awayteamConferenceName == value) {
					return;
				}
				this.awayteamConferenceName = value;
				this.OnPropertyChanged("AwayteamConferenceName");
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		string awayteamConferenceName;

		/// <summary>
		/// Is the awayteam the favorite?
		/// </summary>
		[JsonProperty("awayteam_favorite")]
		public bool AwayteamFavorite {
			get {
				return this.awayteamFavorite;
			}
			set {
				if(this.awayteamFavorite == value) {
					return;
				}
				this.awayteamFavorite = value;
				this.OnPropertyChanged("AwayteamFavorite");
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		bool awayteamFavorite;

		/// <summary>
		/// The awayteam id.
		/// </summary>
		[JsonProperty("awayteam_id")]
		public int? AwayteamId {
			get {
				return this.awayteamId;
			}
			set {
				if(this.awayteamId == value) {
					return;
				}
				this.awayteamId = value;
				this.OnPropertyChanged("AwayteamId");
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		int? awayteamId;

		/// <summary>
		/// The awayteam's initials; e.g., ORG.
		/// </summary>
		[JsonProperty("awayteam_initials")]
		public string AwayteamInitials {
			get {
				return this.awayteamInitials;
			}
			set {
				if(this.awayteamInitials == value) {
					return;
				}
				this.awayteamInitials = value;
				this.OnPropertyChanged("AwayteamInitials");
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		string awayteamInitials;

		/// <summary>
		/// The location component of the awayteam's name; e.g., "Orange".
		/// </summary>
		[JsonProperty("awayteam_location")]
		public string AwayteamLocation {
			get {
				return this.awayteamLocation;
			}
			set {
				if(this.awayteamLocation == value) {
					return;
				}
				this.awayteamLocation = value;
				// Computed properties have no setters of their own, so each setter must also raise
				// the name of every computed property that reads it. A new computed property has
				// to be added to every such setter, or bound screens keep showing stale values.
				this.OnPropertyChanged("AwayteamDisplayName");
				this.OnPropertyChanged("AwayteamFullName");
				this.OnPropertyChanged("AwayteamFullNameUpper");
				this.OnPropertyChanged("AwayteamLocation");
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		string awayteamLocation;

		/// <summary>
		/// The number of awayteam losses.
		/// </summary>
		[JsonProperty("awayteam_losses")]
		public int? AwayteamLosses {
			get {
				return this.awayteamLosses;
			}
			set {
				if(this.awayteamLosses == value) {
					return;
				}
				this.awayteamLosses = value;
				this.OnPropertyChanged("AwayteamRecord");
				this.OnPropertyChanged("AwayteamLosses");
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		int? awayteamLosses;

		/// <summary>
		/// The name component of the awayteam's name; e.g., "Tigers". Blank for
		/// subject matter events.
		/// </summary>
		[JsonProperty("awayteam_name")]
		public string AwayteamName {
			get {
				return this.awayteamName;
			}
			set {
				if(this.awayteamName == value) {
					return;
				}
				this.awayteamName = value;
				// The pre-start DetailLine2 text abbreviates a team name, so a name change must
				// refresh it.
				this.OnPropertyChanged("AwayteamDisplayName");
				this.OnPropertyChanged("AwayteamFullName");
				this.OnPropertyChanged("AwayteamFullNameUpper");
				this.OnPropertyChanged("DetailLine2");
				this.OnPropertyChanged("AwayteamName");
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		string awayteamName;

		/// <summary>
		/// The awayteam score.
		/// </summary>
		[JsonProperty("awayteam_score")]
		public int? AwayteamScore {
			get {
				return this.awayteamScore;
			}
			set {
				if(this.awayteamScore == value) {
					return;
				}
				this.awayteamScore = value;
				// Both winner flags and both score colours compare the two scores. A change on
				// either side must therefore refresh all four.
				this.OnPropertyChanged("CompletedHomeWinner");
				this.OnPropertyChanged("HomeScoreColor");
				this.OnPropertyChanged("CompletedAwayWinner");
				this.OnPropertyChanged("AwayScoreColor");
				this.OnPropertyChanged("AwayteamScore");
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		int? awayteamScore;

		/// <summary>
		/// The number of awayteam ties.
		/// </summary>
		[JsonProperty("awayteam_ties")]
		public int? AwayteamTies {
			get {
				return this.awayteamTies;
			}
			set {
				if(this.awayteamTies == value) {
					return;
				}
				this.awayteamTies = value;
				this.OnPropertyChanged("AwayteamRecord");
				this.OnPropertyChanged("AwayteamTies");
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		int? awayteamTies;

		/// <summary>
		/// The number of awayteam wins.
		/// </summary>
		[JsonProperty("awayteam_wins")]
		public int? AwayteamWins {
			get {
				return this.awayteamWins;
			}
			set {
				if(this.awayteamWins == value) {
					return;
				}
				this.awayteamWins = value;
				this.OnPropertyChanged("AwayteamRecord");
				this.OnPropertyChanged("AwayteamWins");
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		int? awayteamWins;

		/// <summary>
		/// The biggest bettor for the match.
		/// </summary>
		[JsonProperty("biggest_bettor")]
		public string BiggestBettor {
			get {
				return this.biggestBettor;
			}
			set {
				if(this.biggestBettor == value) {
					return;
				}
				this.biggestBettor = value;
				this.OnPropertyChanged("BiggestBettor");
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		string biggestBettor;

		/// <summary>
		/// The profile picture filename for the biggest bettor.
		/// </summary>
		[JsonProperty("biggest_bettor_photo_filename")]
		public string BiggestBettorPhotoFilename {
			get {
				return this.biggestBettorPhotoFilename;
			}
			set {
				if(this.biggestBettorPhotoFilename == value) {
					return;
				}
				this.biggestBettorPhotoFilename = value;
				this.OnPropertyChanged("BiggestBettorPhotoUrl");
				this.OnPropertyChanged("BiggestBettorPhotoFilename");
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		string biggestBettorPhotoFilename;

		/// <summary>
		/// The size of the biggest wager for this match.
		/// </summary>
		[JsonProperty("biggest_wager")]
		public decimal? BiggestWager {
			get {
				return this.biggestWager;
			}
			set {
				if(this.biggestWager == value) {
					return;
				}
				this.biggestWager = value;
				this.OnPropertyChanged("BiggestWager");
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		decimal? biggestWager;

		/// <summary>
		/// Has this match been canceled?
		/// </summary>
		[JsonProperty("canceled")]
		public bool Canceled {
			get {
				return this.canceled;
			}
			set {
				if(this.canceled == value) {
					return;
				}
				this.canceled = value;
				this.OnPropertyChanged("Canceled");
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		bool canceled;

		/// <summary>
		/// Has this match completed?
		/// </summary>
		[JsonProperty("completed")]
		public bool Completed {
			get {
				return this.completed;
			}
			set {
				if(this.completed == value) {
					return;
				}
				this.completed = value;
				// Completed gates the winner flags, the score colours and both detail lines, so
				// all of them are raised here.
				this.OnPropertyChanged("CompletedHomeWinner");
				this.OnPropertyChanged("HomeScoreColor");
				this.OnPropertyChanged("CompletedAwayWinner");
				this.OnPropertyChanged("AwayScoreColor");
				this.OnPropertyChanged("DetailLine1");
				this.OnPropertyChanged("DetailLine2");
				this.OnPropertyChanged("DetailLine1Color");
				this.OnPropertyChanged("Completed");
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		bool completed;

		/// <summary>
		/// The name of the event; e.g., "Big 12".
		/// </summary>
		[JsonProperty("event_name")]
		public string EventName {
			get {
				return this.eventName;
			}
			set {
				if(this.eventName == value) {
					return;
				}
				this.eventName = value;
				this.OnPropertyChanged("EventName");
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		string eventName;

		/// <summary>
		/// The date and time of the last score feed update.
		/// </summary>
		[JsonProperty("feed_update_date")]
		public DateTime? FeedUpdateDate {
			get {
				return this.feedUpdateDate;
			}
			set {
				if(this.feedUpdateDate == value) {
					return;
				}
				this.feedUpdateDate = value;
				this.OnPropertyChanged("FeedUpdateDate");
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		DateTime? feedUpdateDate;

		/// <summary>
		/// Does this match have bet lines?
		/// </summary>
		[JsonProperty("has_lines")]
		public bool HasLines {
			get {
				return this.hasLines;
			}
			set {
				if(this.hasLines == value) {
					return;
				}
				this.hasLines = value;
				this.OnPropertyChanged("HasLines");
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		bool hasLines;

		/// <summary>
		/// The hometeam's conference name.
		/// </summary>
		[JsonProperty("hometeam_conference_name")]
		public string HometeamConferenceName {
			get {
				return this.hometeamConferenceName;
			}
			set {
				if(this.hometeamConferenceName == value) {
					return;
				}
				this.hometeamConferenceName = value;
				this.OnPropertyChanged("HometeamConferenceName");
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		string hometeamConferenceName;

		/// <summary>
		/// Is the hometeam the favorite?
		/// </summary>
		[JsonProperty("hometeam_favorite")]
		public bool HometeamFavorite {
			get {
				return this.hometeamFavorite;
			}
			set {
				if(this.hometeamFavorite == value) {
					return;
				}
				this.hometeamFavorite = value;
				this.OnPropertyChanged("HometeamFavorite");
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		bool hometeamFavorite;

		/// <summary>
		/// The hometeam id.
		/// </summary>
		[JsonProperty("hometeam_id")]
		public int? HometeamId {
			get {
				return this.hometeamId;
			}
			set {
				if(this.hometeamId == value) {
					return;
				}
				this.hometeamId = value;
				this.OnPropertyChanged("HometeamId");
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		int? hometeamId;

		/// <summary>
		/// The hometeam's initials; e.g., ORG.
		/// </summary>
		[JsonProperty("hometeam_initials")]
		public string HometeamInitials {
			get {
				return this.hometeamInitials;
			}
			set {
				if(this.hometeamInitials == value) {
					return;
				}
				this.hometeamInitials = value;
				this.OnPropertyChanged("HometeamInitials");
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		string hometeamInitials;

		/// <summary>
		/// The location component of the hometeam's name; e.g., "Orange".
		/// </summary>
		[JsonProperty("hometeam_location")]
		public string HometeamLocation {
			get {
				return this.hometeamLocation;
			}
			set {
				if(this.hometeamLocation == value) {
					return;
				}
				this.hometeamLocation = value;
				this.OnPropertyChanged("HometeamDisplayName");
				this.OnPropertyChanged("HometeamFullName");
				this.OnPropertyChanged("HometeamFullNameUpper");
				this.OnPropertyChanged("HometeamLocation");
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		string hometeamLocation;

		/// <summary>
		/// The number of hometeam losses.
		/// </summary>
		[JsonProperty("hometeam_losses")]
		public int? HometeamLosses {
			get {
				return this.hometeamLosses;
			}
			set {
				if(this.hometeamLosses == value) {
					return;
				}
				this.hometeamLosses = value;
				this.OnPropertyChanged("HometeamRecord");
				this.OnPropertyChanged("HometeamLosses");
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		int? hometeamLosses;

		/// <summary>
		/// The name component of the hometeam's name; e.g., "Tigers". Blank for
		/// subject matter events.
		/// </summary>
		[JsonProperty("hometeam_name")]
		public string HometeamName {
			get {
				return this.hometeamName;
			}
			set {
				if(this.hometeamName == value) {
					return;
				}
				this.hometeamName = value;
				this.OnPropertyChanged("HometeamDisplayName");
				this.OnPropertyChanged("HometeamFullName");
				this.OnPropertyChanged("HometeamFullNameUpper");
				this.OnPropertyChanged("DetailLine2");
				this.OnPropertyChanged("HometeamName");
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		string hometeamName;

		/// <summary>
		/// The hometeam score.
		/// </summary>
		[JsonProperty("hometeam_score")]
		public int? HometeamScore {
			get {
				return this.hometeamScore;
			}
			set {
				if(this.hometeamScore == value) {
					return;
				}
				this.hometeamScore = value;
				// This refreshes the same four names as the away score setter, for the same
				// reason.
				this.OnPropertyChanged("CompletedHomeWinner");
				this.OnPropertyChanged("HomeScoreColor");
				this.OnPropertyChanged("CompletedAwayWinner");
				this.OnPropertyChanged("AwayScoreColor");
				this.OnPropertyChanged("HometeamScore");
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		int? hometeamScore;

		/// <summary>
		/// The number of hometeam ties.
		/// </summary>
		[JsonProperty("hometeam_ties")]
		public int? HometeamTies {
			get {
				return this.hometeamTies;
			}
			set {
				if(this.hometeamTies == value) {
					return;
				}
				this.hometeamTies = value;
				this.OnPropertyChanged("HometeamRecord");
				this.OnPropertyChanged("HometeamTies");
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		int? hometeamTies;

		/// <summary>
		/// The number of hometeam wins.
		/// </summary>
		[JsonProperty("hometeam_wins")]
		public int? HometeamWins {
			get {
				return this.hometeamWins;
			}
			set {
				if(this.hometeamWins == value) {
					return;
				}
				this.hometeamWins = value;
				this.OnPropertyChanged("HometeamRecord");
				this.OnPropertyChanged("HometeamWins");
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		int? hometeamWins;

		/// <summary>
		/// The date the over line expires.
		/// </summary>
		[JsonProperty("line_over_date")]
		public DateTime? LineOverDate {
			get {
				return this.lineOverDate;
			}
			set {
				if(this.lineOverDate == value) {
					return;
				}
				this.lineOverDate = value;
				this.OnPropertyChanged("LineOverDate");
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		DateTime? lineOverDate;

		/// <summary>
		/// The id for the over line.
		/// </summary>
		[JsonProperty("line_over_id")]
		public int? LineOverId {
			get {
				return this.lineOverId;
			}
			set {
				if(this.lineOverId == value) {
					return;
				}
				this.lineOverId = value;
				this.OnPropertyChanged("LineOverId");
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		int? lineOverId;

		/// <summary>
		/// The odds for the over line. ($400 "in" $100)
		/// </summary>
		[JsonProperty("line_over_odds_value")]
		public decimal? LineOverOddsValue {
			get {
				return this.lineOverOddsValue;
			}
			set {
				if(this.lineOverOddsValue == value) {
					return;
				}
				this.lineOverOddsValue = value;
				this.OnPropertyChanged("LineOverOddsValue");
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		decimal? lineOverOddsValue;

		/// <summary>
		/// The value for the over line. (O/U 110)
		/// </summary>
		[JsonProperty("line_over_value")]
		public decimal? LineOverValue {
			get {
				return this.lineOverValue;
			}
			set {
				if(this.lineOverValue == value) {
					return;
				}
				this.lineOverValue = value;
				this.OnPropertyChanged("LineOverValueString");
				this.OnPropertyChanged("DetailLine2");
				this.OnPropertyChanged("LineOverValue");
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		decimal? lineOverValue;

		/// <summary>
		/// The date the away spread line expires.
		/// </summary>
		[JsonProperty("line_spread_away_date")]
		public DateTime? LineSpreadAwayDate {
			get {
				return this.lineSpreadAwayDate;
			}
			set {
				if(this.lineSpreadAwayDate == value) {
					return;
				}
				this.lineSpreadAwayDate = value;
				this.OnPropertyChanged("LineSpreadAwayDate");
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		DateTime? lineSpreadAwayDate;

		/// <summary>
		/// The away spread line id.
		/// </summary>
		[JsonProperty("line_spread_away_id")]
		public int? LineSpreadAwayId {
			get {
				return this.lineSpreadAwayId;
			}
			set {
				if(this.lineSpreadAwayId == value) {
					return;
				}
				this.lineSpreadAwayId = value;
				this.OnPropertyChanged("LineSpreadAwayId");
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		int? lineSpreadAwayId;

		/// <summary>
		/// The odds for the away spread line. ($400 "in" $100)
		/// </summary>
		[JsonProperty("line_spread_away_odds_value")]
		public decimal? LineSpreadAwayOddsValue {
			get {
				return this.lineSpreadAwayOddsValue;
			}
			set {
				if(this.lineSpreadAwayOddsValue == value) {
					return;
				}
				this.lineSpreadAwayOddsValue = value;
				this.OnPropertyChanged("LineSpreadAwayOddsValue");
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		decimal? lineSpreadAwayOddsValue;

		/// <summary>
		/// The value for the away spread line. (O/U 110)
		/// </summary>
		[JsonProperty("line_spread_away_value")]
		public decimal? LineSpreadAwayValue {
			get {
				return this.lineSpreadAwayValue;
			}
			set {
				if(this.lineSpreadAwayValue == value) {
					return;
				}
				this.lineSpreadAwayValue = value;
				this.OnPropertyChanged("LineSpreadAwayValueString");
				// The detail line includes this property, so we have to force update it.
				this.OnPropertyChanged("DetailLine2");
				this.OnPropertyChanged("LineSpreadAwayValue");
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		decimal? lineSpreadAwayValue;

		/// <summary>
		/// The date the home spread line expires.
		/// </summary>
		[JsonProperty("line_spread_home_date")]
		public DateTime? LineSpreadHomeDate {
			get {
				return this.lineSpreadHomeDate;
			}
			set {
				if(this.lineSpreadHomeDate == value) {
					return;
				}
				this.lineSpreadHomeDate = value;
				this.OnPropertyChanged("LineSpreadHomeDate");
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		DateTime? lineSpreadHomeDate;

		/// <summary>
		/// The home spread line id.
		/// </summary>
		[JsonProperty("line_spread_home_id")]
		public int? LineSpreadHomeId {
			get {
				return this.lineSpreadHomeId;
			}
			set {
				if(this.lineSpreadHomeId == value) {
					return;
				}
				this.lineSpreadHomeId = value;
				this.OnPropertyChanged("LineSpreadHomeId");
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		int? lineSpreadHomeId;

		/// <summary>
		/// The odds for the home spread line. ($400 "in" $100)
		/// </summary>
		[JsonProperty("line_spread_home_odds_value")]
		public decimal? LineSpreadHomeOddsValue {
			get {
				return this.lineSpreadHomeOddsValue;
			}
			set {
				if(this.lineSpreadHomeOddsValue == value) {
					return;
				}
				this.lineSpreadHomeOddsValue = value;
				this.OnPropertyChanged("LineSpreadHomeOddsValue");
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		decimal? lineSpreadHomeOddsValue;

		/// <summary>
		/// The value for the home spread line. (O/U 110)
		/// </summary>
		[JsonProperty("line_spread_home_value")]
		public decimal? LineSpreadHomeValue {
			get {
				return this.lineSpreadHomeValue;
			}
			set {
				if(this.lineSpreadHomeValue == value) {
					return;
				}
				this.lineSpreadHomeValue = value;
				this.OnPropertyChanged("LineSpreadHomeValueString");
				// The detail line includes this property, so we have to force update it.
				this.OnPropertyChanged("DetailLine2");
				this.OnPropertyChanged("LineSpreadHomeValue");
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		decimal? lineSpreadHomeValue;

		/// <summary>
		/// The date the away straight up line expires.
		/// </summary>
		[JsonProperty("line_straightup_away_date")]
		public DateTime? LineStraightUpAwayDate {
			get {
				return this.lineStraightUpAwayDate;
			}
			set {
				if(this.lineStraightUpAwayDate == value) {
					return;
				}
				this.lineStraightUpAwayDate = value;
				this.OnPropertyChanged("LineStraightUpAwayDate");
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		DateTime? lineStraightUpAwayDate;

		/// <summary>
		/// The away straight up line id.
		/// </summary>
		[JsonProperty("line_straightup_away_id")]
		public int? LineStraightUpAwayId {
			get {
				return this.lineStraightUpAwayId;
			}
			set {
				if(this.lineStraightUpAwayId == value) {
					return;
				}
				this.lineStraightUpAwayId = value;
				this.OnPropertyChanged("LineStraightUpAwayId");
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		int? lineStraightUpAwayId;

		/// <summary>
		/// The odds for the away straight up line. ($400 "in" $100)
		/// </summary>
		[JsonProperty("line_straightup_away_odds_value")]
		public decimal? LineStraightUpAwayOddsValue {
			get {
				return this.lineStraightUpAwayOddsValue;
			}
			set {
				if(this.lineStraightUpAwayOddsValue == value) {
					return;
				}
				this.lineStraightUpAwayOddsValue = value;
				this.OnPropertyChanged("LineStraightUpAwayOddsValueString");
				this.OnPropertyChanged("LineStraightUpAwayOddsValue");
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		decimal? lineStraightUpAwayOddsValue;

		/// <summary>
		/// The date the home straight up line expires.
		/// </summary>
		[JsonProperty("line_straightup_home_date")]
		public DateTime? LineStraightUpHomeDate {
			get {
				return this.lineStraightUpHomeDate;
			}
			set {
				if(this.lineStraightUpHomeDate == value) {
					return;
				}
				this.lineStraightUpHomeDate = value;
				this.OnPropertyChanged("LineStraightUpHomeDate");
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		DateTime? lineStraightUpHomeDate;

		/// <summary>
		/// The home straight up line id.
		/// </summary>
		[JsonProperty("line_straightup_home_id")]
		public int? LineStraightUpHomeId {
			get {
				return this.lineStraightUpHomeId;
			}
			set {
				if(this.lineStraightUpHomeId == value) {
					return;
				}
				this.lineStraightUpHomeId = value;
				this.OnPropertyChanged("LineStraightUpHomeId");
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		int? lineStraightUpHomeId;

		/// <summary>
		/// The odds for the home straight up line. ($400 "in" $100)
		/// </summary>
		[JsonProperty("line_straightup_home_odds_value")]
		public decimal? LineStraightUpHomeOddsValue {
			get {
				return this.lineStraightUpHomeOddsValue;
			}
			set {
				if(this.lineStraightUpHomeOddsValue == value) {
					return;
				}
				this.lineStraightUpHomeOddsValue = value;
				this.OnPropertyChanged("LineStraightUpHomeOddsValueString");
				this.OnPropertyChanged("LineStraightUpHomeOddsValue");
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		decimal? lineStraightUpHomeOddsValue;

		/// <summary>
		/// The date the under line expires.
		/// </summary>
		[JsonProperty("line_under_date")]
		public DateTime? LineUnderDate {
			get {
				return this.lineUnderDate;
			}
			set {
				if(this.lineUnderDate == value) {
					return;
				}
				this.lineUnderDate = value;
				this.OnPropertyChanged("LineUnderDate");
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		DateTime? lineUnderDate;

		/// <summary>
		/// The id for the under line.
		/// </summary>
		[JsonProperty("line_under_id")]
		public int? LineUnderId {
			get {
				return this.lineUnderId;
			}
			set {
				if(this.lineUnderId == value) {
					return;
				}
				this.lineUnderId = value;
				this.OnPropertyChanged("LineUnderId");
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		int? lineUnderId;

		/// <summary>
		/// The odds for the under line. ($400 "in" $100)
		/// </summary>
		[JsonProperty("line_under_odds_value")]
		public decimal? LineUnderOddsValue {
			get {
				return this.lineUnderOddsValue;
			}
			set {
				if(this.lineUnderOddsValue == value) {
					return;
				}
				this.lineUnderOddsValue = value;
				this.OnPropertyChanged("LineUnderOddsValue");
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		decimal? lineUnderOddsValue;

		/// <summary>
		/// The value for the under line. (O/U 110)
		/// </summary>
		[JsonProperty("line_under_value")]
		public decimal? LineUnderValue {
			get {
				return this.lineUnderValue;
			}
			set {
				if(this.lineUnderValue == value) {
					return;
				}
				this.lineUnderValue = value;
				this.OnPropertyChanged("LineUnderValueString");
				this.OnPropertyChanged("LineUnderValue");
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		decimal? lineUnderValue;

		/// <summary>
		/// The location for an in person event; e.g., a horserace.
		/// </summary>
		[JsonProperty("location_name")]
		public string LocationName {
			get {
				return this.locationName;
			}
			set {
				if(this.locationName == value) {
					return;
				}
				this.locationName = value;
				this.OnPropertyChanged("LocationName");
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		string locationName;

		/// <summary>
		/// Does the user have this match alert enabled.
		/// </summary>
		[JsonProperty("match_alert_active")]
		public bool MatchAlertActive {
			get {
				return this.matchAlertActive;
			}
			set {
				if(this.matchAlertActive == value) {
					return;
				}
				this.matchAlertActive = value;
				this.OnPropertyChanged("MatchAlertActive");
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		bool matchAlertActive;

		/// <summary>
		/// The database id for the specific matchup.
		/// </summary>
		[JsonProperty("match_id")]
		public int? MatchId {
			get {
				return this.matchId;
			}
			set {
				if(this.matchId == value) {
					return;
				}
				this.matchId = value;
				this.OnPropertyChanged("MatchId");
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		int? matchId;

		/// <summary>
		/// The current period of the match; e.g., "Top of 3rd" or "1st Quarter".
		/// </summary>
		[JsonProperty("period")]
		public string Period {
			get {
				return this.period;
			}
			set {
				if(this.period == value) {
					return;
				}
				this.period = value;
				// DetailLine1Color also reads Period for its "half" check, so it is raised
				// alongside the text.
				this.OnPropertyChanged("DetailLine1");
				this.OnPropertyChanged("DetailLine1Color");
				this.OnPropertyChanged("Period");
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		string period;
		
		/// <summary>
		/// The id for the sport of this match.
		/// </summary>
		[JsonProperty("sport_id")]
		public int? SportId {
			get {
				return this.sportId;
			}
			set {
				if(this.sportId == value) {
					return;
				}
				this.sportId = value;
				// The display names, records and icon all branch on SportId.
				this.OnPropertyChanged("HometeamDisplayName");
				this.OnPropertyChanged("AwayteamDisplayName");
				this.OnPropertyChanged("AwayteamRecord");
				this.OnPropertyChanged("HometeamRecord");
				this.OnPropertyChanged("Icon");
				this.OnPropertyChanged("SportId");
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		int? sportId;

		/// <summary>
		/// The name of the sport of this match.
		/// </summary>
		[JsonProperty("sport_name")]
		public string SportName {
			get {
				return this.sportName;
			}
			set {
				if(this.sportName == value) {
					return;
				}
				this.sportName = value;
				this.OnPropertyChanged("SportName");
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		string sportName;

		/// <summary>
		/// The start date and time of the match.
		/// </summary>
		[JsonProperty("start_date")]
		public DateTime? StartDate {
			get {
				return this.startDate;
			}
			set {
				if(this.startDate == value) {
					return;
				}
				this.startDate = value;
				// DetailLine1 is the only computed property that reads the start date.
				this.OnPropertyChanged("DetailLine1");
				this.OnPropertyChanged("StartDate");
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		DateTime? startDate;

		/// <summary>
		/// Has this match started? Should usually be equal to the same value for
		/// `completed`, except in rare circumstances.
		/// </summary>
		[JsonProperty("started")]
		public bool Started {
			get {
				return this.started;
			}
			set {
				if(this.started == value) {
					return;
				}
				// Both detail lines and both their colours branch on Started first.
				this.started = value;
				this.OnPropertyChanged("DetailLine1");
				this.OnPropertyChanged("DetailLine2");
				this.OnPropertyChanged("DetailLine1Color");
				this.OnPropertyChanged("DetailLine2Color");
				this.OnPropertyChanged("Started");
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		bool started;

		/// <summary>
		/// The time remaining in the match. e.g., "7:41".
		/// </summary>
		[JsonProperty("time_remaining")]
		public string TimeRemaining {
			get {
				return this.timeRemaining;
			}
			set {
				if(this.timeRemaining == value) {
					return;
				}
				this.timeRemaining = value;
				// DetailLine2 is the only computed property that reads the clock text.
				this.OnPropertyChanged("DetailLine2");
				this.OnPropertyChanged("TimeRemaining");
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		string timeRemaining;

		/// <summary>
		/// The number of bets for this match.
		/// </summary>
		[JsonProperty("total_bets")]
		public int? TotalBets {
			get {
				return this.totalBets;
			}
			set {
				if(this.totalBets == value) {
					return;
				}
				this.totalBets = value;
				this.OnPropertyChanged("TotalBets");
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		int? totalBets;

		/// <summary>
		/// The total amount of wagers placed for this match.
		/// </summary>
		[JsonProperty("total_wagers")]
		public decimal? TotalWagers {
			get {
				return this.totalWagers;
			}
			set {
				if(this.totalWagers == value) {
					return;
				}
				this.totalWagers = value;
				this.OnPropertyChanged("TotalWagers");
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		decimal? totalWagers;

		/// <summary>
		/// The tv listing.
		/// </summary>
		[JsonProperty("tvlisting")]
		public string Tvlisting {
			get {
				return this.tvlisting;
			}
			set {
				if(this.tvlisting == value) {
					return;
				}
				this.tvlisting = value;
				this.OnPropertyChanged("Tvlisting");
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		string tvlisting;

		/// <summary>
		/// The collection of bet lines.
		/// </summary>
		[JsonProperty("lines")]
		public IList<BetLine> BetLines {
			get {
				return this.betLines;
			}
			set {
				// The comparison is by reference. Adding or replacing items inside the same list
				// raises nothing, so BetLineOne and BetLineTwo only refresh when a new list is
				// assigned.
				if(this.betLines == value) {
					return;
				}
				this.betLines = value;
				this.OnPropertyChanged("BetLineOne");
				this.OnPropertyChanged("BetLineTwo");
				this.OnPropertyChanged("BetLines");
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		IList<BetLine> betLines;

		/// <summary>
		/// The BetLine representing the moneyline or spread. Specifically, the first
		/// BetLine in BetLines.
		/// </summary>
		/// <value>The bet line one.</value>
		public BetLine BetLineOne
		{
			get {
				// Position alone decides the meaning. A list with a single entry yields a
				// BetLineOne and a null BetLineTwo.
				if (this.BetLines != null && this.BetLines.Count > 0)
					return this.BetLines [0];
				else
					return null;
			}
		}

		/// <summary>
		/// The BetLine representing the over/under. Specifically, the second BetLine
		/// in BetLines.
		/// </summary>
		/// <value>The bet line two.</value>
		public BetLine BetLineTwo
		{
			get {
				// This needs at least two entries; with fewer it is null.
				if (this.BetLines != null && this.BetLines.Count > 1)
					return this.BetLines [1];
				else
					return null;
			}
		}

		/// <summary>
		/// The full URL for the biggest bettor's profile photo.
		/// </summary>
		[JsonIgnore]
		public string BiggestBettorPhotoUrl {
			get {
				// Only a null filename falls back to the generic picture; an empty filename is
				// passed through unchanged. App.Current must be this app's App type for the cast
				// to succeed.
				return ((App)App.Current).GetImageUrl ("/profile_pics/" + (this.BiggestBettorPhotoFilename ?? "generic_profile_photo.png"));
			}
		}

		/// <summary>
		/// Gets the hometeam display name. Returns the location for certain sports, the name otherwise.
		/// </summary>
		/// <value>The hometeam display name.</value>
		public string HometeamDisplayName {
			get {
				if (this.SportId != null) {
					// Only sport ids 3 and 4 use the location. A null SportId or any other id
					// shows the team name.
					if (this.SportId == (int)SportType.NCAAF || this.SportId == (int)SportType.NCAAB)
						return this.HometeamLocation;
				}
				return this.HometeamName;
			}
		}

		/// <summary>
		/// Gets the awayteam display name. Returns the location for certain sports, the name otherwise.
		/// </summary>
		/// <value>The awayteam display name.</value>
		public string AwayteamDisplayName {
			get {
				if (this.SportId != null) {
					if (this.SportId == (int)SportType.NCAAF || this.SportId == (int)SportType.NCAAB)
						return this.AwayteamLocation;
				}
				return this.AwayteamName;
			}
		}

		/// <summary>
		/// Gets the hometeam full name.
		/// </summary>
		/// <value>The hometeam full name.</value>
		public string HometeamFullName {
			get {
				// Null parts concatenate as empty text, so this is never null; with both parts
				// null it is a single space. That is why the uppercase variants can call ToUpper
				// without a null check.
				return this.HometeamLocation + " " + this.HometeamName;
			}
		}

		/// <summary>
		/// Gets the awayteam full name.
		/// </summary>
		/// <value>The awayteam full name.</value>
		public string AwayteamFullName {
			get {
				return this.AwayteamLocation + " " + this.AwayteamName;
			}
		}

		/// <summary>
		/// Gets the hometeam full name in all uppercase.
		/// </summary>
		/// <value>The hometeam full name upper.</value>
		public string HometeamFullNameUpper {
			get {
				return this.HometeamFullName.ToUpper ();
			}
		}

		/// <summary>
		/// Gets the awayteam full name in all uppercase.
		/// </summary>
		/// <value>The awayteam full name upper.</value>
		public string AwayteamFullNameUpper {
			get {
				return this.AwayteamFullName.ToUpper ();
			}
		}

		/// <summary>
		/// Converts a spread value to a string representation.
		/// </summary>
		/// <returns>The string representation of the spread.</returns>
		/// <param name="spreadValue">The spread value to convert.</param>
		private string SpreadString(decimal? spreadValue)
		{
			// The custom format has three sections: positive, negative, zero. A null spread is
			// coalesced to 0, so null and zero both read "N/A". For example, 3.5 gives "+3.5", -7
			// gives "-7.0", and 0 or null gives "N/A".
			return string.Format ("{0:+0.0;-0.0;N/A}", spreadValue ?? 0);
		}

		/// <summary>
		/// Converts a straight up value to a string representation.
		/// </summary>
		/// <returns>The string representation of the straight up.</returns>
		/// <param name="straightUpValue">The straight up value to convert.</param>
		private string StraightUpString(decimal? straightUpValue)
		{
			// The negative section has no minus sign, so the sign is dropped: -1.5 and 1.5 both
			// read "1.50". Null and zero both read "N/A", and two decimals are always shown, so
			// 1.8 reads "1.80".
			return string.Format ("{0:0.00;0.00;N/A}", straightUpValue ?? 0);
		}

		/// <summary>
		/// Gets a string representation of the away spread.
		/// </summary>
		/// <value>The line spread away value string.</value>
		public string LineSpreadAwayValueString {
			get {
				return this.SpreadString (this.LineSpreadAwayValue);
			}
		}

		/// <summary>
		/// Gets a string representation of the home spread.
		/// </summary>
		/// <value>The line spread home value string.</value>
		public string LineSpreadHomeValueString {
			get {
				return this.SpreadString (this.LineSpreadHomeValue);
			}
		}

		/// <summary>
		/// Gets a string representation of the away straight up.
		/// </summary>
		/// <value>The line straight up away odds value string.</value>
		public string LineStraightUpAwayOddsValueString {
			get {
				return this.StraightUpString (this.LineStraightUpAwayOddsValue);
			}
		}

		/// <summary>
		/// Gets a string representation of the home straight up.
		/// </summary>
		/// <value>The line straight up home odds value string.</value>
		public string LineStraightUpHomeOddsValueString {
			get {
				return this.StraightUpString (this.LineStraightUpHomeOddsValue);
			}
		}

		/// <summary>
		/// Gets a string representation of the over value.
		/// </summary>
		/// <value>The line over value string.</value>
		public string LineOverValueString {
			get {
				// This uses the same three-section rule with one decimal: 47.5 reads "47.5", 0 or
				// null reads "N/A", and a negative value loses its sign.
				return string.Format ("{0:0.0;0.0;N/A}", this.LineOverValue ?? 0);
			}
		}

		/// <summary>
		/// Gets a string representation of the under value.
		/// </summary>
		/// <value>The line under value string.</value>
		public string LineUnderValueString {
			get {
				// This mirrors LineOverValueString for the under line, so a change to one format
				// usually belongs in both.
				return string.Format ("{0:0.0;0.0;N/A}", this.LineUnderValue ?? 0);
			}
		}

		/// <summary>
		/// Gets the awayteam record for this match.
		/// </summary>
		/// <value>The awayteam record.</value>
		public string AwayteamRecord {
			get {
				// Only SportId 1 shows ties. For example, 10 wins, 6 losses and 1 tie give
				// "10-6-1" for SportId 1 and "10-6" otherwise. A null count prints as empty, such
				// as "10-6-".
				if (this.SportId == (int)SportType.NFL)
					return string.Format("{0}-{1}-{2}", this.AwayteamWins, this.AwayteamLosses, this.AwayteamTies);
				else
					return string.Format("{0}-{1}", this.AwayteamWins, this.AwayteamLosses);
			}
		}

		/// <summary>
		/// Gets the hometeam record for this match.
		/// </summary>
		/// <value>The hometeam record.</value>
		public string HometeamRecord {
			get {
				if (this.SportId == (int)SportType.NFL)
					return string.Format("{0}-{1}-{2}", this.HometeamWins, this.HometeamLosses, this.HometeamTies);
				else
					return string.Format("{0}-{1}", this.HometeamWins, this.HometeamLosses);
			}
		}

		/// <summary>
		/// Gets the icon for this match based on SportId.
		/// </summary>
		/// <value>The icon.</value>
		[JsonIgnore]
		public string Icon {
			get {
				if (this.SportId == (int)SportType.NFL || this.SportId == (int)SportType.NCAAF)
					return "football.png";
				if (this.SportId == (int)SportType.NBA || this.SportId == (int)SportType.NCAAB)
					return "basketball.png";
				if (this.SportId == (int)SportType.MLB)
					return "baseball.png";
				if (this.SportId == (int)SportType.NHL)
					return "hockey.png";
				// An unknown or null SportId yields no icon, so views binding it must tolerate
				// null.
				return null;
			}
		}

		/// <summary>
		/// Gets a value indicating whether hometeam won the completed match.
		/// </summary>
		/// <value><c>true</c> if completed and the hometeam won; otherwise, <c>false</c>.</value>
		[JsonIgnore]
		public bool CompletedHomeWinner {
			get {
				// A tie, or a missing score on either side, makes both winner flags false, so
				// neither score is highlighted.
				if (this.Completed) {
					var homeScore = this.HometeamScore;
					var awayScore = this.AwayteamScore;
					return homeScore != null && awayScore != null && homeScore.Value > awayScore.Value;
				}
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether awayteam won the completed match.
		/// </summary>
		/// <value><c>true</c> if completed and the awayteam won; otherwise, <c>false</c>.</value>
		[JsonIgnore]
		public bool CompletedAwayWinner {
			get {
				if (this.Completed) {
					var awayScore = this.AwayteamScore;
					var homeScore = this.HometeamScore;
					return awayScore != null && homeScore != null && awayScore.Value > homeScore.Value;
				}
				return false;
			}
		}

		/// <summary>
		/// Gets the first detail line of text, which is either the start time or
		/// the current game period. This is dynamic.
		/// </summary>
		/// <value>The detail line 1.</value>
		[JsonIgnore]
		public string DetailLine1 {
			get {
				// Completed is only consulted once Started is true. A match marked completed but
				// not started still shows its start time here.
				if (this.Started) {
					if (this.Completed)
						return "Final";
					// The Period text contains newline and other whitespace.
					return this.Period?.Trim();
				} else {
					// The stored value is formatted in the current culture with no time-zone
					// conversion; for example, 19:30 reads "7:30 PM". A missing start date gives
					// empty text rather than null.
					if (this.StartDate != null)
						return this.StartDate.Value.ToString ("h:mm tt");
					return string.Empty;
				}
			}
		}

		/// <summary>
		/// Gets the second detail line of text, which is either blank or the game
		/// time remaining. This is dynamic.
		/// </summary>
		/// <value>The detail line 2.</value>
		[JsonIgnore]
		public string DetailLine2 {
			get {
				// This uses the same order as DetailLine1. A completed match that is not marked
				// started falls through to the betting text instead of going blank.
				if (this.Started) {
					if (this.Completed)
						return string.Empty;
					return this.TimeRemaining;
				} else {
					// Before the start, this line shows the favourite's spread and the total. A
					// negative home spread marks the home team as favourite. Otherwise, including
					// a zero or missing home spread, the away name and away spread are used
					// whatever their sign.
					var teamName = string.Empty;
					decimal? spread;
					if (this.LineSpreadHomeValue != null) {
						if (this.LineSpreadHomeValue.Value < 0) {
							teamName = this.HometeamName ?? string.Empty;
							spread = this.LineSpreadHomeValue;
						} else {
							teamName = this.AwayteamName ?? string.Empty;
							spread = this.LineSpreadAwayValue;
						}
					} else {
						teamName = this.AwayteamName ?? string.Empty;
						spread = this.LineSpreadAwayValue;
					}
					// Names are cut to their first four characters and uppercased. teamName is
					// never null here because each branch coalesces it to empty text.
					if (!teamName.IsNullOrWhiteSpace () && teamName.Length > 4)
						teamName = teamName.Substring (0, 4);
					teamName = teamName.ToUpper ();
					// Either spread being present is enough to build the text. With neither, the
					// second line stays blank before the start.
					if (this.LineSpreadHomeValue != null || this.LineSpreadAwayValue != null)
						return string.Format ("{0} {1:0.0}  O/U {2}", teamName, spread, this.LineOverValue);
					return string.Empty;
				}
			}
		}

		/// <summary>
		/// Gets the color of the detail line 1.
		/// </summary>
		/// <value>The color of the detail line 1.</value>
		[JsonIgnore]
		public Xamarin.Forms.Color DetailLine1Color {
			get {
				// Completed is checked only inside Started, which mirrors DetailLine1 so the text
				// and its colour agree.
				if (this.Started) {
					if (this.Completed)
						return Xamarin.Forms.Color.FromHex ("#ED1B24");
					// Lowercasing makes the check case-insensitive, so "Halftime" and "2nd Half"
					// both take #0772B9. Any other live period takes #F6941E.
					if (!this.Period.IsNullOrWhiteSpace () && this.Period.ToLower().Contains("half"))
						return Xamarin.Forms.Color.FromHex ("#0772B9");
					return Xamarin.Forms.Color.FromHex ("#F6941E");
				} else {
					return Xamarin.Forms.Color.FromHex ("#22BF64");
				}
			}
		}

		/// <summary>
		/// Gets the color of the detail line 2.
		/// </summary>
		/// <value>The color of the detail line 2.</value>
		[JsonIgnore]
		public Xamarin.Forms.Color DetailLine2Color {
			get {
				if (this.Started)
					return Xamarin.Forms.Color.FromHex ("#F6941E");
				return Xamarin.Forms.Color.White;
			}
		}

		/// <summary>
		/// Gets the color of the home team score.
		/// </summary>
		/// <value>The color of the home score.</value>
		[JsonIgnore]
		public Xamarin.Forms.Color HomeScoreColor {
			get {
				// This follows CompletedHomeWinner, which already requires Completed and a
				// strictly higher home score.
				if (this.CompletedHomeWinner)
					return Xamarin.Forms.Color.FromHex("#D42026");
				return Xamarin.Forms.Color.White;
			}
		}

		/// <summary>
		/// Gets the color of the away team score.
		/// </summary>
		/// <value>The color of the away score.</value>
		[JsonIgnore]
		public Xamarin.Forms.Color AwayScoreColor {
			get {
				if (this.CompletedAwayWinner)
					return Xamarin.Forms.Color.FromHex("#D42026");
				return Xamarin.Forms.Color.White;
			}
		}
		#endregion

		#region Asynchronous Methods (static)

		/// <summary>
		/// Gets a single match by its match id.
		/// </summary>
		/// <returns>A Task containing the match.</returns>
		/// <param name="matchId">The match id of the match.</param>
		public static async Task<Match> GetMatch(int matchId) {
			var result = await Web.Instance.RequestDataAsync( "get-match" , new {
				matchId
			});
			// Any request failure yields null, so callers must check before use.
			if(result.Exception != null) {
				return null;
			}
			// The entry is turned back into JSON text and deserialized so the JsonProperty names
			// map the server's snake_case keys onto these properties. The setters run during that
			// step, before any screen has subscribed.
			var matchJson = result.Data["match"].ToString();
			// Build our nice clean match object out of the JSON string.
			var match = JsonConvert.DeserializeObject<Match>(matchJson);
			return match;
		}

		/// <summary>
		/// Gets upcoming matches.
		/// </summary>
		/// <returns>The matches.</returns>
		/// <param name="sport">The sport identifier; e.g., MLB. Pass "null" to get them all.</param>
		/// <param name="latest">If set to <c>true</c> latest match dates; e.g., upcoming or just finished.</param>
		/// <param name="limit">The result limit.</param>
		/// <param name="offset">The offset within the result set.</param>
		/// <param name="completed">Specify Tri-State option for matches that are completed.</param>
		/// <param name="started">Specify Tri-State option for matches that are in progress.</param>
		/// <param name="searchTerms">
		/// Search terms like team names. Can we a comma delimited, case insensitive list
		/// like "ducks, broncos".
		/// </param>
		/// <param name="favorites">Specify Tri-State option for matches that are favorited by the user.</param>
		public static async Task<List<Match>> GetMatches(
			string sport = null,
			bool? latest = null,
			int? limit = null,
			int? offset = null,
			bool? completed = null,
			bool? started = null,
			String searchTerms = null,
			bool? favorites = null
		) {
			var result = await Web.Instance.RequestDataAsync("get-matches" , new {
				sport,
				latest,
				limit,
				offset,
				completed,
				started,
				searchTerms,
				favorites,
			});
			if(result.Exception != null) {
				return null;
			}
			// This uses the same round trip through JSON text as GetMatch, so JsonProperty names
			// apply to every item.
			var matchesJson = result.Data["matches"].ToString();
			// Build our nice clean matches collection out of the JSON string.
			var matches = JsonConvert.DeserializeObject<List<Match>>(matchesJson);
			// Null means the request failed. An empty JSON array deserializes to an empty list, so
			// the two cases stay distinct.
			return matches;
		}

		/// <summary>
		/// Gets the date of the next upcoming match the user has alerts set for.
		/// </summary>
		/// <returns>The upcoming match date.</returns>
		/// <param name="strict">If set to <c>true</c> only match alerts the user has set.</param>
		public static async Task<DateTime?> GetUpcomingMatchDate(bool strict = true)
		{
			var result = await Web.Instance.RequestDataAsync ("upcoming-match", null, strict);
			if (result.Exception != null) {
				return null;
			}
			// A null result means either a failed request or no start date in the reply, and
			// callers cannot tell the two apart.
			var startDate = result.Data ["start_date"].ToObject<DateTime?> ();
			return startDate;
		}

		/// <summary>
		/// Gets the match bets for this match.
		/// </summary>
		/// <returns>The match bets.</returns>
		/// <param name="matchId">The match id.</param>
		public static async Task<List<MatchBet>> GetMatchBets(int matchId)
		{
			// The request fixes the limit at 100 and sends no offset, so only that first set of
			// bets is ever fetched.
			var result = await Web.Instance.RequestDataAsync ("get-match-bets" , new {
				matchId,
				limit = 100
			});
			if(result.Exception != null) {
				return null;
			}
			var betsJson = result.Data["bets"].ToString();
			// Build our nice clean match bets collection out of the JSON string.
			var matchBets = JsonConvert.DeserializeObject<List<MatchBet>>(betsJson);
			return matchBets;
		}
		#endregion

		#region Asynchronous Methods

		/// <summary>
		/// Toggles the match alert for the current user.
		/// </summary>
		/// <returns>The match alert.</returns>
		public async Task ToggleMatchAlert()
		{
			var result = await Web.Instance.RequestDataAsync ( "toggle-match-alert" , new {
				matchId = this.MatchId
			});
			// The flag is taken from the server's reply rather than flipped locally, so the view
			// shows the state the server holds. On failure the flag keeps its previous value.
			if (result.Exception == null) {
				// bool.Parse accepts only "True" or "False" in any case. Any other text throws
				// FormatException out of this method.
				var isActive = bool.Parse(result.Data ["alert_state"].ToString ());
				this.MatchAlertActive = isActive;
			}
		}
		#endregion

		#region INotifyPropertyChanged Implementation

		/// <summary>
		/// The field: target puts NonSerialized on the compiler-generated delegate field behind the
		/// event, which keeps subscribers out of serialized data.
		/// </summary>
		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// This is virtual so a subclass can observe every notification. Events are raised on
		/// whichever thread set the property.
		/// </summary>
		public virtual void OnPropertyChanged(string propertyName) {
			// Copying the delegate first means a subscriber removed between the null check and the
			// call cannot cause a NullReferenceException.
			var handler = this.PropertyChanged;
			if (handler != null) {
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		#endregion
	}
}
