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
	}
}
