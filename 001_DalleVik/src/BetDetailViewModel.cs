/*
 * Holds one bet for a detail page. LoadData fetches the bet by the id passed as the page parameter
 * and assigns it through the Bet property, which raises change notifications so bound views
 * refresh. Selecting a match asks, through Messages, for the match summary page with that match's
 * id. Exceptions in every accessor and in loading go to ExceptionHandler instead of propagating.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace DalleVik
{
    public class BetDetailViewModel : BaseViewModel
    {
		private Bet bet;
		public Bet Bet
		{
			get {
				try
				{
					return bet;
				}
				catch (Exception exception)
				{
					ExceptionHandler.HandleException(exception);
				}
				return null;
			}
			set {
				try
				{
					// The comparison is by reference, so assigning the same instance again raises
					// no notification.
					if (bet != value)
					{
						bet = value;

						OnPropertyChanged(new PropertyChangedEventArgs("Bet"));
						OnPropertyChanged(new PropertyChangedEventArgs("Bet"));
					}
				}
				catch (Exception exception)
				{
					ExceptionHandler.HandleException(exception);
				}
			}
		}

		private Match selectedMatchItem;
		public Match SelectedMatchItem
		{
			get {
				try
				{
					return selectedMatchItem;
				}
				catch (Exception exception)
				{
					ExceptionHandler.HandleException(exception);
				}
				return null;
			}
			set {
				try
				{
					if (selectedMatchItem != value)
					{
						OnPropertyChanged(new PropertyChangedEventArgs("SelectedMatchItem"));
						// A null value sends no page request.
						if (value != null)
						{
							Messages.RequestPageSend(this, typeof(FreePlayMatchSummaryPage), value.MatchId);
						}
					}
				}
				catch (Exception exception)
				{
					ExceptionHandler.HandleException(exception);
					// Returning here skips the trailing notification when raising the change or
					// sending the page request threw.
					return;
				}
				OnPropertyChanged(new PropertyChangedEventArgs("SelectedMatchItem"));
			}
		}

		public BetDetailViewModel()
		{
		}

		protected async override void LoadData()
		{
			try
			{
				// The page parameter is the bet's id.
				Bet = await Bet.GetBet((int)Parameter);
			}
			catch (Exception exception)
			{
				ExceptionHandler.HandleException(exception);
			}
		}
    }
}
