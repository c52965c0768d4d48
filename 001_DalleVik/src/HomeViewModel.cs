/*
 * Backs the home screen, where most commands ask the app-wide Messages channel to show a page and
 * a match countdown stays live. LoadData fills UpcomingMatchDate, and so does every finished
 * login. A one-second timer started in the constructor turns the stored date into the countdown
 * and display strings. Once the date has passed, that timer path fetches a new one, so the
 * countdown moves on without any user action. Logout reaches Web.Instance only after the user
 * confirms an alert.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using System.Runtime.CompilerServices;

using Xamarin.Forms;

namespace DalleVik
{
	public class HomeViewModel : BaseViewModel
	{
		/// <summary>
		/// Creates the commands, starts the countdown timer and subscribes to login completion, in
		/// that order; an exception goes to ExceptionHandler and leaves any later steps undone.
		/// </summary>
		public HomeViewModel()
		{
			try
			{
				FreePlayCommand = new Command(FreePlay);
				ContestsCommand = new Command(Contests);
				StoreCommand = new Command(Store);
				FriendsCommand = new Command(Friends);
				FavoritesCommand = new Command(Favorites);
				AccountCommand = new Command(Account);
				MessagesCommand = new Command(Messages);
				FeedbackCommand = new Command(Feedback);
				AboutCommand = new Command(About);
				LogoutCommand = new Command(Logout);
				LoginCommand = new Command(Login);
				ShowUpcomingMatchesCommand = new Command(ShowUpcomingMatches);
				DeveloperSettingsCommand = new Command(DeveloperSettings);

				#pragma warning disable 4014
				// Device.StartTimer runs the callback on the UI thread every second, and returning
				// true schedules it again, so it never stops on its own.
				Device.StartTimer(TimeSpan.FromSeconds(1), () =>
				{
					UpdateUpcomingMatchProperties();

					return true;
				});
				#pragma warning restore 4014

				// LoginFinished runs after a login, whatever its bool result, and fetches the date
				// again.
				DalleVik.Messages.LoginFinishedSubscribe(this, LoginFinished);
			}
			catch (Exception e) { ExceptionHandler.HandleException(e); }
		}

		/// <summary>
		/// Every command property follows this pattern: a protected setter that raises
		/// PropertyChanged only when the reference changes, so assigning the same command again
		/// raises nothing.
		/// </summary>
		public ICommand DeveloperSettingsCommand
		{
			get { return developerSettingsCommand; }
			protected set
			{
				if (developerSettingsCommand == value)
					return;
				developerSettingsCommand = value;
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(DeveloperSettingsCommand)));
			}
		}
		ICommand developerSettingsCommand;

		public ICommand FreePlayCommand
		{
			get { return freePlayCommand; }
			protected set
			{
				if (freePlayCommand == value)
					return;
				freePlayCommand = value;
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(FreePlayCommand)));
			}
		}
		ICommand freePlayCommand;

		public ICommand ContestsCommand
		{
			get { return contestsCommand; }
			protected set
			{
				if (contestsCommand == value)
					return;
				contestsCommand = value;
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(ContestsCommand)));
			}
		}
		ICommand contestsCommand;

		public ICommand StoreCommand
		{
			get { return storeCommand; }
			protected set
			{
				if (storeCommand == value)
					return;
				storeCommand = value;
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(StoreCommand)));
			}
		}
		ICommand storeCommand;

		public ICommand FriendsCommand
		{
			get { return friendsCommand; }
			protected set
			{
				if (friendsCommand == value)
					return;
				friendsCommand = value;
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(FriendsCommand)));
			}
		}
		ICommand friendsCommand;

		public ICommand FavoritesCommand
		{
			get { return favoritesCommand; }
			protected set
			{
				if (favoritesCommand == value)
					return;
				favoritesCommand = value;
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(FavoritesCommand)));
			}
		}
		ICommand favoritesCommand;

		public ICommand AccountCommand
		{
			get { return accountCommand; }
			protected set
			{
				if (accountCommand == value)
					return;
				accountCommand = value;
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(AccountCommand)));
			}
		}
		ICommand accountCommand;

		public ICommand MessagesCommand
		{
			get { return messagesCommand; }
			protected set
			{
				if (messagesCommand == value)
					return;
				messagesCommand = value;
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(MessagesCommand)));
			}
		}
		ICommand messagesCommand;

		public ICommand FeedbackCommand
		{
			get { return feedbackCommand; }
			protected set
			{
				if (feedbackCommand == value)
					return;
				feedbackCommand = value;
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(FeedbackCommand)));
			}
		}
		ICommand feedbackCommand;

		public ICommand AboutCommand
		{
			get { return aboutCommand; }
			protected set
			{
				if (aboutCommand == value)
					return;
				aboutCommand = value;
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(AboutCommand)));
			}
		}
		ICommand aboutCommand;

		public ICommand LogoutCommand
		{
			get { return logoutCommand; }
			protected set
			{
				if (logoutCommand == value)
					return;
				logoutCommand = value;
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(LogoutCommand)));
			}
		}
		ICommand logoutCommand;

		public ICommand LoginCommand
		{
			get { return loginCommand; }
			protected set
			{
				if (loginCommand == value)
					return;
				loginCommand = value;
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(LoginCommand)));
			}
		}
		ICommand loginCommand;

		public ICommand ShowUpcomingMatchesCommand
		{
			get { return showUpcomingMatchesCommand; }
			protected set
			{
				if (showUpcomingMatchesCommand == value)
					return;
				showUpcomingMatchesCommand = value;
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(ShowUpcomingMatchesCommand)));
			}
		}
		ICommand showUpcomingMatchesCommand;

		/// <summary>
		/// Holds "Stay Tuned!" or text such as "01.02:03:04 Until The Next Game!", rewritten on
		/// each timer tick; the equality check stops unchanged text from raising PropertyChanged
		/// every second.
		/// </summary>
		public string UpcomingMatchCountDown
		{
			get
			{
				try { return upcomingMatchCountDown; }
				catch (Exception e) { ExceptionHandler.HandleException(e); }
				return null;
			}
			set
			{
				try
				{
					if (upcomingMatchCountDown != value)
					{
						upcomingMatchCountDown = value;
						OnPropertyChanged(new PropertyChangedEventArgs(nameof(UpcomingMatchCountDown)));
						OnPropertyChanged(new PropertyChangedEventArgs(nameof(UpcomingMatchCountDown)));
					}
				}
				catch (Exception e) { ExceptionHandler.HandleException(e); }
			}
		}
		string upcomingMatchCountDown;

		/// <summary>
		/// Holds the next match's date in the culture's "f" pattern (long date, short time), or an
		/// empty string when no date is known.
		/// </summary>
		public string UpcomingMatchDisplayDate
		{
			get
			{
				try { return upcomingMatchDisplayDate; }
				catch (Exception e) { ExceptionHandler.HandleException(e); }
				return null;
			}
			set
			{
				try
				{
					if (upcomingMatchDisplayDate != value)
					{
						upcomingMatchDisplayDate = value;
						OnPropertyChanged(new PropertyChangedEventArgs(nameof(UpcomingMatchDisplayDate)));
						OnPropertyChanged(new PropertyChangedEventArgs(nameof(UpcomingMatchDisplayDate)));
					}
				}
				catch (Exception e) { ExceptionHandler.HandleException(e); }
			}
		}
		string upcomingMatchDisplayDate;

		/// <summary>
		/// The countdown strings come from this date, but they only follow it on the next timer
		/// tick, because the timer reads the backing field and this setter does not refresh them.
		/// </summary>
		public DateTime? UpcomingMatchDate
		{
			get
			{
				try { return upcomingMatchDate; }
				catch (Exception e) { ExceptionHandler.HandleException(e); }
				return null;
			}
			set
			{
				if (upcomingMatchDate == value)
					return;

				try
				{
					if (!Equals(upcomingMatchDate, value))
					{
						upcomingMatchDate = value;
						OnPropertyChanged(new PropertyChangedEventArgs(nameof(UpcomingMatchDate)));
						OnPropertyChanged(new PropertyChangedEventArgs(nameof(UpcomingMatchDate)));
					}
				}
				catch (Exception e) { ExceptionHandler.HandleException(e); }
			}
		}
		DateTime? upcomingMatchDate;

		/// <summary>
		/// Passes true to GetUpcomingMatchDate, as the expired-date path does, while LoadData calls
		/// it with no argument.
		/// </summary>
		async void LoginFinished(object sender, bool result)
		{
			try { UpcomingMatchDate = await Match.GetUpcomingMatchDate(true); }
			catch (Exception e) { ExceptionHandler.HandleException(e); }
		}

		/// <summary>
		/// Until this fetch finishes, or when it yields null, the timer shows "Stay Tuned!".
		/// </summary>
		protected override async void LoadData()
		{
			try { UpcomingMatchDate = await Match.GetUpcomingMatchDate(); }
			catch(Exception e) { ExceptionHandler.HandleException(e); }
		}

		/// <summary>
		/// Has three outcomes on each tick: no date, an expired date that starts a new fetch, or a
		/// live countdown built from the time left.
		/// </summary>
		async void UpdateUpcomingMatchProperties()
		{
			try
			{
				// Clears the display date instead of leaving an old one next to the placeholder.
				if (upcomingMatchDate == null)
				{
					UpcomingMatchCountDown = "Stay Tuned!";
					UpcomingMatchDisplayDate = string.Empty;
					return;
				}

				// A date that is now or past starts a new fetch, and both strings keep their last
				// values until a later tick sees the new date.
				if (upcomingMatchDate <= DateTime.Now)
				{
					// Awaited, as LoginFinished does, so the timer callback never blocks the UI
					// thread while the fetch runs.
					UpcomingMatchDate = await Match.GetUpcomingMatchDate(true);
					return;
				}

				TimeSpan timeSpan = upcomingMatchDate.Value - DateTime.Now;

				// The hh part covers only 0–23 hours, so the day count appears only when Days is
				// above 0. For example, 1 day 2 h 3 min 4 s gives "01.02:03:04 Until The Next
				// Game!", and 5 h 6 min 7 s gives "05:06:07 Until The Next Game!".
				if (timeSpan.Days > 0)
					UpcomingMatchCountDown = $"{timeSpan:dd\\.hh\\:mm\\:ss} Until The Next Game!";
				else
					UpcomingMatchCountDown = $"{timeSpan:hh\\:mm\\:ss} Until The Next Game!";

				UpcomingMatchDisplayDate = upcomingMatchDate.Value.ToString("f");
			}
			catch (Exception e) { ExceptionHandler.HandleException(e); }
		}

		/// <summary>
		/// Opens FreePlayGamesPage, not FreePlayPage. Like the other navigation methods, it passes
		/// null as the last argument and leaves the actual page change to whatever handles
		/// RequestPageSend.
		/// </summary>
		protected void ShowUpcomingMatches()
		{
			try { DalleVik.Messages.RequestPageSend(this, typeof(FreePlayGamesPage), null); }
			catch (Exception e) { ExceptionHandler.HandleException(e); }
		}

		void DeveloperSettings()
		{
			try { DalleVik.Messages.RequestPageSend(this, typeof(DeveloperSettingsPage), null); }
			catch (Exception e) { ExceptionHandler.HandleException(e); }
		}
		void FreePlay()
		{
			try { DalleVik.Messages.RequestPageSend(this, typeof(FreePlayPage), null); }
			catch (Exception e) { ExceptionHandler.HandleException(e); }
		}

		void Contests()
		{
			try { DalleVik.Messages.RequestPageSend(this, typeof(ContestPage), null); }
			catch (Exception e) { ExceptionHandler.HandleException(e); }
		}

		void Store()
		{
			try { DalleVik.Messages.RequestPageSend(this, typeof(StorePage), null); }
			catch (Exception e) { ExceptionHandler.HandleException(e); }
		}

		void Friends()
		{
			try { DalleVik.Messages.RequestPageSend(this, typeof(FriendsPage), null); }
			catch (Exception e) { ExceptionHandler.HandleException(e); }
		}

		void Favorites()
		{
			try { DalleVik.Messages.RequestPageSend(this, typeof(FavoritesPage), null); }
			catch (Exception e) { ExceptionHandler.HandleException(e); }
		}

		void Account()
		{
			try { DalleVik.Messages.RequestPageSend(this, typeof(AccountSettingsPage), null); }
			catch (Exception e) { ExceptionHandler.HandleException(e); }
		}

		/// <summary>
		/// A method named Messages hides the Messages class inside this type, which is why every
		/// call here writes DalleVik.Messages in full.
		/// </summary>
		void Messages()
		{
			try { DalleVik.Messages.RequestPageSend(this, typeof(AccountMessagesPage), null); }
			catch (Exception e) { ExceptionHandler.HandleException(e); }
		}

		void Feedback()
		{
			try { DalleVik.Messages.RequestPageSend(this, typeof(FeedbackPage), null); }
			catch (Exception e) { ExceptionHandler.HandleException(e); }
		}

		void About()
		{
			try { DalleVik.Messages.RequestPageSend(this, typeof(AboutPage), null); }
			catch (Exception e) { ExceptionHandler.HandleException(e); }
		}

		/// <summary>
		/// Logs out only when the alert returns true for "OK"; choosing "Cancel" leaves the session
		/// as it was, and no page change happens here.
		/// </summary>
		async void Logout()
		{
			try
			{
				if (await DisplayAlert("Confirm", "Are you sure you want to log out?", "OK", "Cancel"))
				{
					Web.Instance.Logout();
				}
			}
			catch (Exception e) { ExceptionHandler.HandleException(e); }
		}

		/// <summary>
		/// Only opens LoginPage; the match date is refreshed after login by the LoginFinished
		/// subscription, not by this command.
		/// </summary>
		void Login()
		{
			try { DalleVik.Messages.RequestPageSend(this, typeof(LoginPage), null); }
			catch (Exception e) { ExceptionHandler.HandleException(e); }
		}
	}
}
