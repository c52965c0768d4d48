using System;

namespace DalleVik
{
	/// <summary>
	/// Backs the About page: the terms of use and the privacy policy, as HTML, which the sign-up
	/// page also shows.
	/// </summary>
	public class AboutViewModel : BaseViewModel
	{
		public const string TermsStatement = "<h1>Terms of Use</h1>"
			+ "<p>DalleVik is a game. Bets are placed with play money and points that have no cash value.</p>"
			+ "<p>Keep your account to yourself, be civil in messages, and do not use the game for real-money gambling.</p>";

		public const string PrivacyStatement = "<h1>Privacy Policy</h1>"
			+ "<p>We keep the details you enter in your account to run the game: your username, e-mail address and profile.</p>"
			+ "<p>Your username, photo, bets and rankings are shown to other players. We do not sell your details.</p>";

		public string Terms
		{
			get { return TermsStatement; }
		}

		public string Privacy
		{
			get { return PrivacyStatement; }
		}
	}
}
