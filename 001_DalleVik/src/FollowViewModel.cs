using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows.Input;

using Xamarin.Forms;

namespace DalleVik
{
	/// <summary>
	/// Backs a paged, searchable list of accounts; picking one opens its profile card.
	/// </summary>
	public class FollowViewModel : BaseViewModel
	{
		ObservableCollection<FollowAccount> accounts = new ObservableCollection<FollowAccount>();
		/// <summary>
		/// Holds the unfiltered list so clearing the search can restore it without another fetch.
		/// </summary>
		ObservableCollection<FollowAccount> allLoadedAccounts = new ObservableCollection<FollowAccount>();
		string searchText = string.Empty;
		FollowAccount selectedAccount;
		string mode;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		bool _noRecords;

		#region - Constructors -

		public FollowViewModel()
		{
			try
			{
				InviteCommand = new Command(Invite);
			}
			catch (Exception e)
			{
				ExceptionHandler.HandleException(e);
			}
		}
		#endregion

		#region - Command Properties -

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		ICommand _inviteCommand;

		public ICommand InviteCommand
		{
			get { return _inviteCommand; }
			protected set
			{
				if (_inviteCommand == value)
					return;
				_inviteCommand = value;
				OnPropertyChanged("InviteCommand");
			}
		}

		#endregion

		#region - Properties -

		/// <summary>
		/// Gets the Account collection
		/// </summary>
		/// <value>The accounts.</value>
		public ObservableCollection<FollowAccount> Accounts
		{
			get
			{
				try
				{
					return accounts;
				}
				catch (Exception e)
				{
					ExceptionHandler.HandleException(e);
				}

				return null;
			}
			set
			{
				try
				{
					if (accounts != value)
					{
						accounts = value;
						OnPropertyChanged("Accounts");
						// "Account" is raised as well as "Accounts"; this class has no Account
						// property.
						OnPropertyChanged("Account");
					}
				}
				catch (Exception e)
				{
					ExceptionHandler.HandleException(e);
				}

			}
		}

        /// <summary>
        /// Gets the selected account.
        /// </summary>
        /// <value>The selected account.</value>
        public FollowAccount SelectedAccount
        {
            get
            {
                try
                {
                    return selectedAccount;
                }
                catch (Exception e)
                {
                    ExceptionHandler.HandleException(e);
                }

                return null;
            }
			set
			{
				try
				{
					if (selectedAccount != value)
					{						
                        // Navigation is sent but selectedAccount is never assigned, so the same
                        // account can be picked again and opens the card each time.
                        OnPropertyChanged("SelectedAccount");
                        if (value != null)
                            Messages.RequestPageSend(this, typeof(BaseballCardPage), value.AccountID);
					}
				}
				catch (Exception e)
				{
					ExceptionHandler.HandleException(e);
					return;
				}
				OnPropertyChanged("SelectedAccount");
            }
        }


		/// <summary>
		/// Gets or sets the search text.
		/// </summary>
		/// <value>The search text.</value>
		public string SearchText
		{
            get
            {
				try
				{
					return searchText;
				}
				catch (Exception e)
				{
					ExceptionHandler.HandleException(e);
				}

				return null;
			}
			set
			{
				try
				{
					if (searchText != value)
					{
						// Only a blank search restores the full list; non-blank text changes
						// nothing until SearchData runs.
						searchText = value;						
                        OnPropertyChanged("SearchText");
						OnPropertyChanged("SearchText");
						if (string.IsNullOrWhiteSpace(searchText))
						{
							// Shares the same collection instance, so any later additions to
							// Accounts also show up in allLoadedAccounts.
							Accounts = allLoadedAccounts;
						}
					}
				}
				catch (Exception e)
				{
					ExceptionHandler.HandleException(e);
				}

			}
		}



