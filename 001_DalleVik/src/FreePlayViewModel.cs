/*
 * Backs the free-play hub: each command asks Messages.RequestPageSend to open one free-play page,
 * and LoadData shows how many bets are active. The games and favorites commands both open
 * FreePlayGamesPage, with FreePlayGamesViewModelArguments carrying either the sport from the
 * command parameter or Favorites = true. ShowPendingBets is derived from PendingBets, so the
 * PendingBets setter raises change events for both.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace DalleVik
{
    public class FreePlayViewModel : BaseViewModel
    {
        #region Fields 

        /// <summary>
        /// Each command is created once in the constructor; the setters are protected and raise a
        /// change event only when the instance changes.
        /// </summary>
        ICommand freePlayGamesCommand;
        ICommand freePlayLeaderboardCommand;
        ICommand freePlayHallofFameCommand;
        ICommand freePlayYourBetsCommand;
        ICommand freePlayActivityCommand;
        ICommand freePlayFavoritesCommand;

        /// <summary>
        /// Number of active bets from the last successful load; 0 until a load returns a non-null
        /// list.
        /// </summary>
        int pendingBets;

        #endregion

        #region Constructors

        public FreePlayViewModel()
        {
            try
            {
                // Command<string> passes the command parameter through as the sport; a null sport
                // ends up as the games page's default, soccer.
                FreePlayGamesCommand = new Command<string>((sport) => { FreePlayGames(sport); });
                FreePlayLeaderboardCommand = new Command(FreePlayLeaderboard);
                FreePlayHallofFameCommand = new Command(FreePlayHallofFame);
                FreePlayYourBetsCommand = new Command(FreePlayYourBets);
                FreePlayActivityCommand = new Command(FreePlayActivity);
                FreePlayFavoritesCommand = new Command(FreePlayFavorites);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        #endregion

        #region Properties

        public ICommand FreePlayGamesCommand
        {
            get { return freePlayGamesCommand; }
            protected set
            {
                if (freePlayGamesCommand == value) return;
                freePlayGamesCommand = value;
                OnPropertyChanged(new PropertyChangedEventArgs("FreePlayGamesCommand"));
            }
        }

        public ICommand FreePlayLeaderboardCommand
        {
            get { return freePlayLeaderboardCommand; }
            protected set
            {
                if (freePlayLeaderboardCommand == value) return;
                freePlayLeaderboardCommand = value;
                OnPropertyChanged(new PropertyChangedEventArgs("FreePlayLeaderboardCommand"));
            }
        }

        public ICommand FreePlayHallofFameCommand
        {
            get { return freePlayHallofFameCommand; }
            protected set
            {
                if (freePlayHallofFameCommand == value) return;
                freePlayHallofFameCommand = value;
                OnPropertyChanged(new PropertyChangedEventArgs("FreePlayHallofFameCommand"));
            }
        }

        public ICommand FreePlayYourBetsCommand
        {
            get { return freePlayYourBetsCommand; }
            protected set
            {
                if (freePlayYourBetsCommand == value) return;
                freePlayYourBetsCommand = value;
                OnPropertyChanged(new PropertyChangedEventArgs("FreePlayYourBetsCommand"));
            }
        }

        public ICommand FreePlayActivityCommand
        {
            get { return freePlayActivityCommand; }
            protected set
            {
                if (freePlayActivityCommand == value) return;
                freePlayActivityCommand = value;
                OnPropertyChanged(new PropertyChangedEventArgs("FreePlayActivityCommand"));
            }
        }

        public ICommand FreePlayFavoritesCommand
        {
            get { return freePlayFavoritesCommand; }
            protected set
            {
                if (freePlayFavoritesCommand == value) return;
                freePlayFavoritesCommand = value;
                OnPropertyChanged(new PropertyChangedEventArgs("FreePlayFavoritesCommand"));
            }
        }

        public int PendingBets
        {
            get
            {
                try
                {
                    return pendingBets;
                }
                catch (Exception ex)
                {
                    ExceptionHandler.HandleException(ex);
                }
                return 0;
            }
            set
            {
                try
                {
                    // ShowPendingBets has no setter and is computed on read, so a change to the
                    // count must also announce it for the badge binding to update.
                    if (pendingBets != value)
                    {
                        pendingBets = value;
                        OnPropertyChanged(new PropertyChangedEventArgs("ShowPendingBets"));
                        OnPropertyChanged(new PropertyChangedEventArgs("PendingBets"));
                        OnPropertyChanged(new PropertyChangedEventArgs("PendingBets"));
                        OnPropertyChanged(new PropertyChangedEventArgs("ShowPendingBets"));
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.HandleException(ex);
                }
            }
        }

        public bool ShowPendingBets
        {
            get
            {
                try
                {
                    // Reads through PendingBets: for example, 3 active bets gives true and 0 gives
                    // false.
                    return PendingBets > 0;
                }
                catch (Exception ex)
                {
                    ExceptionHandler.HandleException(ex);
                }
                return false;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Asks for the active bets and copies their count into PendingBets, then sends the
        /// ContestSwitched message. It runs only if nothing before it throws.
        /// </summary>
        protected async override void LoadData()
        {
            try
            {
                // Called with null before the bets are fetched.
                Contest.SetContestMode(null);

                var activeBets = await Bet.GetActiveBets();
                // A null result leaves the previous count, and the badge, as they were.
                if (activeBets != null)
                    PendingBets = activeBets.Count;

                // Sent whether or not the count changed.
                Messages.ContestSwitchedSend(this);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        void FreePlayGames(string sport)
        {
            try
            {
                // The sport is the only argument set, so Favorites stays null on the games page.
                Messages.RequestPageSend(this, typeof(FreePlayGamesPage), new FreePlayGamesViewModelArguments { Sport = sport });
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        void FreePlayLeaderboard()
        {
            try
            {
                // The leaderboard, hall of fame, your bets and activity pages are opened with a
                // null parameter.
                Messages.RequestPageSend(this, typeof(FreePlayLeaderboardPage), null);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        void FreePlayHallofFame()
        {
            try
            {
                Messages.RequestPageSend(this, typeof(FreePlayHallofFamePage), null);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        void FreePlayYourBets()
        {
            try
            {
                Messages.RequestPageSend(this, typeof(FreePlayYourBetsPage), null);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        void FreePlayActivity()
        {
            try
            {
                Messages.RequestPageSend(this, typeof(FreePlayActivityPage), null);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        void FreePlayFavorites()
        {
            try
            {
                // Sport is left null, so the games view model fetches "soccer" matches with
                // favorites set to true.
                Messages.RequestPageSend(this, typeof(FreePlayGamesPage), new FreePlayGamesViewModelArguments { Favorites = true });
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        #endregion
    }
}
