/*
 * Backs the modal page that lists one account's trophies. LoadData takes the account ID passed in
 * as Parameter, fetches the account and then its trophies, and publishes each through a property
 * that raises PropertyChanged for the bound view. IsBusy is set for the duration of the load.
 * CancelCommand closes the modal, and exceptions in each step are routed to ExceptionHandler.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace DalleVik
{
	public class BaseballCardTrophiesViewModel : BaseViewModel
	{
		Account account = null;
		/// <summary>
		/// Starts as an empty AccountTrophies, so bindings see an object rather than null before
		/// LoadData replaces it.
		/// </summary>
		AccountTrophies trophies = new AccountTrophies ();

		public BaseballCardTrophiesViewModel ()
		{
			try {
				CancelCommand = new Command (Cancel);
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
					// Only a different value replaces the field and notifies the view; assigning
					// the current account again does nothing.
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

		public Trophy SelectedTrophy {
			get { return null; }
			set {
				if (SelectedTrophy == value)
					return;
				OnPropertyChanged (new PropertyChangedEventArgs ("SelectedTrophy"));
			}
		}

		ICommand cancelCommand;
		public ICommand CancelCommand { 
			get {
				return cancelCommand;
			}
			protected set {
				if (cancelCommand == value) {
					return;
				}

				cancelCommand = value;
				OnPropertyChanged (new PropertyChangedEventArgs ("CancelCommand"));
			}
		}

		/// <summary>
		/// Runs when CancelCommand, created in the constructor, is executed, and closes this page
		/// through PopModal.
		/// </summary>
		async void Cancel()
		{
			try {
				this.PopModal ();
			} catch (Exception ex) { ExceptionHandler.HandleException (ex); }
		}

		/// <summary>
		/// Loads by the account ID the page was opened with; a failed request also clears IsBusy.
		/// </summary>
		protected override async void LoadData()
		{
			try {
				IsBusy = true;
				// Parameter must hold a boxed int. Any other value fails the cast, and the catch
				// handles the failure.
				Account = await Account.GetAccount((int)Parameter);
				// Has to wait for the account, because the trophies request uses the ID of the
				// account just stored in the field.
				Trophies = await Account.GetTrophies(account.AccountID);
				IsBusy = false;
			} catch (Exception ex) { IsBusy = false; ExceptionHandler.HandleException (ex); }
		}

		async void loadAccount (int accountID)
		{
			try {
				IsBusy = true;
				IsBusy = false;
			} catch (Exception ex) { ExceptionHandler.HandleException (ex); }
		}

		async void loadTrophies (int accountID)
		{
			try {
				IsBusy = true;
				IsBusy = false;
			} catch (Exception ex) { ExceptionHandler.HandleException (ex); }
		}
	}
}