		/// <summary>
		/// Gets or sets a value indicating whether there are no records to show.
		/// </summary>
		/// <value><c>true</c> if there are no records; otherwise, <c>false</c>.</value>
		public bool NoRecords
		{
			get
			{
				return _noRecords;
			}
			set
			{
				if (_noRecords == value)
					return;
				_noRecords = value;
				OnPropertyChanged("NoRecords");
			}
		}

		#endregion

		#region - Overridden Methods -

		/// <summary>
		/// Loads the data.
		/// </summary>
		protected async override void LoadData()
		{
				try
				{
					// The mode arrives as the page parameter: "following", "followers" or "find".
					mode = Parameter as string;
					// The current count acts as the paging offset: with 20 accounts loaded, the
					// next page is requested from 20.
					var result = mode == "followers" ? await FollowAccount.GetFollowers(20, this.Accounts.Count)
						: mode == "following" ? await FollowAccount.GetFollowing(20, this.Accounts.Count)
						: await FollowAccount.SearchFollowAccounts(null);
					// An empty page sets NoRecords only when no earlier page is shown.
					if (result.Count != 0)
					{
						// remove dups
						foreach (var account in result)
						{
							bool found = false;
							foreach (var existingAccount in this.Accounts)
							{
								if (account.AccountID == existingAccount.AccountID)
								{
									found = true;
									break;
								}
							}
							if (!found)
							{
								this.Accounts.Add(account);
							}
						}
						NoRecords = false;
					}
					else
					{
						NoRecords = this.Accounts.Count == 0;
					}

					// Points at the live collection, not a copy, so the two stay the same object.
					allLoadedAccounts = this.Accounts;
				}
				catch (Exception e)
				{
					ExceptionHandler.HandleException(e);
				}
		}


		/// <summary>
		/// Loads more data.
		/// </summary>
		protected override async void LoadMoreData()
		{
			try
			{
				// Skips loading while busy; LoadData itself never sets IsBusy. A
				// search has no further pages.
				if (IsBusy || !string.IsNullOrWhiteSpace(SearchText))
					return;

				LoadingMessage = "Fetching more data...";
				// Not awaited, since LoadData is async void and returns nothing to wait on.
				LoadData();
			}
			catch (Exception e)
			{
				ExceptionHandler.HandleException(e);
			}
		}

		/// <summary>
		/// Reloads the data.
		/// </summary>
		protected override async void ReloadData()
		{
			try
			{
				// A fresh collection drops the old items, so the offset passed to GetFollowers
				// or GetFollowing restarts at zero.
				Accounts = new ObservableCollection<FollowAccount>();
				if (!string.IsNullOrWhiteSpace(SearchText))
					SearchData();
				else
					LoadData();
			}
			catch (Exception e)
			{
				ExceptionHandler.HandleException(e);
			}
		}

		/// <summary>
		/// Searchs the data.
		/// </summary>
		protected async override void SearchData()
		{
			try
			{
				// The mode picks the list searched: followers, following, or every account.
				var result = mode == "followers" ? await FollowAccount.SearchFollowers(SearchText)
					: mode == "following" ? await FollowAccount.SearchFollowing(SearchText)
					: await FollowAccount.SearchFollowAccounts(SearchText);
                    if (result.Count != 0)
					{
						// remove dups
						foreach (var account in result)
						{
							bool found = false;
							// Results are merged into whatever Accounts already holds, so
							// ReloadData clears it first to show only the search matches.
							foreach (var existingAccount in this.Accounts)
							{
								if (account.AccountID == existingAccount.AccountID)
								{
									found = true;
									break;
								}
							}
							if (!found)
							{
								this.Accounts.Add(account);
							}
						}
						NoRecords = false;
					}
					else
					{
						NoRecords = true;
					}
			}
			catch (Exception e)
			{
				ExceptionHandler.HandleException(e);
			}
		}

		#endregion

		void Invite()
		{
			try
			{
				Messages.RequestPageSend(this, typeof(InvitePage));
			}
			catch (Exception e)
			{
				ExceptionHandler.HandleException(e);
			}
		}

	}
}
