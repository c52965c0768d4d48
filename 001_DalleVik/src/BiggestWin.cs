namespace DalleVik
{
	/// <summary>
	/// Leaderboard record for the biggest win; it has the same shape as the biggest bet record.
	/// </summary>
	public class BiggestWin : BiggestBet
	{
	}
}
