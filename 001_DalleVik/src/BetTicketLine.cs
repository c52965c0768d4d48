using System;
using Newtonsoft.Json;

namespace DalleVik
{
	/// <summary>
	/// A line on the bet ticket: the bet line ids that are sent, and the match the line is on.
	/// </summary>
	public class BetTicketLine : BetLine
	{
		[JsonIgnore]
		public Match Match { get; set; }

		/// <summary>
		/// The pick as the ticket shows it, with its odds: "Otters +3.5 (1.91)", "Lanterns to win
		/// (2.30)", "Over 44.5 (1.91)".
		/// </summary>
		[JsonIgnore]
		public string Description
		{
			get
			{
				try {
					if (LineSpreadID != null) {
						return LineSpreadID == Match.LineSpreadHomeId
							? string.Format ("{0} {1} ({2:0.00})", Match.HometeamName, Match.LineSpreadHomeValueString, Match.LineSpreadHomeOddsValue)
							: string.Format ("{0} {1} ({2:0.00})", Match.AwayteamName, Match.LineSpreadAwayValueString, Match.LineSpreadAwayOddsValue);
					}
					if (LineStraightUpID != null) {
						return LineStraightUpID == Match.LineStraightUpHomeId
							? string.Format ("{0} to win ({1})", Match.HometeamName, Match.LineStraightUpHomeOddsValueString)
							: string.Format ("{0} to win ({1})", Match.AwayteamName, Match.LineStraightUpAwayOddsValueString);
					}
					return LineOverUnderID == Match.LineOverId
						? string.Format ("Over {0} ({1:0.00})", Match.LineOverValueString, Match.LineOverOddsValue)
						: string.Format ("Under {0} ({1:0.00})", Match.LineUnderValueString, Match.LineUnderOddsValue);
				} catch (Exception ex) { ExceptionHandler.HandleException (ex); }
				return null;
			}
		}
	}
}
