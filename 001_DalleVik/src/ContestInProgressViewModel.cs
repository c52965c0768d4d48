using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace DalleVik
{
	/// <summary>Contest in-progress view model.</summary>
	public class ContestInProgressViewModel : BaseViewModel
	{
		/// <summary>Instantiates a new <see cref="ContestInProgressViewModel"/> instance.</summary>
		public ContestInProgressViewModel()
		{
			// Any exception while building the commands goes to the shared handler, so the view
			// model is still created with whichever commands were assigned before the failure.
			try
			{ 
				// Initialize commands
				ViewPrizesCommand = new Command(ViewPrizes);
				UnregisterCommand = new Command(Unregister);
				// The command parameter arrives as a string and is passed on as the sport to
				// filter the games page by.
				ContestGamesCommand = new Command<string>(sport => ContestGames(sport));
				ContestLeaderboardCommand = new Command(ContestLeaderboard);
				ContestYourBetsCommand = new Command(ContestYourBets);
				ContestFavoritesCommand = new Command(ContestFavorites);
			}
			catch (Exception e) { ExceptionHandler.HandleException(e); }
		}

		#region Properties (Commands)
		/// <summary>Gets the value of the <see cref="ICommand"/> that is executed when the view prizes button is tapped.</summary>
		public ICommand ViewPrizesCommand
		{
			get { return viewPrizesCommand; }
			// The setter is protected so commands are replaced only from here or a subclass, and
			// re-assigning the same instance raises no change notification.
			protected set
			{
				// Verify a change has occurred
				if (viewPrizesCommand == value) { return; }

				// Assign value and notify property changed
				this.viewPrizesCommand = value;
				OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("ViewPrizesCommand"));
			}
		}

		/// <summary>Gets the value of the <see cref="ICommand"/> that is executed when the unregister button is tapped.</summary>
		public ICommand UnregisterCommand
		{
			get { return unregisterCommand; }
			protected set
			{
				// Verify a change has occurred
				if (unregisterCommand == value) { return; }

				// Assign value and notify property changed
				this.unregisterCommand = value;
				OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("UnregisterCommand"));
			}
		}
		/// <summary>Gets the value of the <see cref="ICommand"/> that is executed when the contest games button is tapped.</summary>
		public ICommand ContestGamesCommand
		{
			get { return contestGamesCommand; }
			protected set
			{
				// Verify a change has occurred
				if (contestGamesCommand == value) { return; }

				// Assign value and notify property changed
				this.contestGamesCommand = value;
				OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("ContestGamesCommand"));
			}
		}
		/// <summary>Gets the value of the <see cref="ICommand" /> that is executed when the contest leaderboard button is tapped.</summary>
		public ICommand ContestLeaderboardCommand
		{
			get { return contestLeaderboardCommand; }
			protected set
			{
				// Verify a change has occurred
				if (contestLeaderboardCommand == value) { return; }

				// Assign value and notify property changed
				this.contestLeaderboardCommand = value;
				OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("ContestLeaderboardCommand"));
			}
		}
		/// <summary>Gets the value of the <see cref="ICommand" /> that is executed when the contest your bets button is tapped.</summary>
		public ICommand ContestYourBetsCommand
		{
			get { return contestYourBetsCommand; }
			protected set
			{
				// Verify a change has occurred
				if (contestYourBetsCommand == value) { return; }

				// Assign value and notify property changed
				this.contestYourBetsCommand = value;
				OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("ContestYourBetsCommand"));
			}
		}
		/// <summary>Gets the value of the <see cref="ICommand" /> that is executed when the contest favorites button is tapped.</summary>
		public ICommand ContestFavoritesCommand
		{
			get { return contestFavoritesCommand; }
			protected set
			{
				// Verify a change has occurred
				if (contestFavoritesCommand == value) { return; }

				// Assign value and notify property changed
				this.contestFavoritesCommand = value;
				OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("ContestFavoritesCommand"));
			}
		}
		#endregion

		#region Properties (Settable)
		/// <summary>Gets the contest.</summary>
		public Contest Contest
		{
			get
			{
				// Reading the field cannot throw, so this getter returns the field every time and
				// the null return after the catch is never reached.
				try { return contest; }
				catch (Exception e) { ExceptionHandler.HandleException(e); }
				return null;
			}
			set
			{
				try 
				{
					// Verify a change has occurred
					if (contest == value) { return; }

					// Assign value and notify property changed
					contest = value;
					// ShowSportFilters is computed from Contest and has no setter of its own, so
					// it is announced here whenever the contest changes.
					OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("ShowSportFilters"));
					OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("Contest"));
					OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("Contest"));
				}
				catch (Exception e) { ExceptionHandler.HandleException(e); }
			}
		}
		#endregion

		#region Properties (Gettable)
		/// <summary>Gets a value indicating whether sport filters should be displayed.</summary>
		public bool ShowSportFilters
		{
			// With no contest yet the filters are shown, and a contest with a SportId hides them,
			// as it already covers one sport.
			get { return Contest != null ? !Contest.SportId.HasValue : true; }
		}
		#endregion

		#region Load data
		/// <summary>
		/// Loads the contest from the id the page is opened with; the commands use it.
		/// </summary>
		protected async override void LoadData()
		{
			try { Contest = await DalleVik.Contest.GetContest((int)Parameter); }
			catch (Exception e) { ExceptionHandler.HandleException(e); }
		}
		#endregion

		#region Methods (Event Handlers)
		/// <summary>Invoked when the view prizes button is tapped.</summary>
		private void ViewPrizes()
		{
			// The contest id is the page parameter the prizes view model casts back to int, so
			// Contest must be set before this runs.
			try { Messages.RequestPageSend(this, typeof(ContestPrizesPage), Contest.ContestId); }
			catch (Exception e) { ExceptionHandler.HandleException(e); }
		}


		/// <summary>Invoked when the unregister button is tapped.</summary>
		private async void Unregister()
		{
			// This is async void, so the caller cannot await it and any exception is reported only
			// through the handler below.
			try
			{ 
				// Confirm
				if (await DisplayAlert("Confirm", string.Format("Are you sure you want to unregister from the {1} contest? {0:c} will be refunded to your account.", Contest.EntryFee, Contest.Name), "OK", "Cancel"))
				{ 
					// Unregister
					var result = await DalleVik.Contest.Unregister(Contest.ContestId);
					// The page is popped first so CurrentPage is the page underneath, which then
					// reloads to show that the contest was left.
					await NavigationPage.PopAsync();
					(NavigationPage.CurrentPage as BaseContentPage).LoadData();
					// The server's result text is shown after the reload has started, whatever the
					// unregister call returned.
					await ShowMessage("Result", result);
				}
			}
			catch (Exception e) { ExceptionHandler.HandleException(e); }
		}


		/// <summary>Invoked when the contest games button is tapped.</summary>
		private void ContestGames(string sport)
		{
			// Games and favourites open the same page and differ only in the arguments passed.
			try { Messages.RequestPageSend(this, typeof(ContestGamesPage), new ContestGamesViewModelArguments() { Sport = sport }); }
			catch (Exception e) { ExceptionHandler.HandleException(e); }
		}


		/// <summary>Invoked when the contest leaderboard button is tapped.</summary>
		private void ContestLeaderboard()
		{
			// No contest id is passed; the leaderboard page gets only its type.
			try { Messages.RequestPageSend(this, typeof(ContestLeaderboardPage)); }
			catch (Exception e) { ExceptionHandler.HandleException(e); }
		} 
		
		
		/// <summary>Invoked when the contest your bets button is tapped.</summary>
		private void ContestYourBets()
		{
			try { Messages.RequestPageSend(this, typeof(ContestYourBetsPage)); }
			catch (Exception e) { ExceptionHandler.HandleException(e); }
		}
		/// <summary>Invoked when the contest favorites button is tapped.</summary>
		private void ContestFavorites()
		{
			// Favourites reuse the games page with Favorites set and no sport.
			try { Messages.RequestPageSend(this, typeof(ContestGamesPage), new ContestGamesViewModelArguments() { Favorites = true }); }
			catch (Exception e) { ExceptionHandler.HandleException(e); }
		}
		#endregion

		#region Fields
		/// <summary>Backing store for <see cref="ViewPrizesCommand"/> property.</summary>
		ICommand viewPrizesCommand;

		/// <summary>Backing store for <see cref="UnregisterCommand"/> property.</summary>
		ICommand unregisterCommand;

		/// <summary>Backing store for <see cref="ContestGamesCommand"/> property.</summary>
		ICommand contestGamesCommand;
		/// <summary>Backing store for <see cref="ContestLeaderboardCommand" /> property.</summary>
		ICommand contestLeaderboardCommand;
		/// <summary>Backing store for <see cref="ContestYourBetsCommand" /> property.</summary>
		ICommand contestYourBetsCommand;
		/// <summary>Backing store for <see cref="ContestFavoritesCommand" /> property.</summary>
		ICommand contestFavoritesCommand;

		/// <summary>Backing store for <see cref="Contest" /> property.</summary>
		Contest contest;
		#endregion
	}
}
