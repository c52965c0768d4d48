/*
 * Drives an invite screen with four commands for email, text, Facebook and Twitter. Each command
 * checks that the platform message service supports its channel and fetches that channel's
 * template from the server, tagged with the device OS. It then opens the matching composer with
 * the template's fields. A missing channel or a failed request is shown with ShowErrorMessage, and
 * any thrown exception goes to ExceptionHandler. LoadData awaits Account.GetAccount when the view
 * model loads.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace DalleVik
{
	public class InviteViewModel : BaseViewModel
	{
		public InviteViewModel ()
		{
			try
			{
				// Commands are created once here; their setters are protected, so bindings keep
				// these instances.
				ComposeEmailCommand = new Command (ComposeEmail);
				ComposeTextCommand = new Command (ComposeText);
				ComposeFacebookMessageCommand = new Command (ComposeFacebookMessage);
				ComposeTweetCommand = new Command (ComposeTweet);
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException (ex);
			}
		}
		#region Properties
		ICommand composeEmailCommand;
		public ICommand ComposeEmailCommand {
			get { return composeEmailCommand; }
			protected set {
				// ReferenceEquals skips the notification when the same command instance is
				// assigned again.
				if (ReferenceEquals (composeEmailCommand, value))
					return;
				composeEmailCommand = value;
				OnPropertyChanged (new PropertyChangedEventArgs ("ComposeEmailCommand"));
			}
		}
		ICommand composeTextCommand;
		public ICommand ComposeTextCommand {
			get { return composeTextCommand; }
			protected set {
				if (ReferenceEquals (composeTextCommand, value))
					return;
				composeTextCommand = value;
				OnPropertyChanged (new PropertyChangedEventArgs ("ComposeTextCommand"));
			}
		}
		ICommand composeFacebookMessageCommand;
		public ICommand ComposeFacebookMessageCommand {
			get { return composeFacebookMessageCommand; }
			protected set {
				if (ReferenceEquals (composeFacebookMessageCommand, value))
					return;
				composeFacebookMessageCommand = value;
				OnPropertyChanged (new PropertyChangedEventArgs ("ComposeFacebookMessageCommand"));
			}
		}
		ICommand composeTweetCommand;
		public ICommand ComposeTweetCommand {
			get { return composeTweetCommand; }
			protected set {
				if (ReferenceEquals (composeTweetCommand, value))
					return;
				composeTweetCommand = value;
				OnPropertyChanged (new PropertyChangedEventArgs ("ComposeTweetCommand"));
			}
		}
		string inviteUrl;
		public string InviteUrl {
			get { return inviteUrl; }
			set {
				if (string.Equals (inviteUrl, value, StringComparison.Ordinal))
					return;
				inviteUrl = value;
				OnPropertyChanged (new PropertyChangedEventArgs ("InviteUrl"));
			}
		}
		#endregion
		#region Overrides
		protected override async void LoadData ()
		{
			var account = await Account.GetAccount ();
		}
		#endregion
		#region Actions
		async void ComposeEmail ()
		{
			try
			{
				// The null check covers a platform with no registered IMessageServices
				// implementation, and CanSendEmail covers a device that cannot send mail; either
				// case shows an error instead of calling the service.
				var messageServices = DependencyService.Get<IMessageServices> ();
				if (messageServices != null && messageServices.CanSendEmail)
				{
					var requestResult = await Web.Instance.RequestDataAsync ("invite-template-email", new
					{
						os = Enum.GetName (typeof (TargetPlatform), Device.OS),
					}, false, true);
					// A null Exception is the success case; only then is Data read for the
					// template fields.
					if (requestResult.Exception == null)
					{
						var subject = requestResult.Data ["subject"].ToString ();
						var message = requestResult.Data ["message"].ToString ();
						// The lookups and the bool cast run inside the try, so a template missing
						// a field or with a field of the wrong type is passed to ExceptionHandler
						// instead of escaping this async void method.
						var isHtml = (bool)requestResult.Data ["is_html"];
						messageServices.ComposeEmail (string.Empty, subject, message, isHtml);
					}
					else
						await ShowErrorMessage ("Error", "Problem retrieving template from server.");
				}
				else
					await ShowErrorMessage ("Error", "Unable to compose an email on this device.");
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException (ex);
			}
		}
		async void ComposeText ()
		{
			try
			{
				var messageServices = DependencyService.Get<IMessageServices> ();
				if (messageServices != null && messageServices.CanSendText)
				{
					var requestResult = await Web.Instance.RequestDataAsync ("invite-template-text", new
					{
						os = Enum.GetName (typeof (TargetPlatform), Device.OS),
					}, false, true);
					if (requestResult.Exception == null)
					{
						// The text template is read only for its message field.
						var message = requestResult.Data ["message"].ToString ();
						messageServices.ComposeText (message);
					}
					else
						await ShowErrorMessage ("Error", "Problem retrieving template from server.");
				}
				else
					await ShowErrorMessage ("Error", "Unable to send a text on this device.");
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException (ex);
			}
		}
		async void ComposeFacebookMessage ()
		{
			try
			{
				var messageServices = DependencyService.Get<IMessageServices> ();
				if (messageServices != null && messageServices.CanPostToFacebook)
				{
					var requestResult = await Web.Instance.RequestDataAsync ("invite-template-facebook", new
					{
						os = Enum.GetName (typeof (TargetPlatform), Device.OS)
					}, false, true);
					if (requestResult.Exception == null)
					{
						var message = requestResult.Data ["message"].ToString ();
						var url = requestResult.Data ["url"].ToString ();
						// include_image picks between the bundled image name and an empty string.
						// For example, true passes "icon-1024x512.png" to the composer, while
						// false passes no image name.
						var image = (bool)requestResult.Data ["include_image"] ? "icon-1024x512.png" : string.Empty;
						messageServices.ComposeFacebookMessage (message, url, image);
					}
					else
						await ShowErrorMessage ("Error", "Problem retrieving template from server.");
				}
				else
					await ShowErrorMessage ("Error", "Unable to post to Facebook on this device.");
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException (ex);
			}
		}
		/// <summary>
		/// Follows the same steps as the Facebook handler. It differs only in the capability flag,
		/// the template key, the error text and the service call.
		/// </summary>
		async void ComposeTweet ()
		{
			try
			{
				var messageServices = DependencyService.Get<IMessageServices> ();
				if (messageServices != null && messageServices.CanSendTweet)
				{
					var requestResult = await Web.Instance.RequestDataAsync ("invite-template-twitter", new
					{
						os = Enum.GetName (typeof (TargetPlatform), Device.OS)
					}, false, true);
					if (requestResult.Exception == null)
					{
						var message = requestResult.Data ["message"].ToString ();
						var url = requestResult.Data ["url"].ToString ();
						var image = (bool)requestResult.Data ["include_image"] ? "icon-1024x512.png" : string.Empty;
						messageServices.ComposeTweet (message, url, image);
					}
					else
						await ShowErrorMessage ("Error", "Problem retrieving template from server.");
				}
				else
					await ShowErrorMessage ("Error", "Unable to compose a Tweet on this device.");
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException (ex);
			}
		}
		#endregion
	}
}
