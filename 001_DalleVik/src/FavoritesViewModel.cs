/*
 * Backs a favorites screen filtered by sport. The sport filter command runs FilterSport, which
 * records the chosen sport in SelectedSport and then replaces Favorites with the list
 * Favorite.GetFavorites returns for it, holding IsBusy true meanwhile. The six per-sport button
 * colors are computed from SelectedSport through ButtonColor, so the SelectedSport setter raises a
 * change notice for each of them. Assigning SelectedFavorite starts a server toggle of that team
 * instead of storing a selection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Input;

using Xamarin.Forms;

namespace DalleVik
{
	public class FavoritesViewModel : BaseViewModel
	{
		#region - Constructors -

		public FavoritesViewModel()
		{
			try
			{
				// Starts with an empty list so bindings see a non-null collection before any sport
				// is picked.
				Favorites = new List<Favorite>();

				// Init Commands
				SportFilterCommand = new Command<string>(FilterSport);
			}
			catch (Exception e)
			{
				ExceptionHandler.HandleException(e);
			}
		}

		#endregion

		#region - Command Properties -

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		ICommand _sportFilterCommand;

		public ICommand SportFilterCommand
		{
			get { return _sportFilterCommand; }
			protected set
			{
				if (_sportFilterCommand == value)
					return;
				_sportFilterCommand = value;
				OnPropertyChanged("SportFilterCommand");
			}
		}

		#endregion

        #region - Properties -

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		string _SelectedSport;

		public string SelectedSport
		{
			get
			{
				return _SelectedSport;
			}
			set
			{
				// Ordinal comparison: re-choosing the current sport raises no notices, while "nba"
				// and "NBA" count as different sports.
				if (string.Equals(_SelectedSport, value,  StringComparison.Ordinal))
					return;
				
				_SelectedSport = value;
				// The color properties store nothing, so each must be renotified here or bound
				// buttons keep their old colors.
				OnPropertyChanged("NflButtonColor");
				OnPropertyChanged("NbaButtonColor");
				OnPropertyChanged("NcaafButtonColor");
				OnPropertyChanged("NcaabButtonColor");
				OnPropertyChanged("MlbButtonColor");
				OnPropertyChanged("NhlButtonColor");
				OnPropertyChanged("SelectedSport");
			}
		}

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        List<Favorite> _Favorites;

        public List<Favorite> Favorites
        {
            get { return _Favorites; }
            set
            {
                // Only a new list reference raises a notice; List<T> reports no in-place changes,
                // so favorites must be swapped in as a whole list.
                if (_Favorites == value)
                    return;
                _Favorites = value;
                OnPropertyChanged("Favorites");
            }
        }

		/// <summary>
		/// Gets or sets the selected favorite.  This will also toggle it because the setter logic is
		/// to toggle.  Make your own setter/getter if you want to display the image or use this for
		/// something besides toggling
		/// </summary>
		/// <value>The selected favorite.</value>
		public Favorite SelectedFavorite
		{
			get 
			{ 
				// Always null, so the setter's equality check only stops a null value, and any
				// non-null value toggles even when the same favorite is set twice.
				return null;
			}
			set
			{
				if (SelectedFavorite == value)
					return;

				try
				{
					var favorite = value;
					if (favorite != null)
					{   
						// The local flag flips once the server has toggled the team; a failed call
						// leaves it as it was.
						Device.BeginInvokeOnMainThread(async () =>
						{
							try
							{
								await Favorite.ToggleFavorite(favorite.TeamId);
								favorite.IsFavorite = !favorite.IsFavorite;
							}
							catch (Exception e)
							{
								ExceptionHandler.HandleException(e);
							}
						});
					}
				}
				catch (Exception e)
				{
					ExceptionHandler.HandleException(e);
					return;
				}              
				// Raised as soon as the toggle is queued, before the server answers; the binding
				// then rereads null.
				OnPropertyChanged("SelectedFavorite");
			}
		}

		public Color NflButtonColor
		{
			get
			{
				try
				{
					return ButtonColor("NFL");
				}
				catch (Exception e)
				{
					ExceptionHandler.HandleException(e);
				}

				return Color.Black;
			}
		}


		public Color NbaButtonColor
		{
			get
			{
				try
				{
					return ButtonColor("NBA");
				}
				catch (Exception e)
				{
					ExceptionHandler.HandleException(e);
				}

				return Color.Black;
			}
		}

		public Color NcaafButtonColor
		{
			get
			{
				try
				{
					return ButtonColor("NCAAF");
				}
				catch (Exception e)
				{
					ExceptionHandler.HandleException(e);
				}

				return Color.Black;
			}
		}

		public Color NcaabButtonColor
		{
			get
			{
				try
				{
					return ButtonColor("NCAAB");
				}
				catch (Exception e)
				{
					ExceptionHandler.HandleException(e);
				}

				return Color.Black;
			}
		}

		public Color MlbButtonColor
		{
			get
			{
				try
				{
					return ButtonColor("MLB");
				}
				catch (Exception e)
				{
					ExceptionHandler.HandleException(e);
				}

				return Color.Black;
			}
		}

		public Color NhlButtonColor
		{
			get
			{
				try
				{
					return ButtonColor("NHL");
				}
				catch (Exception e)
				{
					ExceptionHandler.HandleException(e);
				}
				return Color.Black;
			}
		}

		public Color ButtonColor(string sport)
		{
			try
			{
				// String == is ordinal: with SelectedSport "NBA", NbaButtonColor is red and the
				// other five are green; with no sport selected, all six are green.
				return SelectedSport == sport ? Color.Red : Color.FromHex("#22C064");
			}
			catch (Exception e)
			{
				ExceptionHandler.HandleException(e);
			}

			return Color.Black;
		}

		#endregion

		#region - Private Methods -

		/// <summary>
		/// SelectedSport is set before the await so the buttons recolor at once; if GetFavorites
		/// throws, the catch clears IsBusy but the new sport stays selected over the old list.
		/// </summary>
		async void FilterSport(string sportName)
		{
			try
			{
				IsBusy = true;
				SelectedSport = sportName;
				Favorites = await Favorite.GetFavorites(sportName);
				IsBusy = false;
			}
			catch (Exception e)
			{
				IsBusy = false;
				ExceptionHandler.HandleException(e);
			}
		}

		#endregion
	}
}
