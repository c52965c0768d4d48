/*
 * Backs a paged, searchable list of account messages. LoadData fetches the next page of
 * NumberOfAccountMessages items, with the current count as the offset and the search text when
 * present, then swaps in a new collection holding the old items plus the new ones. ReloadData
 * clears the list, then either searches or loads the first page. SearchData replaces the list with
 * the first page of search results. allLoadedAccountMessages keeps the last unfiltered list, so
 * clearing the search text restores it without a fetch. Selecting a message sends a page request
 * carrying its id.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;

namespace DalleVik
{
	public class AccountMessagesViewModel : BaseViewModel
	{
		/// <summary>
		/// Starts empty, so the first LoadData asks for offset zero.
		/// </summary>
		ObservableCollection<AccountMessage> accountMessages = new ObservableCollection<AccountMessage>();
		public ObservableCollection<AccountMessage> AccountMessages
		{
			get
			{
				try
				{
					return accountMessages;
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
					if (accountMessages != value)
					{
						accountMessages = value;
						OnPropertyChanged(new PropertyChangedEventArgs(nameof(AccountMessages)));
						OnPropertyChanged(new PropertyChangedEventArgs("AccountMessages"));
					}
				}
				catch (Exception ex)
				{
					ExceptionHandler.HandleException(ex);
				}
			}
		}

		AccountMessage selectedAccountMessage;
		public AccountMessage SelectedAccountMessage
		{
			get
			{
				try
				{
					return selectedAccountMessage;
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
					if (selectedAccountMessage != value)
					{
						OnPropertyChanged(new PropertyChangedEventArgs(nameof(SelectedAccountMessage)));

						if (value != null)
						{
							// The request carries the message id to AccountMessagePage, whose view
							// model casts its page parameter to int.
							Messages.RequestPageSend(this, typeof(AccountMessagePage), value.AccountMessageId);
						}
					}
				}
				catch (Exception ex)
				{
					ExceptionHandler.HandleException(ex);
					return;
				}
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(SelectedAccountMessage)));
			}
		}

		ObservableCollection<AccountMessage> allLoadedAccountMessages = new ObservableCollection<AccountMessage>();
		/// <summary>
		/// Starts empty, so the first load is unfiltered.
		/// </summary>
		string searchText = string.Empty;

		public string SearchText
		{
			get
			{
				try
				{
					return searchText;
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
					if (searchText != value)
					{
						searchText = value;
						OnPropertyChanged(new PropertyChangedEventArgs(nameof(SearchText)));
						OnPropertyChanged(new PropertyChangedEventArgs("SearchText"));

						// A blank search restores the list kept from the last unfiltered load
						// instead of fetching again.
						if (string.IsNullOrWhiteSpace(searchText))
						{
							AccountMessages = allLoadedAccountMessages;
						}
					}
				}
				catch (Exception ex)
				{
					ExceptionHandler.HandleException(ex);
				}
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		bool noMessages;
		public bool NoMessages
		{
			get
			{
				return noMessages;
			}
			set
			{
				if (noMessages != value)
				{
					noMessages = value;
					OnPropertyChanged(new PropertyChangedEventArgs(nameof(NoMessages)));
				}
			}
		}

		public AccountMessagesViewModel()
		{
		}

		protected async override void LoadData()
		{
			try
			{
				List<AccountMessage> news;

				if (string.IsNullOrWhiteSpace(SearchText))
				{
					// The next page starts after the messages already shown; an empty list asks
					// for the first page.
					news = await AccountMessage.GetAccountMessages(Constants.NumberOfAccountMessages, AccountMessages.Count);
				}
				else
				{
                    news = await AccountMessage.GetAccountMessages(Constants.NumberOfAccountMessages, AccountMessages.Count, SearchText);
				}

				// A new collection is built and assigned whole, so the AccountMessages setter
				// raises a change notification. For example, 20 shown plus 20 fetched gives 40,
				// and the next page then starts at offset 40.
				var tmpNews = new ObservableCollection<AccountMessage>(AccountMessages);

				if (news != null)
				{
					for (int i = 0; i < news.Count; i++)
					{
						tmpNews.Add(news[i]);
					}

					// NoMessages is updated only when the fetch returned a list, so a null result
					// keeps the previous flag.
					NoMessages = tmpNews.Count == 0;
				}

				AccountMessages = tmpNews;

				// Only the unfiltered list is kept for clearing the search.
				if (string.IsNullOrWhiteSpace(SearchText))
					allLoadedAccountMessages = tmpNews;
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex);
			}
		}

		protected async override void LoadMoreData()
		{
			try
			{
				// Returns without loading while IsBusy is set.
				if (IsBusy)
					return;
				LoadingMessage = "Fetching more messages...";
				LoadData();
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex);
			}
		}

		protected async override void ReloadData()
		{
			try
			{
				// Emptying the list first makes the next LoadData start at offset zero.
				AccountMessages = new ObservableCollection<AccountMessage>();

				if (!String.IsNullOrWhiteSpace(SearchText))
				{
					SearchData();
					return;
				}

				LoadData();
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex);
			}
		}

		protected async override void SearchData()
		{
			try
			{
				// A search always starts at offset zero and replaces the list rather than
				// appending to it.
				List<AccountMessage> news = await AccountMessage.GetAccountMessages(Constants.NumberOfAccountMessages, 0, SearchText);

				AccountMessages = new ObservableCollection<AccountMessage>(news);

				if (AccountMessages.Count == 0)
				{
					if (string.IsNullOrWhiteSpace(SearchText))
					{
						NoMessages = true;
						return;
					}
				}

				NoMessages = false;
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex);
			}
		}
	}
}
