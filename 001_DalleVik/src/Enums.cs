/*
 * Enumerations for game mode, odds format, notification preferences, sports and activity kinds,
 * each with a set starting value.
 */
namespace DalleVik
{
	public enum GameMode
	{
		None = 0,
			FreePlay = 1,
			Contest = 2,
	}

	public enum OddsFormat
	{
		Decimal = 1,
		MoneyLine = 2,
		Fraction = 3,
	}

	public enum NotificationPreferenceType
	{
		/// <summary>
		/// Later members count up from 1, so LoseBet is 2 and PastWinnerAlerts is 7.
		/// </summary>
		WinBet = 1,
		LoseBet,
		NewFollower,
		Comment,
		Money,
		MatchAlert,
		PastWinnerAlerts
	}

	public enum SportType
	{
		NFL = 1,
		NBA,
		NCAAF,
		NCAAB,
		MLB,
		NHL
	}

	public enum ActivityType
	{
		ProfileComment = 1,
		BetComment,
		CommentComment,
		Message,
		Trophy,
		Reload,
		Purchase,
		Transfer,
		Referral,
		Follower,
		MatchStart,
		Bet,
		FollowingBet,
		BetResult
	}
}
