using System;
using System.Windows.Input;
using System.Collections.Generic;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace DalleVik
{
	/// <summary>Contest Prizes view model.</summary>
	public class ContestPrizesViewModel : BaseViewModel
	{
		/// <summary>Instantiates a new <see cref="ContestPrizesViewModel"/> instance.</summary>
		public ContestPrizesViewModel()
		{
			// A failure while building the command goes to the shared handler, and CancelCommand
			// then stays null.
			try
			{ 
				// Initialize commands
				CancelCommand = new Command(Cancel);
			}
			catch (Exception e) { ExceptionHandler.HandleException(e); }
		}


		#region Properties (Commands)
		/// <summary>Gets the value of the <see cref="ICommand"/> that is executed when the cancel button is tapped.</summary>
		public ICommand CancelCommand
		{
			get { return cancelCommand; }
			protected set
			{
				// Verify a change has occurred
				if (cancelCommand == value) { return; }

				// Assign value and notify property changed
				this.cancelCommand = value;
				OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("CancelCommand"));
			}
		}
		#endregion

		#region Properties (Backing)
		/// <summary>Gets the contest.</summary>
		public Contest Contest
		{
			get { return contest; }
			set
			{
				// Verify a change has occurred
				if (contest == value) { return; }

				// Assign value and notify property changed
				this.contest = value;
				OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("Contest"));
			}
		}


		/// <summary>Gets a list of <see cref="ContestPrize"/> instances for a contest.</summary>
		public List<ContestPrize> ContestPrizes
		{
			get
			{
				try { return contestPrizes; }
				catch (Exception e) { ExceptionHandler.HandleException(e); }
				return null;
			}
			set
			{
				try 
				{
					// Verify a change has occurred
					if (contestPrizes == value) { return; }
				
					// Assign value and notify property changed
					this.contestPrizes = value;
					OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("ContestPrizes"));
					// Listeners are told of the new list once per call, so a change to
					// ContestPrizes is announced twice.
					OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("ContestPrizes"));
				}
				catch (Exception e) { ExceptionHandler.HandleException(e); }
			}
		}
		#endregion

		#region Properties (Settable)
		/// <summary>Gets or sets the value of the selected item in the <see cref="ListView"/>.</summary>
		public ContestPrize SelectedItem
		{
			// The getter always returns null, so no row stays selected after a tap, and assigning
			// null does nothing.
			get { return null; }
			set
			{
				// Verify a change has occurred
				if (SelectedItem == value) { return; }

				// Assign value and notify property changed
				OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("SelectedItem"));
			}
		}
		#endregion

		#region Load data
		/// <summary>
		/// Parameter must be the boxed int contest id sent by the in-progress page, or the cast
		/// throws and the handler catches it.
		/// </summary>
		protected override async void LoadData()
		{
			try
			{ 
				// Load contest data
				var contestId = (int) Parameter;
				// The contest is loaded before the prize list, so the header can show while the
				// prizes are still on their way.
				Contest = await DalleVik.Contest.GetContest(contestId);
				// A failed request returns null here, so the list becomes null rather than empty.
				ContestPrizes = await ContestPrize.GetContestPrizes(contestId);
			}
			catch (Exception e) { ExceptionHandler.HandleException(e); }
		}
		#endregion

		#region Methods (Event Handlers)
		/// <summary>Invoked when the cancel button is tapped.</summary>
		private async void Cancel()
		{
			// Cancel closes the modal prizes page, and any exception goes to the shared handler.
			try { PopModal(); }
			catch (Exception e) { ExceptionHandler.HandleException(e); }
		}
		#endregion

		#region Fields
		/// <summary>Backing store for <see cref="CancelCommand"/> property.</summary>
		ICommand cancelCommand;

		/// <summary>Backing store for <see cref="Contest" /> property.</summary>
		Contest contest;
		/// <summary>Backing store for <see cref="ContestPrizes" /> property.</summary>
		List<ContestPrize> contestPrizes = new List<ContestPrize>();
		#endregion
	}
}
