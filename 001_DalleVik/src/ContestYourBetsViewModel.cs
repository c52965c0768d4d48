/*
 * Lists the user's bets that involve friends, and opens a bet's detail page when one is picked.
 * LoadData fetches every bet in one request and refills Bets in place. It keeps only bets with at
 * least one friend participant and tags each result with style class names based on its outcome.
 * LoadMoreData and ReloadData both end in a full LoadData, since no paging is done.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;

namespace DalleVik
{
    public class ContestYourBetsViewModel : BaseViewModel
    {
        /// <summary>
        /// Initialised so LoadData can Clear and Add to it at once; ReloadData replaces the
        /// instance.
        /// </summary>
        private ObservableCollection<BetActivity> bets = new ObservableCollection<BetActivity> ();

        private BetActivity selectedBet;

        public ContestYourBetsViewModel ()
        {
        }

        public ObservableCollection<BetActivity> Bets
        {
            get
            {
                try
                {
                    return bets;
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
                    if (bets != value) 
                    {
                        bets = value;
                        OnPropertyChanged (new PropertyChangedEventArgs ("Bets"));
                        OnPropertyChanged (new PropertyChangedEventArgs ("Bets"));
                    }
                }
                catch (Exception e)
                {
                    ExceptionHandler.HandleException (e);
                }
            }
        }

        /// <summary>
        /// A change raises notifications and asks for BetDetailPage with the new bet's id.
        /// </summary>
        public BetActivity SelectedBet 
        {
            get 
            {
                try
                {
                    return selectedBet;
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
                    if (selectedBet != value) 
                    {
                        OnPropertyChanged (new PropertyChangedEventArgs ("SelectedBet"));
                        Messages.RequestPageSend (this, typeof(BetDetailPage), value.BetId);
                    }
                }
                catch (Exception e)
                {
                    ExceptionHandler.HandleException (e);
                    return;
                }
                OnPropertyChanged (new PropertyChangedEventArgs ("SelectedBet"));
            }
        }

        protected override async void LoadData ()
        {
            try
            {
                // The request completes before Bets is touched, so a failed request leaves the
                // current list in place.
                List<BetActivity> allBets = await BetActivity.GetAllBets ();

                // The request has no pages, so the list is filled afresh each time.
                Bets.Clear ();

                // Bets with no friend participants are left out entirely.
                var filteredBets = allBets.Where (bet => bet.BetFriendParticipants.Count > 0).ToList ();

                if (filteredBets.Count > 0)
                {
                    foreach (BetActivity betActivity in filteredBets)
                    {
                        foreach (BetResult betResult in betActivity.Results)
                        {
                            // Only "Lose" gets the negative class; "Win" and any other value share
                            // the zero class.
                            betResult.ResultClass = betResult.Result == "Win" ? "bigText profitTextZero" : betResult.Result == "Lose" ? "bigText profitTextNegative" : "bigText profitTextZero";
                        }

                        Bets.Add (betActivity);
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException (e);
            }
        }

        /// <summary>
        /// Sets the loading message and reruns the full LoadData. That clears and refills Bets
        /// rather than appending, so the list does not grow.
        /// </summary>
        protected override async void LoadMoreData ()
        {
            try
            {
                if (IsBusy)
                {
                    return;
                }

                LoadingMessage = "Fetching more bets...";

                LoadData ();
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException (e);
            }
        }

        protected override async void ReloadData ()
        {
            try
            {
                // An empty collection is swapped in first, so the old bets are gone while the
                // reload runs.
                Bets = new ObservableCollection<BetActivity> ();

                LoadData ();
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException (e);
            }
        }
    }
}
