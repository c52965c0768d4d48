using System.Collections.Generic;
using Newtonsoft.Json;

namespace DalleVik
{
	/// <summary>
	/// The trophies of one account, as get-account-trophies returns them.
	/// </summary>
	public class AccountTrophies
	{
		[JsonProperty ("trophies")]
		public List<Trophy> Trophies { get; set; } = new List<Trophy> ();
	}
}
