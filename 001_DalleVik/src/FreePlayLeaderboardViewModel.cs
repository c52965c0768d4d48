/*
 * A view model for a leaderboard screen that switches between a friends ranking and a global
 * ranking. The constructor wraps the two load methods in commands, and LoadData starts with the
 * global one. Each load sets IsBusy and IsGlobalLeaderboard before awaiting its fetch, then stores
 * the rows only if the flag still names its ranking. A fetch for a ranking that is no longer
 * chosen therefore cannot overwrite the rows of the newer choice.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace DalleVik
{
	public class FreePlayLeaderboardViewModel : BaseViewModel
	{
		public FreePlayLeaderboardViewModel()
			: base()
		{
			try
			{
				LoadFriendsLeaderboardCommand = new Command(loadFriendsLeaderboard);
				LoadGlobalLeaderboardCommand = new Command(loadGlobalLeaderboard);
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex);
			}
		}

		bool isGlobalLeaderboard;
		public bool IsGlobalLeaderboard
		{
			get { return isGlobalLeaderboard; }
			set
			{
				// The equality guard stops bindings from getting a change notice when the value
				// has not changed.
				if (isGlobalLeaderboard == value)
					return;
				isGlobalLeaderboard = value;

				OnPropertyChanged("IsGlobalLeaderboard");
			}
		}

		Leaderboard leaderboardItems;
		public Leaderboard LeaderboardItems
		{
			get { return leaderboardItems; }
			set
			{
				if (leaderboardItems == value)
					return;
				leaderboardItems = value;

				OnPropertyChanged("LeaderboardItems");
			}
		}

		Leader selectedLeaderboardItem;
		public Leader SelectedLeaderboardItem
		{
			get
			{
				try
				{
					return selectedLeaderboardItem;
				}
				catch (Exception ex)
				{
					ExceptionHandler.HandleException(ex);
				}
				return null;
			}
			set
			{
				try
				{
					if (selectedLeaderboardItem != value)
					{
						OnPropertyChanged("SelectedLeaderboardItem");
						// Clearing the selection sends no page request, and a chosen row requests
						// the baseball card page for its AccountId.
						if (value != null)
						{
							Messages.RequestPageSend(this, typeof(BaseballCardPage), value.AccountId);
						}
					}
				}
				catch (Exception ex)
				{
					ExceptionHandler.HandleException(ex);
					return;
				}
				OnPropertyChanged("SelectedLeaderboardItem");
			}
		}

		ICommand loadFriendsLeaderboardCommand;
		public ICommand LoadFriendsLeaderboardCommand
		{
			get { return loadFriendsLeaderboardCommand; }
			protected set
			{
				if (loadFriendsLeaderboardCommand == value)
					return;

				loadFriendsLeaderboardCommand = value;
				OnPropertyChanged("LoadFriendsLeaderboardCommand");
			}
		}

		ICommand loadGlobalLeaderboardCommand;
		public ICommand LoadGlobalLeaderboardCommand
		{
			get { return loadGlobalLeaderboardCommand; }
			protected set
			{
				if (loadGlobalLeaderboardCommand == value)
					return;

				loadGlobalLeaderboardCommand = value;
				OnPropertyChanged("LoadGlobalLeaderboardCommand");
			}
		}

		protected async override void LoadData()
		{
			try
			{
				// loadGlobalLeaderboard is async void, so this call returns at its first await,
				// and fetch failures are handled by that method's own catch rather than this one.
				loadGlobalLeaderboard();
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex);
			}
		}

		async void loadFriendsLeaderboard()
		{
			try
			{
				IsBusy = true;

				IsGlobalLeaderboard = false;

				// The rows are replaced only after the fetch completes, so the previous ranking
				// stays visible until then, and only if this ranking is still the one chosen.
				var items = await Leaderboard.GetFriendsLeaderboard();
				if (!IsGlobalLeaderboard)
					LeaderboardItems = items;

				IsBusy = false;
			}
			catch (Exception ex)
			{
				IsBusy = false;
				ExceptionHandler.HandleException(ex);
			}
		}

		async void loadGlobalLeaderboard()
		{
			try
			{
				IsBusy = true;

				// The flag is set before the await so that the check after it can see whether the
				// friends ranking was chosen meanwhile.
				IsGlobalLeaderboard = true;

				var items = await Leaderboard.GetGlobalLeaderboard();
				if (IsGlobalLeaderboard)
					LeaderboardItems = items;

				IsBusy = false;
			}
			catch (Exception ex)
			{
				// IsBusy is cleared here too, so a failed fetch does not leave the busy state on.
				IsBusy = false;
				ExceptionHandler.HandleException(ex);
			}
		}
	}
}
