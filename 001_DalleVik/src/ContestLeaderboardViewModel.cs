/*
 * Shows either the friends or the global leaderboard, and opens a player's card when a row is
 * picked. LoadData starts the global board, and the two commands switch boards through the same
 * private loaders. Each loader sets IsGlobalLeaderboard before its request and applies the result
 * only if that flag still matches afterwards, so a late response for a board the user has left is
 * dropped. The loaders set and clear IsBusy themselves; only LoadData checks it first.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using System.Diagnostics;
using System.ComponentModel;

namespace DalleVik
{
    public class ContestLeaderboardViewModel : BaseViewModel
    {
        /// <summary>
        /// The board currently chosen. The loaders set it before their requests and read it
        /// afterwards, and it is also exposed for the view.
        /// </summary>
        [DebuggerBrowsable (DebuggerBrowsableState.Never)]
        private bool isGlobalLeaderboard;

        /// <summary>
        /// Replaced whole by whichever loader's result is kept.
        /// </summary>
        [DebuggerBrowsable (DebuggerBrowsableState.Never)]
        private Leaderboard leaderBoardItems;

        [DebuggerBrowsable (DebuggerBrowsableState.Never)]
        private ICommand loadFriendsLeaderboardCommand;

        [DebuggerBrowsable (DebuggerBrowsableState.Never)]
        private ICommand loadGlobalLeaderboardCommand;

        private Leader selectedLeaderboardItem;

        /// <summary>
        /// Both commands run the loaders directly, without the IsBusy check that LoadData makes, so
        /// a switch can start while another request is in flight.
        /// </summary>
        public ContestLeaderboardViewModel ()
        {
            try
            {
                LoadFriendsLeaderboardCommand = new Command (loadFriendsLeaderboard);
                LoadGlobalLeaderboardCommand = new Command (loadGlobalLeaderboard);
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException (e);
            }
        }

        public bool IsGlobalLeaderboard
        {
            get
            {
                return isGlobalLeaderboard;
            }

            set
            {
                if (isGlobalLeaderboard != value)
                {
                    isGlobalLeaderboard = value;
                    OnPropertyChanged (new PropertyChangedEventArgs ("IsGlobalLeaderboard"));
                }
            }
        }

        public Leaderboard LeaderboardItems
        {
            get
            {
                return leaderBoardItems;
            }

            set
            {
                if (leaderBoardItems != value)
                {
                    leaderBoardItems = value;
                    OnPropertyChanged (new PropertyChangedEventArgs ("LeaderboardItems"));
                }
            }
        }

        /// <summary>
        /// A change raises notifications and asks for BaseballCardPage with the leader's account
        /// id; a null value requests no page.
        /// </summary>
        public Leader SelectedLeaderboardItem
        {
            get
            {
                try
                {
                    return selectedLeaderboardItem;
                }
                catch (Exception e)
                {
                    ExceptionHandler.HandleException (e);
                }
                return null;
            }
            set
            {
                try
                {
                    if (selectedLeaderboardItem != value)
                    {
                        OnPropertyChanged (new PropertyChangedEventArgs ("SelectedLeaderboardItem"));

                        if (value != null)
                        {
                            Messages.RequestPageSend (this, typeof(BaseballCardPage), value.AccountId);
                        }
                    }
                }
                catch (Exception e)
                {
                    ExceptionHandler.HandleException (e);
                    return;
                }

                OnPropertyChanged (new PropertyChangedEventArgs ("SelectedLeaderboardItem"));
            }
        }

        public ICommand LoadFriendsLeaderboardCommand
        {
            get
            {
                return loadFriendsLeaderboardCommand;
            }

            protected set
            {
                if (loadFriendsLeaderboardCommand != value)
                {
                    loadFriendsLeaderboardCommand = value;
                    OnPropertyChanged (new PropertyChangedEventArgs ("LoadFriendsLeaderboardCommand"));
                }
            }
        }

        public ICommand LoadGlobalLeaderboardCommand
        {
            get
            {
                return loadGlobalLeaderboardCommand;
            }

            protected set
            {
                if (loadGlobalLeaderboardCommand != value)
                {
                    loadGlobalLeaderboardCommand = value;
                    OnPropertyChanged (new PropertyChangedEventArgs ("LoadGlobalLeaderboardCommand"));
                }
            }
        }

        /// <summary>
        /// Loads the global board by default. The finally block clears IsRefreshing as soon as the
        /// request starts, not when it ends.
        /// </summary>
        protected async override void LoadData ()
        {
            try
            {
                if (IsBusy)
                {
                    return;
                }

                try
                {
                    IsBusy = true;
                    // This call is not awaited; loadGlobalLeaderboard clears IsBusy itself once
                    // the request finishes.
                    loadGlobalLeaderboard ();
                }
                finally
                {
                    IsRefreshing = false;
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException (e);
            }

            return;
        }

        /// <summary>
        /// Marks the view as not global before the fetch, so the toggle state flips even if the
        /// request fails. The rows are shown only if the friends board is still the one chosen.
        /// </summary>
        private async void loadFriendsLeaderboard ()
        {
            try
            {
                IsBusy = true;
                IsGlobalLeaderboard = false;
                var items = await Leaderboard.GetFriendsLeaderboard ();
                if (!IsGlobalLeaderboard)
                    LeaderboardItems = items;
                IsBusy = false;
            }
            catch (Exception e)
            {
                IsBusy = false;
                ExceptionHandler.HandleException (e);
            }
        }

        /// <summary>
        /// Mirrors loadFriendsLeaderboard: it flags the global board first and shows the rows only
        /// if no switch to friends happened during the await. For example, tap global and then
        /// friends, and the late global reply is discarded. IsBusy is cleared on both the success
        /// and failure paths.
        /// </summary>
        private async void loadGlobalLeaderboard ()
        {
            try
            {
                IsBusy = true;
                IsGlobalLeaderboard = true;
                var items = await Leaderboard.GetGlobalLeaderboard ();
                if (IsGlobalLeaderboard)
                    LeaderboardItems = items;
                IsBusy = false;
            }
            catch (Exception e)
            {
                IsBusy = false;
                ExceptionHandler.HandleException (e);
            }
        }
    }
}
