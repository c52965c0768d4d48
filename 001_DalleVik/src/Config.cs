using System.Collections.Generic;

namespace DalleVik
{
	/// <summary>
	/// The texts the app shows for its own errors, by key.
	/// </summary>
	public static class Config
	{
		static readonly Dictionary<string, string> errorMessages = new Dictionary<string, string> {
			{ "bets_failed_to_load", "Your bets could not be loaded. Please try again." }
		};

		/// <summary>
		/// An unknown key gives the key itself.
		/// </summary>
		public static string GetErrorMessage (string key)
		{
			string message;
			return errorMessages.TryGetValue (key, out message) ? message : key;
		}
	}
}
