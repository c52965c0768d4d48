using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace DalleVik
{
	/// <summary>
	/// Backs the store page: lists the items the account's level allows and buys the one the user
	/// selects.
	/// </summary>
	public class StoreViewModel : BaseViewModel
	{
		ObservableCollection<StoreItem> storeItems = new ObservableCollection<StoreItem> ();
		StoreItem selectedStoreItem;
		Account account;

		public StoreViewModel()
		{
		}

		public ObservableCollection<StoreItem> StoreItems 
		{
			get
			{ 
				try {
					return storeItems;
				} catch (Exception ex) {
					ExceptionHandler.HandleException (ex);
					return null;
				}
			}
			set 
			{
				try {
					if (storeItems != value) {
						storeItems = value;       
						OnPropertyChanged (new PropertyChangedEventArgs ("StoreItems"));
						OnPropertyChanged (new PropertyChangedEventArgs ("StoreItem"));
					}
				} catch (Exception ex) {
					ExceptionHandler.HandleException (ex);
				}
			}
		}

		public StoreItem SelectedStoreItem 
		{
			get 
			{
				try {
					return selectedStoreItem;
				} catch (Exception ex) {
					ExceptionHandler.HandleException (ex);
					return null;
				}
			}
			set 
			{
				try {
					// Picking an item starts a purchase straight away; PurchaseItem sets this back
					// to null afterwards, and the null check stops that reset from starting
					// another purchase.
					if (selectedStoreItem != value) {
						selectedStoreItem = value;
						OnPropertyChanged (new PropertyChangedEventArgs ("SelectedStoreItem"));
						OnPropertyChanged (new PropertyChangedEventArgs ("SelectedStoreItem"));

						if (value != null) {
							PurchaseItem (selectedStoreItem);
						}
					}
				} catch (Exception ex) {
					ExceptionHandler.HandleException (ex);
				}               
			}
		}

		/// <summary>
		/// Replaces the items shown with the store's current list.
		/// </summary>
		protected override async void LoadData ()
		{
			try {
				account = await Account.GetAccount ();

				if (account != null) {
					List<StoreItem> items = await StoreItem.GetStoreItems ();

					if (items == null) {
						return;
					}

					// The whole list comes at once, so it replaces what is shown.
					StoreItems.Clear ();

					foreach (StoreItem si in items) {
						// An item shows when it has no level (0) or its level id is at most the
						// account's level id; for example, level 2 sees levels 0, 1 and 2.
						if (si.AccountLevelId == 0 || si.AccountLevelId <= account.AccountLevelID) {
							StoreItems.Add (si);
						}
					}
				}    
			} catch (Exception ex) {
				ExceptionHandler.HandleException (ex);
			}
		}

		protected override async void LoadMoreData()
		{
			try {
				LoadingMessage = "Fetching more items...";
				LoadData ();
			} catch (Exception ex) {
				ExceptionHandler.HandleException (ex);
			}
		}

		protected override async void ReloadData ()
		{
			try {
				// A new collection replaces the old one so the refresh starts empty and the page
				// is notified.
				StoreItems = new ObservableCollection<StoreItem> ();
				LoadData ();
			} catch (Exception ex) {
				ExceptionHandler.HandleException (ex);
			}
		}

		async void PurchaseItem(StoreItem storeItem)
		{
			try
			{
				if (await DisplayAlert("Confirm transaction", "Are you sure you want to purchase "+storeItem.Name+" for "
					+storeItem.Price+" points?", "OK", "Cancel"))
				{
					string message = await StoreItem.PurchaseItem (storeItem.StoreItemId);

					// Success is judged only by whether the text contains "error", in any case.
					if (message.ToLower ().Contains ("error")) {
						await DisplayAlert ("Purchase failed", message, null, "OK");
					} else 
					{
						// The account is fetched again: its point balance is already the one
						// after the checkout.
						Account account = await Account.GetAccount ();

						if (account != null) {
							account.Points = account.PointBalance;
							// Whatever shows the account hears of the new balance.
							Messages.AccountUpdatedSend (this, account);
				
							await DisplayAlert ("Purchase successful", message + "\n\nYour new point balance is: " + account.Points + ". View store events on your account page.", null, "OK");
						}
					}
				}

				// Runs whether the user confirmed or cancelled, so the same item can be picked
				// again.
				SelectedStoreItem = null;
			}
			catch(Exception ex)
			{
				ExceptionHandler.HandleException (ex);
			}
		}
	}
}
