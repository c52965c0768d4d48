using System;
using System.Collections.ObjectModel;
using Newtonsoft.Json;

namespace DalleVik
{
	/// <summary>
	/// The shared bet ticket: the lines picked so far and the amount staked on them. It is the body
	/// of the bet request.
	/// </summary>
	public class BetTicket
	{
		public static BetTicket Instance { get; set; }

		[JsonProperty ("lines")]
		public ObservableCollection<BetTicketLine> Lines { get; } = new ObservableCollection<BetTicketLine> ();

		[JsonProperty ("amount")]
		public decimal Amount { get; set; }

		public void AddBetTicketLine (Match match, int? lineOverUnderID = null, int? lineSpreadID = null, int? lineStraightUpID = null)
		{
			try {
				Lines.Add (new BetTicketLine {
					Match = match,
					MatchID = (int)match.MatchId,
					LineOverUnderID = lineOverUnderID,
					LineSpreadID = lineSpreadID,
					LineStraightUpID = lineStraightUpID
				});
			} catch (Exception ex) { ExceptionHandler.HandleException (ex); }
		}
	}
}
