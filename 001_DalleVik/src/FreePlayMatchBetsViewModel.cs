/*
 * Loads the bets for one match into a bindable list, with a NoRecords flag for an empty result.
 * LoadData reads the match id from Parameter and starts loadBets without awaiting it. IsBusy is
 * set in LoadData and cleared by loadBets when the request finishes or fails. IsRefreshing is
 * cleared as soon as the load has been started.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms;
using Toasts.Forms.Plugin.Abstractions;

namespace DalleVik
{
    public class FreePlayMatchBetsViewModel : BaseViewModel
    {
        private IList<MatchBet> matchBetItems;
        private bool noRecords;

        public FreePlayMatchBetsViewModel()
        {

        }

        public IList<MatchBet> MatchBetItems
        {
            get { return matchBetItems; }
            set
            {
                if (matchBetItems == value)
                    return;

                matchBetItems = value;
                OnPropertyChanged(new PropertyChangedEventArgs("MatchBetItems"));
            }
        }

        public MatchBet SelectedItem
        {
            // The getter always returns null and the setter stores nothing. Any non-null selection
            // raises a change notification, and a bound view that re-reads the property gets null
            // back. A null assignment is ignored.
            get { return null; }
            set
            {
                if (SelectedItem == value)
                    return;
                OnPropertyChanged(new PropertyChangedEventArgs("SelectedItem"));
            }
        }

        public bool NoRecords
        {
            get { return noRecords; }
            set
            {
                if (noRecords == value)
                    return;

                noRecords = value;
                OnPropertyChanged(new PropertyChangedEventArgs("NoRecords"));
            }
        }

        protected async override void LoadData()
        {
            try
            {
                // This guards against overlapping loads. While an earlier loadBets request is
                // running, IsBusy stays true and this call does nothing.
                if (IsBusy)
                    return;

                try
                {
                    IsBusy = true;

                    // Parameter must hold a boxed int. Anything else throws here, and the outer
                    // catch reports it after the finally block has cleared IsRefreshing.
                    int matchId = (int)Parameter;
                    // loadBets clears IsBusy once its request is done.
                    loadBets(matchId);
                }
                finally
                {
                    IsRefreshing = false;
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }

        private async void loadBets(int matchId)
        {
            try
            {
                IsBusy = true;
                MatchBetItems = await Match.GetMatchBets(matchId);
                // A null result and an empty list both count as no records.
                NoRecords = MatchBetItems == null || MatchBetItems.Count == 0;
                IsBusy = false;
            }
            catch (Exception e)
            {
                IsBusy = false;
                ExceptionHandler.HandleException(e);
            }
        }
    }
}
