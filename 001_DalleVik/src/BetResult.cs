using Newtonsoft.Json;

namespace DalleVik
{
	/// <summary>
	/// One line's result within a bet, with the style class the bets list shows it in.
	/// </summary>
	public class BetResult
	{
		[JsonProperty ("result")]
		public string Result { get; set; }

		[JsonIgnore]
		public string ResultClass { get; set; }
	}
}
