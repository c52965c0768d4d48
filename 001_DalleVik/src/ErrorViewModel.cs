/*
 * Backs an error screen. LoadData shows the navigation Parameter as the message, or a fallback
 * text when it is null. HomeCommand closes the modal and returns the navigation stack to its root.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace DalleVik
{
	public class ErrorViewModel : BaseViewModel
	{
		public ErrorViewModel ()
		{
			try
			{
				HomeCommand = new Command (Home);
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException (ex);
			}
		}
		#region Properties
		string errorMessage;
		public string ErrorMessage {
			get { return errorMessage; }
			set {
				// The ordinal check skips the change notification when the text is the same, so
				// bound views refresh only on a real change.
				if (string.Equals (errorMessage, value, StringComparison.Ordinal))
					return;
				errorMessage = value;
				OnPropertyChanged (new PropertyChangedEventArgs ("ErrorMessage"));
			}
		}
		ICommand homeCommand;
		public ICommand HomeCommand {
			get { return homeCommand; }
			protected set {
				if (ReferenceEquals (homeCommand, value))
					return;
				homeCommand = value;
				OnPropertyChanged (new PropertyChangedEventArgs ("HomeCommand"));
			}
		}
		async void Home () {
			// The modal is dismissed before the stack is reset to its root, and neither step is
			// animated.
			await NavigationPage.Navigation.PopModalAsync (false);
			await NavigationPage.Navigation.PopToRootAsync (false);
		}
		#endregion
		#region Overrides
		protected override async void LoadData ()
		{
			try
			{
				if (Parameter != null)
					ErrorMessage = Parameter.ToString();
				else
					ErrorMessage = "Unknown Error";
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException (ex);
			}
		}
		#endregion
	}
}
