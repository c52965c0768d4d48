/*
 * Loads one match by the id in Parameter and offers a command that opens the bets page for that
 * match. LoadData fills MatchItem. loadMatchBetsPage sends MatchItem.MatchId in a page request
 * through Messages, so the command relies on the load having finished.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using Xamarin.Forms;
using Toasts.Forms.Plugin.Abstractions;

namespace DalleVik
{
    public class FreePlayMatchSummaryViewModel : BaseViewModel
    {
        private Match matchItem;
        private ICommand loadMatchBetsPageCommand;

        public FreePlayMatchSummaryViewModel()
        {
            try
            {
                LoadMatchBetsPageCommand = new Command(loadMatchBetsPage);
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }

        public Match MatchItem
        {
            get { return matchItem; }
            set
            {
                if (matchItem == value)
                    return;

                matchItem = value;
                OnPropertyChanged(new PropertyChangedEventArgs("MatchItem"));
            }
        }

        public ICommand LoadMatchBetsPageCommand
        {
            get { return loadMatchBetsPageCommand; }
            protected set
            {
                if (loadMatchBetsPageCommand == value)
                    return;

                loadMatchBetsPageCommand = value;
                OnPropertyChanged(new PropertyChangedEventArgs("LoadMatchBetsPageCommand"));
            }
        }


        /// <summary>
        /// IsBusy is cleared in the finally block, so a failed fetch, or a Parameter that is not a
        /// boxed int, does not leave the view busy. Errors go to ExceptionHandler.
        /// </summary>
        protected async override void LoadData()
        {
            try
            {
                IsBusy = true;
                MatchItem = await Match.GetMatch((int)Parameter);
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private void loadMatchBetsPage()
        {
            try
            {
                // If MatchItem is still null, reading MatchId throws and the catch reports it. The
                // id sent is the int that FreePlayMatchBetsViewModel.LoadData expects to find in
                // its Parameter.
                Messages.RequestPageSend(this, typeof(FreePlayMatchBetsPage), MatchItem.MatchId);
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }
    }
}
