/*
 * Drives the profile card for one account. LoadData fetches the account named by Parameter and its
 * trophies, then decides whether a Follow or an Unfollow button should show.
 * ToggleAccountFollowCommand calls Account.ToggleAccountFollow, stores the returned state on
 * Account and recomputes the same two flags. LoadTrophiesPageCommand requests the trophies page
 * for this account ID. Properties raise PropertyChanged when they change so the bound page
 * updates, and failures go to ExceptionHandler.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace DalleVik
{
	public class BaseballCardViewModel : BaseViewModel
	{
		Account account = null;
		AccountTrophies trophies = new AccountTrophies ();
		/// <summary>
		/// Both flags start false, so neither button shows until LoadData has compared the account
		/// with Web.Instance.Username.
		/// </summary>
		bool followVisible = false;
		bool unfollowVisible = false;

		public BaseballCardViewModel ()
		{
			try {
				LoadTrophiesPageCommand = new Command (loadTrophiesPage);
				ToggleAccountFollowCommand = new Command (toggleAccountFollow);
			} catch (Exception ex) { ExceptionHandler.HandleException (ex); }
		}

		public Account Account {
			get { 
				try {
					return account;
				} catch (Exception ex) { ExceptionHandler.HandleException (ex); }
				return null;
			}
			set {
				try {
					if (account != value) {
						account = value;
						OnPropertyChanged (new PropertyChangedEventArgs ("Account"));
						OnPropertyChanged (new PropertyChangedEventArgs ("Account"));
					}
				} catch (Exception ex) { ExceptionHandler.HandleException (ex); }
			}
		}

		public AccountTrophies Trophies {
			get { 
				try {
					return trophies;
				} catch (Exception ex) { ExceptionHandler.HandleException (ex); }
				return null;
			}
			set {
				try {
					if (trophies != value) {
						trophies = value;
						OnPropertyChanged (new PropertyChangedEventArgs ("Trophies"));
						OnPropertyChanged (new PropertyChangedEventArgs ("Trophies"));
					}
				} catch (Exception ex) { ExceptionHandler.HandleException (ex); }
			}
		}

		public bool FollowVisible {
			get { return followVisible; }
			set {
				if (followVisible != value) {
					followVisible = value;
					OnPropertyChanged (new PropertyChangedEventArgs ("FollowVisible"));
					OnPropertyChanged (new PropertyChangedEventArgs ("FollowVisible"));
				}
			}
		}

		public bool UnfollowVisible {
			get { return unfollowVisible; }
			set {
				if (unfollowVisible != value) {
					unfollowVisible = value;
					OnPropertyChanged (new PropertyChangedEventArgs ("UnfollowVisible"));
					OnPropertyChanged (new PropertyChangedEventArgs ("UnfollowVisible"));
				}
			}
		}

		ICommand loadTrophiesPageCommand;
		public ICommand LoadTrophiesPageCommand { 
			get {
				return loadTrophiesPageCommand;
			}
			protected set {
				if (loadTrophiesPageCommand == value) {
					return;
				}

				loadTrophiesPageCommand = value;
				OnPropertyChanged (new PropertyChangedEventArgs ("LoadTrophiesPageCommand"));
			}
		}

		ICommand toggleAccountFollowCommand;
		public ICommand ToggleAccountFollowCommand { 
			get {
				return toggleAccountFollowCommand;
			}
			protected set {
				if (toggleAccountFollowCommand == value) {
					return;
				}

				toggleAccountFollowCommand = value;
				OnPropertyChanged (new PropertyChangedEventArgs ("ToggleAccountFollowCommand"));
			}
		}

		/// <summary>
		/// Loads the account and trophies by the account ID the page was opened with, then offers
		/// Follow or Unfollow as a toggle does.
		/// </summary>
		protected override async void LoadData()
		{
			try {
				// Parameter must hold a boxed int. The account must load before the trophies,
				// because the trophies request uses the account's ID.
				Account = await Account.GetAccount((int)Parameter);
				Trophies = await Account.GetTrophies(account.AccountID);

				// On another user's card exactly one flag is true: Following false shows Follow,
				// and Following true shows Unfollow. When Username matches Web.Instance.Username
				// both flags are false, so neither button appears on one's own card.
				FollowVisible = Web.Instance.Username != Account.Username && !Account.Following;
				UnfollowVisible = Web.Instance.Username != Account.Username && Account.Following;
			} catch (Exception ex) { ExceptionHandler.HandleException (ex); }
		}

		void loadTrophiesPage()
		{
			try {
				// Sends the account ID as an int, the type that
				// BaseballCardTrophiesViewModel.LoadData casts its Parameter to.
				Messages.RequestPageSend (this, typeof(BaseballCardTrophiesPage), account.AccountID);
			} catch (Exception ex) { ExceptionHandler.HandleException (ex); }
		}

		async void toggleAccountFollow()
		{
			try {
				// IsBusy is cleared both on success and in the catch, so a failed toggle does not
				// leave the page marked busy.
				IsBusy = true;
				// Stores the follow state the call returns rather than negating the old value, so
				// the card reflects what the result reports.
				Account.Following = await Account.ToggleAccountFollow (account.AccountID);

				// Applies the same rule as LoadData again, so the two buttons swap as soon as the
				// toggle completes.
				FollowVisible = Web.Instance.Username != Account.Username && !Account.Following;
				UnfollowVisible = Web.Instance.Username != Account.Username && Account.Following;

				IsBusy = false;
			} catch (Exception ex) { IsBusy = false; ExceptionHandler.HandleException (ex); }
		}
	}
}
