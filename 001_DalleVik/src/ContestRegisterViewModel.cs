/*
 * Backs the contest registration page. LoadData fetches the contest named by the page parameter,
 * and two commands act on it. Register checks that the user is logged in and can afford the entry
 * fee, asks for confirmation, sends the registration, then pops back and reloads the previous page
 * before showing the server's message. Each entry point catches exceptions and passes them to
 * ExceptionHandler.
 */
using System;
using System.Diagnostics;
using System.ComponentModel;
using System.Windows.Input;
using Xamarin.Forms;
using Toasts.Forms.Plugin.Abstractions;

namespace DalleVik
{
	public class ContestRegisterViewModel : BaseViewModel
	{
		public ContestRegisterViewModel()
		{
			try
			{
				// The commands are built once here; the protected setters raise PropertyChanged
				// only when a different instance is assigned.
				this.ViewPrizesCommand = new Command(this.ViewPrizes);
				this.RegisterCommand = new Command(this.Register);
			}
			catch (Exception e)
			{
				ExceptionHandler.HandleException(e);
			}
		}

		public ICommand ViewPrizesCommand
		{
			get { return _ViewPrizesCommand; }
			protected set
			{
				if (_ViewPrizesCommand != value)
				{
					_ViewPrizesCommand = value;
					OnPropertyChanged(new PropertyChangedEventArgs("ViewPrizesCommand"));
				}
			}
		}
		/// <summary>
		/// Hides the backing field from the debugger's variable windows so only the property shows.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ICommand _ViewPrizesCommand;

		public ICommand RegisterCommand
		{
			get { return _RegisterCommand; }
			protected set
			{
				if (_RegisterCommand != value)
				{
					_RegisterCommand = value;
					OnPropertyChanged(new PropertyChangedEventArgs("RegisterCommand"));
				}
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ICommand _RegisterCommand;

		private Contest contest;
		/// <summary>
		/// LoadData sets it from the contest id the page is opened with; both commands dereference
		/// it without a null check.
		/// </summary>
		public Contest Contest
		{
			get
			{
				try
				{
					return contest;
				}
				catch (Exception e)
				{
					ExceptionHandler.HandleException(e);
				}

				return null;
			}
			set
			{
				try { 
					if (contest != value)
					{
						contest = value;

						OnPropertyChanged(new PropertyChangedEventArgs("Contest"));
						OnPropertyChanged(new PropertyChangedEventArgs("Contest"));
					}
				}
				catch (Exception e)
				{
					ExceptionHandler.HandleException(e);
				}
			}
		}

		/// <summary>
		/// Loads the contest from the id the page is opened with.
		/// </summary>
		protected override async void LoadData()
		{
			try
			{
				// Parameter must be a boxed int, or the cast throws and is handled below. Because
				// the method is async void, callers cannot await it; Contest arrives later through
				// PropertyChanged, and stays null if GetContest fails.
				this.Contest = await DalleVik.Contest.GetContest((int)this.Parameter);
			}
			catch (Exception e)
			{
				ExceptionHandler.HandleException(e);
			}
		}

		private void ViewPrizes()
		{
			try
			{
				// The contest id becomes the parameter of the prizes page.
				Messages.RequestPageSend(this, typeof(ContestPrizesPage), this.Contest.ContestId);
			}
			catch (Exception e)
			{
				ExceptionHandler.HandleException(e);
			}
		}

		/// <summary>
		/// Runs as async void from RegisterCommand, so every failure must be caught inside.
		/// </summary>
		private async void Register()
		{
			try
			{
				var account = await DalleVik.Account.GetAccount();

				// A null account is taken to mean nobody is logged in.
				if (account != null)
				{
					// Equal amounts pass. A balance of 10.00 with a fee of 10.00 proceeds, while
					// 9.99 shows the error below.
					if (account.Balance >= this.Contest.EntryFee)
					{
						// {0:c} formats the fee as currency in the current culture.
						var confirm = await this.DisplayAlert("Confirm", string.Format("Are you sure you want to spend {0:c} to register to the {1} contest?", this.Contest.EntryFee, this.Contest.Name), "OK", "Cancel");

						if (confirm)
						{
							// A null message here means the request failed; the page then stays.
							var message = await DalleVik.Contest.Register(this.Contest.ContestId);

							if (message == null)
							{
								await this.ShowErrorMessage("Registration Failed", "The registration could not be completed.");
								return;
							}

							// After the pop, the page now on top is reloaded so it shows the new
							// registration.
							var page = await this.NavigationPage.PopAsync();

							(this.NavigationPage.CurrentPage as BaseContentPage).LoadData(null);

							// The message is shown after navigating back, so it appears over the
							// previous page.
							await this.ShowMessage("Registration Result", message);
						}
					}
					else
					{
						await this.ShowErrorMessage("Unable to register", "You do not have enough money to register for this contest!");
					}
				}
				else
				{
					await this.ShowErrorMessage("Registration Failed", "You must be logged in to register to a contest.");
				}
			}
			catch (Exception e)
			{
				ExceptionHandler.HandleException(e);
			}
		}
	}
}
