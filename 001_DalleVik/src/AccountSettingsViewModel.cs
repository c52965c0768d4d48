/*
 * Backs an account settings screen: it holds an Account, exposes bindable toggles over it, and
 * exposes commands to save, close and change the profile photo. The Email* toggles read and write
 * entries in Account.NotificationPreferences. The Account setter re-announces every Email* toggle,
 * so a freshly loaded account refreshes them all. The three odds-format flags live in local fields
 * and are folded into Account.OddsFormatID only when Save runs. Save and each photo upload end by
 * calling LoadData, which replaces Account with a fresh copy from the server.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using System.Net.Http;
using Media.Plugin;
using System.IO;
using Media.Plugin.Abstractions;
using System.Threading.Tasks;
using Toasts.Forms.Plugin.Abstractions;

namespace DalleVik
{
	/// <summary>
	/// Every accessor and command catches its own exceptions and hands them to ExceptionHandler, so
	/// a failure degrades to a default value or a no-op rather than reaching the UI thread.
	/// </summary>
	public class AccountSettingsViewModel : BaseViewModel
	{

		#region Public Properties
		ICommand _saveCommand;

		public ICommand SaveCommand
		{
			get { return _saveCommand; }
			protected set
			{
				if (_saveCommand == value)
					return;

				_saveCommand = value;
				OnPropertyChanged();
			}
		}

		ICommand _closeCommand;

		public ICommand CloseCommand
		{
			get { return _closeCommand; }
			protected set
			{
				if (_closeCommand == value)
					return;

				_closeCommand = value;
				OnPropertyChanged();
			}
		}

		ICommand _photoPromptCommand;
		public ICommand PhotoPromptCommand
		{
			get { return _photoPromptCommand; }
			protected set
			{
				if (_photoPromptCommand == value)
					return;

				_photoPromptCommand = value;
				OnPropertyChanged();
			}
		}

		Account _account;
		public Account Account
		{
			get
			{
				return _account;
			}
			set
			{
				// The Email* getters read through _account, so replacing it must raise their
				// change notifications too, or bound switches would keep showing the previous
				// account's values.
				if (_account == value)
					return;

				_account = value;
				OnPropertyChanged(nameof(EmailWinBet));
				OnPropertyChanged(nameof(EmailLoseBet));
				OnPropertyChanged(nameof(EmailNewFollower));
				OnPropertyChanged(nameof(EmailNewComment));
				OnPropertyChanged(nameof(EmailMoneyTransfer));
				OnPropertyChanged();
			}
		}

		public bool OddsFormatDecimal
		{
			get
			{
				try
				{
					return oddsFormatDecimal;
				}
				catch (Exception ex)
				{
					ExceptionHandler.HandleException(ex);
				}
				return false;
			}
			set
			{
				try
				{
					// The inequality guard ends the cascade: setting this true sets the other two
					// false, and their setters return early once they already hold false, so the
					// calls never recurse back here.
					if (oddsFormatDecimal != value)
					{
						oddsFormatDecimal = value;
						OnPropertyChanged(nameof(OddsFormatDecimal));
						OnPropertyChanged(nameof(OddsFormatDecimal));
						// Only a true value clears the others, so setting a flag false can leave
						// all three false. For example, with MoneyLine true, setting Decimal true
						// runs the MoneyLine setter with false, which stores false and stops.
						if (value)
						{
							OddsFormatFraction = false;
							OddsFormatMoneyLine = false;
						}
					}
				}
				catch (Exception ex)
				{
					ExceptionHandler.HandleException(ex);
				}
			}
		}

		bool oddsFormatDecimal;
		bool oddsFormatMoneyLine;
		public bool OddsFormatMoneyLine
		{
			get
			{
				try
				{
					return oddsFormatMoneyLine;
				}
				catch (Exception ex)
				{
					ExceptionHandler.HandleException(ex);
				}
				return false;
			}
			set
			{
				try
				{
					if (oddsFormatMoneyLine != value)
					{
						oddsFormatMoneyLine = value;
						OnPropertyChanged(nameof(OddsFormatMoneyLine));
						OnPropertyChanged(nameof(OddsFormatMoneyLine));
						// This keeps the same mutual exclusion as OddsFormatDecimal: turning money
						// line on switches decimal and fraction off.
						if (value)
						{
							OddsFormatFraction = false;
							OddsFormatDecimal = false;
						}
					}
				}
				catch (Exception ex)
				{
					ExceptionHandler.HandleException(ex);
				}
			}
		}

		bool oddsFormatFraction;
		public bool OddsFormatFraction
		{
			get
			{
				try
				{
					return oddsFormatFraction;
				}
				catch (Exception ex)
				{
					ExceptionHandler.HandleException(ex);
				}
				return false;
			}
			set
			{
				try
				{
					if (oddsFormatFraction != value)
					{
						oddsFormatFraction = value;
						OnPropertyChanged(nameof(OddsFormatFraction));
						OnPropertyChanged(nameof(OddsFormatFraction));
						// This keeps the same mutual exclusion as OddsFormatDecimal: turning
						// fraction on switches money line and decimal off.
						if (value)
						{
							OddsFormatMoneyLine = false;
							OddsFormatDecimal = false;
						}
					}
				}
				catch (Exception ex)
				{
					ExceptionHandler.HandleException(ex);
				}
			}
		}

		public bool EmailWinBet
		{
			get
			{
				try
				{
					// Only the first preference with the WinBet type ID counts. A missing entry
					// reads as false, and a null Account or list throws into the catch, which also
					// yields false.
					var pref = Account.NotificationPreferences.FirstOrDefault(x => x.NotificationTypeID == (int)NotificationPreferenceType.WinBet);
					return pref != null ? pref.Email : false;
				}
				catch (Exception ex)
				{
					ExceptionHandler.HandleException(ex);
				}
				return false;
			}
			set
			{
				// Comparing against the getter first makes a repeat assignment a no-op, so no
				// duplicate entry is added and no extra notification is raised.
				if (EmailWinBet == value)
					return;
				
				try
				{
					var pref = Account.NotificationPreferences.FirstOrDefault(x => x.NotificationTypeID == (int)NotificationPreferenceType.WinBet);

					// A missing preference is created with only its type ID and Email set. Any
					// other NotificationPreference fields stay at their defaults until the account
					// is saved and reloaded.
					if (pref == null)
						Account.NotificationPreferences.Add(new NotificationPreference { NotificationTypeID = (int)NotificationPreferenceType.WinBet, Email = value });
					else
						pref.Email = value;
				}
				catch (Exception ex)
				{
					ExceptionHandler.HandleException(ex);
					// On failure the method returns before notifying, so the bound control is not
					// told of a change that was never stored.
					return;
				}
				OnPropertyChanged(nameof(EmailWinBet));
			}
		}

		public bool EmailLoseBet
		{
			get
			{
				try
				{
					var pref = Account.NotificationPreferences.FirstOrDefault(x => x.NotificationTypeID == (int)NotificationPreferenceType.LoseBet);
					return pref != null ? pref.Email : false;
				}
				catch (Exception ex)
				{
					ExceptionHandler.HandleException(ex);
				}
				return false;
			}
			set
			{
				if (EmailLoseBet == value)
					return;

				try
				{
					// This follows the same lookup-then-add-or-update rule as EmailWinBet, keyed
					// on the LoseBet type ID.
					var pref = Account.NotificationPreferences.FirstOrDefault(x => x.NotificationTypeID == (int)NotificationPreferenceType.LoseBet);

					if (pref == null)
						Account.NotificationPreferences.Add(new NotificationPreference { NotificationTypeID = (int)NotificationPreferenceType.LoseBet, Email = value });
					else
						pref.Email = value;
				}
				catch (Exception ex)
				{
					ExceptionHandler.HandleException(ex);
					return;
				}
				OnPropertyChanged(nameof(EmailLoseBet));
			}
		}

		public bool EmailNewFollower
		{
			get
			{
				try
				{
					var pref = Account.NotificationPreferences.FirstOrDefault(x => x.NotificationTypeID == (int)NotificationPreferenceType.NewFollower);
					return pref != null ? pref.Email : false;
				}
				catch (Exception ex)
				{
					ExceptionHandler.HandleException(ex);
				}
				return false;
			}
			set
			{
				if (EmailNewFollower == value)
					return;

				try
				{
					// This follows the same lookup-then-add-or-update rule as EmailWinBet, keyed
					// on the NewFollower type ID.
					var pref = Account.NotificationPreferences.FirstOrDefault(x => x.NotificationTypeID == (int)NotificationPreferenceType.NewFollower);

					if (pref == null)
						Account.NotificationPreferences.Add(new NotificationPreference { NotificationTypeID = (int)NotificationPreferenceType.NewFollower, Email = value });
					else
						pref.Email = value;
				}
				catch (Exception ex)
				{
					ExceptionHandler.HandleException(ex);
					return;
				}
				OnPropertyChanged(nameof(EmailNewFollower));
			}
		}

		public bool EmailNewComment
		{
			get
			{
				try
				{
					var pref = Account.NotificationPreferences.FirstOrDefault(x => x.NotificationTypeID == (int)NotificationPreferenceType.Comment);
					return pref != null ? pref.Email : false;
				}
				catch (Exception ex)
				{
					ExceptionHandler.HandleException(ex);
				}
				return false;
			}
			set
			{
				if (EmailNewComment == value)
					return;

				try
				{
					// The preference type here is Comment, not a NewComment member, so the lookup
					// and any added entry use that ID.
					var pref = Account.NotificationPreferences.FirstOrDefault(x => x.NotificationTypeID == (int)NotificationPreferenceType.Comment);

					if (pref == null)
						Account.NotificationPreferences.Add(new NotificationPreference { NotificationTypeID = (int)NotificationPreferenceType.Comment, Email = value });
					else
						pref.Email = value;
				}
				catch (Exception ex)
				{
					ExceptionHandler.HandleException(ex);
					return;
				}
				OnPropertyChanged(nameof(EmailNewComment));
			}
		}

		public bool EmailMoneyTransfer
		{
			get
			{
				try
				{
					var pref = Account.NotificationPreferences.FirstOrDefault(x => x.NotificationTypeID == (int)NotificationPreferenceType.Money);
					return pref != null ? pref.Email : false;
				}
				catch (Exception ex)
				{
					ExceptionHandler.HandleException(ex);
				}
				return false;
			}
			set
			{
				if (EmailMoneyTransfer == value)
					return;

				try
				{
					// The preference type here is Money, not MoneyTransfer, so the lookup and any
					// added entry use that ID.
					var pref = Account.NotificationPreferences.FirstOrDefault(x => x.NotificationTypeID == (int)NotificationPreferenceType.Money);

					if (pref == null)
						Account.NotificationPreferences.Add(new NotificationPreference { NotificationTypeID = (int)NotificationPreferenceType.Money, Email = value });
					else
						pref.Email = value;
				}
				catch (Exception ex)
				{
					ExceptionHandler.HandleException(ex);
					return;
				}
				OnPropertyChanged(nameof(EmailMoneyTransfer));
			}
		}
		#endregion

		#region Constuctors
		public AccountSettingsViewModel()
		{
			try
			{
				// An empty placeholder account with a list gives the Email* getters and setters
				// something to search and add to before LoadData replaces it.
				Account = new Account();
				Account.NotificationPreferences = new System.Collections.Generic.List<NotificationPreference>();

				// The command setters are protected, so these three commands are fixed here for
				// the object's lifetime.
				SaveCommand = new Command(Save);
				CloseCommand = new Command(Close);
				PhotoPromptCommand = new Command(PhotoPrompt);

			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex);
			}
		}
		#endregion

		#region Commands
		public async void PhotoPrompt()
		{
			try
			{
				// The action sheet returns the text of the tapped button. The switch below matches
				// those exact strings, so any label change must be made in both places. Cancel or
				// a dismissal matches no case and does nothing.
				var action = await DisplayActionSheet("Profile Photo", "Cancel", null, "Photo Library", "Take a New Photo");

				switch (action)
				{
					case "Photo Library":
						await PickPhoto();

						break;
					case "Take a New Photo":
						await TakePhoto();

						break;
				}
			}
			catch (Exception e)
			{
				ExceptionHandler.HandleException(e);
			}
		}

		public async Task PickPhoto()
		{
			try
			{
				// The result is null when the user backs out of the picker, in which case nothing
				// is uploaded.
				var file = await CrossMedia.Current.PickPhotoAsync();

				if (file != null)
				{
					var stream = file.GetStream();

					// Disposing the BinaryReader also closes the underlying photo stream. The
					// length cast to int limits a single read to int.MaxValue bytes.
					using var reader = new BinaryReader(stream);

					var img = reader.ReadBytes((int)stream.Length);

					await Web.Instance.UploadImage("upload-image", file.Path, "imagefile", img);

					// LoadData is async void and is not awaited, so this method returns before the
					// reloaded account arrives.
					LoadData();
				}
			}
			catch (Exception e)
			{
				ExceptionHandler.HandleException(e);
			}
		}

		public async Task TakePhoto()
		{
			try
			{
				var mediaOptions = new StoreCameraMediaOptions();
				// The options are left at their defaults. A null result, as when the camera is
				// cancelled, skips the upload.
				var file = await CrossMedia.Current.TakePhotoAsync(mediaOptions);

				if (file != null)
				{
					var stream = file.GetStream();

					using var reader = new BinaryReader(stream);

					var img = reader.ReadBytes((int)stream.Length);

					await Web.Instance.UploadImage("upload-image", file.Path, "imagefile", img);

					// As in PickPhoto, the account reload runs fire-and-forget after the upload
					// completes.
					LoadData();
				}
			}
			catch (Exception e)
			{
				ExceptionHandler.HandleException(e);
			}
		}
		#endregion

		protected async override void LoadData()
		{
			try
			{
				// An unauthenticated user gets no data; the settings modal is popped instead.
				if (!IsAuthenticated)
				{
					PopModal();
					return;
				}
				
				// The reload replaces Account as a whole, so the Account setter raises
				// notifications for every Email* toggle at once.
				Account = await DalleVik.Account.GetAccount(0);
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex);
			}
		}

		async void Save()
		{
			try
			{
				// The inner handler shows server validation errors to the user as an alert. All
				// other exceptions fall through to the outer handler.
				try
				{
	                // Checked in the order decimal, money line, fraction, so if more than one flag
	                // were set the last wins (fraction). With none set, OddsFormatID keeps
	                // whatever the loaded account had.
	                if (oddsFormatDecimal)
	                    Account.OddsFormatID = (int)OddsFormat.Decimal;
	                if (oddsFormatMoneyLine)
	                    Account.OddsFormatID = (int)OddsFormat.MoneyLine;
	                if (oddsFormatFraction)
	                    Account.OddsFormatID = (int)OddsFormat.Fraction;
	                // The server's returned string is shown as the toast message, and the account
	                // is then reloaded so the screen matches what was stored.
	                var result = await DalleVik.Account.SaveAccount(Account);
	                await ShowMessage("Saved", result, ToastNotificationType.Info);
	                LoadData();
				}
				catch (WebValidationException wex)
				{
					await DisplayAlert(wex);
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex);
			}
		}

		void Close()
		{
			try
			{
				// Closing discards unsaved toggle changes, because they exist only on the local
				// Account copy.
				PopModal();
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex);
			}
		}
	}
}
