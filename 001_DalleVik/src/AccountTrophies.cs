using System.Collections.Generic;

namespace DalleVik
{
	/// <summary>
	/// The trophies of one account, as get-account-trophies returns them.
	/// </summary>
	public class AccountTrophies : List<Trophy>
	{
	}
}
