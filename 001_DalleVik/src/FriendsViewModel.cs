/*
 * Serves as a hub that opens other pages through Messages.RequestPageSend. The following,
 * followers and find-friend commands all route their string parameter to Follow, which requests
 * FollowPage with that string as the page parameter, and the invite command requests InvitePage
 * with no parameter.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;

namespace DalleVik
{
	public class FriendsViewModel : BaseViewModel
	{
		#region - Constructors -

		public FriendsViewModel()
		{
			try
			{
				// The three commands have identical bodies; only the command parameter supplied to
				// each distinguishes them, and a null parameter is passed on unchanged.
				FollowingCommand = new Xamarin.Forms.Command<string>((string mode) =>
				{
					Follow(mode);
				});

				FollowersCommand = new Xamarin.Forms.Command<string>((string mode) =>
				{
					Follow(mode);
				});

				FindFriendCommand = new Xamarin.Forms.Command<string>((string mode) =>
				{
					Follow(mode);
				});

				// Takes no parameter, unlike the three follow commands.
				InviteCommand = new Xamarin.Forms.Command(Invite);
			}
			catch (Exception e)
			{
				ExceptionHandler.HandleException(e);
			}
		}

		#endregion

		#region - Command Properties -

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		ICommand _followingCommand;

		public ICommand FollowingCommand
		{
			get { return _followingCommand; }
			protected set
			{
				if (_followingCommand == value)
					return;
				_followingCommand = value;
				OnPropertyChanged("FollowingCommand");
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		ICommand _followersCommand;

		public ICommand FollowersCommand
		{
			get { return _followersCommand; }
			protected set
			{
				if (_followersCommand == value)
					return;
				_followersCommand = value;
				OnPropertyChanged("FollowersCommand");
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		ICommand _findFriendCommand;

		public ICommand FindFriendCommand
		{
			get { return _findFriendCommand; }
			protected set
			{
				if (_findFriendCommand == value)
					return;
				_findFriendCommand = value;
				OnPropertyChanged("FindFriendCommand");
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		ICommand _inviteCommand;

		public ICommand InviteCommand
		{
			get { return _inviteCommand; }
			protected set
			{
				if (_inviteCommand == value)
					return;
				_inviteCommand = value;
				OnPropertyChanged("InviteCommand");
			}
		}

		#endregion

		#region - Methods -
		void Follow(string mode)
		{
			try
			{
				// The mode is passed through unchecked, so its accepted values are set by whatever
				// reads FollowPage's parameter.
				Messages.RequestPageSend(this, typeof(FollowPage), mode);
			}
			catch (Exception e)
			{
				ExceptionHandler.HandleException(e);
			}
		}

		void Invite()
		{
			try
			{
				Messages.RequestPageSend(this, typeof(InvitePage));
			}
			catch (Exception e)
			{
				ExceptionHandler.HandleException(e);
			}
		}
		#endregion
	}
}
