/*
 * Contract for messaging: each Can property reports whether one channel (email, text, tweet or
 * Facebook post) is available, and a matching Compose method starts that message.
 */
using Xamarin.Forms;

namespace DalleVik
{
	public interface IMessageServices
	{
		bool CanSendEmail { get; }
		bool CanSendText { get; }
		bool CanSendTweet { get; }
		bool CanPostToFacebook { get; }

		void ComposeEmail(string to, string subject, string message, bool isHtml = true);
		void ComposeText(string message);
		void ComposeTweet(string message, string url = "", string imageFilename = "");
		void ComposeFacebookMessage(string message, string url = "", string imageFilename = "");
	}
}
