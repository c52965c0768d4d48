/*
 * Pages through the user's free-play bets, 50 at a time, into an observable list and requests a
 * detail page when a bet is selected. LoadData fetches from an offset equal to the number of bets
 * already held. It copies the current list with the new bets appended and replaces Bets, so
 * bindings see one property change. ReloadData empties the list first, so the next fetch starts at
 * offset zero. A null response shows an error toast and leaves the list unchanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Toasts.Forms.Plugin.Abstractions;

namespace DalleVik
{
	public class FreePlayYourBetsViewModel:BaseViewModel
	{
		private BetActivity selectedBet;
		private ObservableCollection<BetActivity> bets = new ObservableCollection<BetActivity>();

		public FreePlayYourBetsViewModel()
		{}

		public ObservableCollection<BetActivity> Bets
		{
			get
			{
				try{
					return bets;
				}catch(Exception ex) {
					ExceptionHandler.HandleException(ex);
				}
				return null;
			}
			set
			{
				try{
					if (bets != value)
					{
						bets = value;
						OnPropertyChanged(new PropertyChangedEventArgs("Bets"));
						OnPropertyChanged(new PropertyChangedEventArgs("Bets"));
					}
				}catch(Exception ex) {
					ExceptionHandler.HandleException(ex);
				}
			}
		}

		public BetActivity SelectedBet
		{
			get{ 
				try{
					return selectedBet; 
				}catch(Exception ex) {
					ExceptionHandler.HandleException(ex);
				}
				return null;
			}
			set{ 
				try{
					if(selectedBet != value){
						OnPropertyChanged(new PropertyChangedEventArgs("SelectedBet"));
						// The chosen bet's id travels with the request for BetDetailPage.
						Messages.RequestPageSend(this, typeof(BetDetailPage), value.BetId);
					}
				}catch(Exception ex) {
					ExceptionHandler.HandleException(ex);
					return;
				}
				OnPropertyChanged(new PropertyChangedEventArgs("SelectedBet"));
			}
		}

		protected async override void LoadData()
		{
			try{
				// Fetches the page after the bets already shown.
				List<BetActivity> response = await BetActivity.GetAllBets(50, Bets.Count);
				if(response == null)
				{
					await ShowMessage("Error", Config.GetErrorMessage("bets_failed_to_load"), ToastNotificationType.Error, TimeSpan.FromMilliseconds(4000));
					return;
				}else{
					// Example: with 50 bets held, the request asks for offset 50; if 50 more come
					// back, Bets is replaced by a 100-item collection holding the old bets first.
					var newBets = new ObservableCollection<BetActivity>(Bets);
					foreach (var b in response)
					{
						newBets.Add(b);
					}
					Bets = newBets;
				}
			}catch(Exception ex) {
				ExceptionHandler.HandleException(ex);
			}
		}

		protected async override void LoadMoreData()
		{
			try{
				// While the base view model reports busy, no further page is requested.
				if (IsBusy){
					return;
				}
				LoadingMessage = "Fetching more bets...";
				LoadData();
			}catch(Exception ex) {
				ExceptionHandler.HandleException(ex);
			}
		}

		protected async override void ReloadData()
		{
			try{
				// Emptying the list first makes LoadData's offset zero, so the fetch restarts from
				// the first bet.
				Bets = new ObservableCollection<BetActivity>();

				LoadData();
			}catch(Exception ex) {
				ExceptionHandler.HandleException(ex);
			}
		}
	}
}
