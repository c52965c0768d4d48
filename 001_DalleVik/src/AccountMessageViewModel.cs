/*
 * Holds one account message for a detail page. LoadData fetches the message by the integer id
 * passed as the page parameter and assigns it through the AccountMessage property, which raises
 * change notification only when the reference differs. Exceptions are passed to ExceptionHandler
 * rather than thrown.
 */
using System;
namespace DalleVik
{
	public class AccountMessageViewModel : BaseViewModel
	{
		AccountMessage accountMessage;
		public AccountMessage AccountMessage
		{
			get
			{
				try
				{
					return accountMessage;
				}
				catch (Exception ex)
				{
					ExceptionHandler.HandleException(ex);
				}

				return null;
			}
			set
			{
				try
				{
					if (accountMessage != value)
					{
						accountMessage = value;
						OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(nameof(AccountMessage)));
						OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(nameof(AccountMessage)));
					}
				}
				catch (Exception ex)
				{
					ExceptionHandler.HandleException(ex);
				}
			}
		}

		public AccountMessageViewModel()
		{
		}

		protected async override void LoadData()
		{
			try
			{
				// The message to load is chosen by the page parameter, the message id.
				var accountMessage = await AccountMessage.GetAccountMessage((int)Parameter);

				// A null result leaves any message already shown in place.
				if (accountMessage != null)
				{
					AccountMessage = accountMessage;
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex);
			}
		}
	}
}
