/*
 * Backs the contests page with two lists, one of contests the user is registered in and one of
 * upcoming contests, each paired with a flag that is true when its list is empty. LoadData fills
 * the lists in that order, and the setters raise change notifications so bound lists and
 * empty-state views update. Picking a registered contest sets the contest mode to its id and
 * requests ContestInProgressPage. Picking an upcoming one clears the mode with null and requests
 * ContestRegisterPage. Errors in accessors and in loading go to ExceptionHandler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms;

namespace DalleVik
{
    public class ContestViewModel : BaseViewModel
    {
		/// <summary>
		/// Starts as an empty list so bindings read a non-null value before LoadData finishes.
		/// </summary>
		private List<Contest> upcomingContests = new List<Contest>();
		public List<Contest> UpcomingContests
		{
			get {
				try
				{
					return upcomingContests;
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
					if (upcomingContests != value)
					{
						upcomingContests = value;

						OnPropertyChanged(new PropertyChangedEventArgs("UpcomingContests"));
						OnPropertyChanged(new PropertyChangedEventArgs("UpcomingContests"));
					}
				}
				catch (Exception exception)
				{
					ExceptionHandler.HandleException(exception);
				}
			}
		}

		private List<Contest> registeredContests = new List<Contest>();
		public List<Contest> RegisteredContests
		{
			get {
				try
				{
					return registeredContests;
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
					if (registeredContests != value)
					{
						registeredContests = value;

						OnPropertyChanged(new PropertyChangedEventArgs("RegisteredContests"));
						OnPropertyChanged(new PropertyChangedEventArgs("RegisteredContests"));
					}
				}
				catch (Exception exception)
				{
					ExceptionHandler.HandleException(exception);
				}
			}
		}

		private Contest selectedRegisteredContest;
		public Contest SelectedRegisteredContest
        {
			get
			{
				try
				{
					return selectedRegisteredContest;
				}
				catch (Exception exception)
				{
					ExceptionHandler.HandleException(exception);
				}
				return null;
			}
			set
			{
				// If this is the same reference as the stored selection, nothing is raised or
				// sent.
				if (selectedRegisteredContest == value)
				{
					return;
				}
                try
                {
					// Only a non-null contest triggers the mode change and the page request, and
					// its ContestId serves as both the mode and the page parameter.
					if (value != null && selectedRegisteredContest != value)
					{
						OnPropertyChanged(new PropertyChangedEventArgs("SelectedRegisteredContest"));
						// The mode is set before the page request, so it is already in place when
						// the request goes out.
						Contest.SetContestMode(value.ContestId);
						Messages.RequestPageSend(this, typeof(ContestInProgressPage), value.ContestId);
					}
				}
				catch (Exception exception)
				{
					ExceptionHandler.HandleException(exception);
					// Skips the trailing notification if setting the mode or sending the request
					// threw.
					return;
				}
				OnPropertyChanged(new PropertyChangedEventArgs("SelectedRegisteredContest"));
			}
		}

		private Contest selectedUpcomingContest;
		public Contest SelectedUpcomingContest
		{
			get {
				try
				{
					return selectedUpcomingContest;
				}
				catch (Exception exception)
				{
					ExceptionHandler.HandleException(exception);
				}
				return null;
			}
			set {
				if (selectedUpcomingContest == value)
				{
					return;
				}
				try
				{
					if (value != null && selectedUpcomingContest != value)
					{
						OnPropertyChanged(new PropertyChangedEventArgs("SelectedUpcomingContest"));
						// Unlike the registered case, the mode is cleared with null rather than
						// set to the contest id.
						Contest.SetContestMode(null);
						Messages.RequestPageSend(this, typeof(ContestRegisterPage), value.ContestId);
					}
				}
				catch (Exception exception)
				{
					ExceptionHandler.HandleException(exception);
					return;
				}
				OnPropertyChanged(new PropertyChangedEventArgs("SelectedUpcomingContest"));
			}
		}

		private bool noRegisteredContests = false;
        public bool NoRegisteredContests
        {
			get {
				return noRegisteredContests;
			}
            set
            {
				// Notifies only on an actual change, so LoadData writing the same value again
				// raises nothing.
				if (noRegisteredContests == value)
                    return;

				noRegisteredContests = value;
				OnPropertyChanged(new PropertyChangedEventArgs("NoRegisteredContests"));
            }
        }

		private bool noUpcomingContests = false;
        public bool NoUpcomingContests
        {
			get {
				return noUpcomingContests;
			}
            set
            {
				if (noUpcomingContests == value)
                    return;

				noUpcomingContests = value;
				OnPropertyChanged(new PropertyChangedEventArgs("NoUpcomingContests"));
            }
        }

		public ContestViewModel()
		{
		}

		/// <summary>
		/// Loads both lists and sets their empty-state flags; the register and unregister pages
		/// run it again when they return here.
		/// </summary>
		protected override async void LoadData()
		{
			// The two fetches run one after the other. If the registered fetch throws, the
			// upcoming list and its flag keep their previous values. A null list from either fetch
			// makes the Count read throw, and the catch below handles it.
			try
			{
				RegisteredContests = await Contest.GetRegisteredContests(true);
				NoRegisteredContests = RegisteredContests.Count == 0;

				UpcomingContests = await Contest.GetUpcomingContests();
				NoUpcomingContests = UpcomingContests.Count == 0;
			}
			catch (Exception exception)
			{
				ExceptionHandler.HandleException(exception);
			}
		}
	}
}
