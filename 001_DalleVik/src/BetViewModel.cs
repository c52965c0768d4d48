/*
 * Backs the page for one match. LoadData fetches the match from the id the page was opened with,
 * then the signed-in account, then whether that account has an alert on the match. The three bet
 * commands add a line for the chosen line id to the shared BetTicket.Instance and then ask for
 * BetTicketPage. The alert command toggles the alert on the loaded match, and the stats command
 * asks for TeamStatsPage with a team id. Every bindable property raises PropertyChanged only when
 * its value changes, and the bet and alert commands act on whatever Match LoadData has stored by
 * the time they run.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Toasts.Forms.Plugin.Abstractions;
using Xamarin.Forms;

namespace DalleVik
{
    public class BetViewModel : BaseViewModel
    {
        /// <summary>
        /// These backing fields stay null until the constructor fills the commands or LoadData
        /// fills the match.
        /// </summary>
        ICommand _betOverUnderCommand;
        ICommand _betSpreadCommand;
        ICommand _betStraightUpCommand;
        ICommand _matchAlertToggleCommand;
        ICommand _viewStatsCommand;
        Match _match;

        /// <summary>
        /// The commands are built once here. Each generic argument sets the type the bound
        /// CommandParameter must have: an optional line id for the three bet commands and a plain
        /// team id for stats. If one construction throws, ExceptionHandler gets it and the commands
        /// after it stay null.
        /// </summary>
        public BetViewModel()
        {
            try
            {
                BetOverUnderCommand = new Command<int?>(PlaceBetOverUnder);
                BetSpreadCommand = new Command<int?>(PlaceBetSpread);
                BetStraightUpCommand = new Command<int?>(PlaceBetStraightUp);
                MatchAlertToggleCommand = new Command(MatchAlertToggle);
                ViewStatsCommand = new Command<int>(ViewStats);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        public ICommand BetOverUnderCommand
        {
            get { return _betOverUnderCommand; }
            // The setter is protected, so only this class or a subclass can replace the command.
            // Assigning the same instance again raises no notification.
            protected set
            {
                if (_betOverUnderCommand == value)
                    return;

                _betOverUnderCommand = value;

                OnPropertyChanged(new PropertyChangedEventArgs(nameof(BetOverUnderCommand)));
            }
        }

        public ICommand BetSpreadCommand
        {
            get { return _betSpreadCommand; }
            protected set
            {
                if (_betSpreadCommand == value)
                    return;

                _betSpreadCommand = value;

                OnPropertyChanged(new PropertyChangedEventArgs(nameof(BetSpreadCommand)));
            }
        }

        public ICommand BetStraightUpCommand
        {
            get { return _betStraightUpCommand; }
            protected set
            {
                if (_betStraightUpCommand == value)
                    return;

                _betStraightUpCommand = value;

                OnPropertyChanged(new PropertyChangedEventArgs(nameof(BetStraightUpCommand)));
            }
        }

        public ICommand MatchAlertToggleCommand
        {
            get { return _matchAlertToggleCommand; }
            protected set
            {
                if (_matchAlertToggleCommand == value)
                    return;

                _matchAlertToggleCommand = value;

                OnPropertyChanged(new PropertyChangedEventArgs(nameof(MatchAlertToggleCommand)));
            }
        }

        public ICommand ViewStatsCommand
        {
            get { return _viewStatsCommand; }
            protected set
            {
                if (_viewStatsCommand == value)
                    return;

                _viewStatsCommand = value;

                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ViewStatsCommand)));
            }
        }

        /// <summary>
        /// LoadData sets it from the match id the page is opened with; the commands read
        /// Match.MatchId or pass Match on.
        /// </summary>
        public Match Match
        {
            get
            {
                try
                {
                    return _match;
                }
                catch (Exception ex)
                {
                    ExceptionHandler.HandleException(ex);
                }
                return default(Match);
            }

            set
            {
                try
                {
                    // This check keeps a repeated assignment of the same match from notifying the
                    // page again.
                    if (_match != value)
                    {
                        _match = value;

                        OnPropertyChanged(new PropertyChangedEventArgs(nameof(Match)));
                        OnPropertyChanged(new PropertyChangedEventArgs(nameof(Match)));
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.HandleException(ex);
                }
            }
        }

        /// <summary>
        /// Bindable opacity for the away spread choice, 0 until it is set. Like the other opacity
        /// values below, it notifies only on a real change.
        /// </summary>
        private decimal _awaySpreadOpacity;
        public decimal AwaySpreadOpacity
        {
            get
            {
                return _awaySpreadOpacity;
            }

            set
            {
                if (_awaySpreadOpacity == value)
                    return;

                _awaySpreadOpacity = value;

                OnPropertyChanged(new PropertyChangedEventArgs(nameof(AwaySpreadOpacity)));
            }
        }

        private decimal _homeSpreadOpacity;
        public decimal HomeSpreadOpacity
        {
            get
            {
                return _homeSpreadOpacity;
            }

            set
            {
                if (_homeSpreadOpacity == value)
                    return;

                _homeSpreadOpacity = value;

                OnPropertyChanged(new PropertyChangedEventArgs(nameof(HomeSpreadOpacity)));
            }
        }

        private decimal _awayStraightUpOpacity;
        public decimal AwayStraightUpOpacity
        {
            get
            {
                return _awayStraightUpOpacity;
            }

            set
            {
                if (_awayStraightUpOpacity == value)
                    return;

                _awayStraightUpOpacity = value;

                OnPropertyChanged(new PropertyChangedEventArgs(nameof(AwayStraightUpOpacity)));
            }
        }

        private decimal _homeStraightUpOpacity;
        public decimal HomeStraightUpOpacity
        {
            get
            {
                return _homeStraightUpOpacity;
            }

            set
            {
                if (_homeStraightUpOpacity == value)
                    return;

                _homeStraightUpOpacity = value;

                OnPropertyChanged(new PropertyChangedEventArgs(nameof(HomeStraightUpOpacity)));
            }
        }

        private decimal _overOpacity;
        public decimal OverOpacity
        {
            get
            {
                return _overOpacity;
            }

            set
            {
                if (_overOpacity == value)
                    return;

                _overOpacity = value;

                OnPropertyChanged(new PropertyChangedEventArgs(nameof(OverOpacity)));
            }
        }

        private decimal _underOpacity;
        public decimal UnderOpacity
        {
            get
            {
                return _underOpacity;
            }

            set
            {
                if (_underOpacity == value)
                    return;

                _underOpacity = value;

                OnPropertyChanged(new PropertyChangedEventArgs(nameof(UnderOpacity)));
            }
        }

        /// <summary>
        /// Starts false, so the odds are reported hidden until something sets it.
        /// </summary>
        private bool _showOdds = false;
        public bool ShowOdds
        {
            get
            {
                return _showOdds;
            }

            set
            {
                if (_showOdds == value)
                    return;

                _showOdds = value;

                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ShowOdds)));
            }
        }

        private bool _showOddsNotification = false;
        public bool ShowOddsNotification
        {
            get
            {
                return _showOddsNotification;
            }

            set
            {
                if (_showOddsNotification == value)
                    return;

                _showOddsNotification = value;

                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ShowOddsNotification)));
            }
        }

        /// <summary>
        /// Reflects whether the signed-in account has an alert on this match; in this class only
        /// LoadData writes it.
        /// </summary>
        private bool _matchAlertActive;
        public bool MatchAlertActive
        {
            get
            {
                return _matchAlertActive;
            }

            set
            {
                if (_matchAlertActive == value)
                    return;

                _matchAlertActive = value;

                OnPropertyChanged(new PropertyChangedEventArgs(nameof(MatchAlertActive)));
            }
        }

        /// <summary>
        /// Loads the match, then looks up whether the signed-in user has an alert on it and lights
        /// the toggle if so.
        /// </summary>
        protected async override void LoadData()
        {
            // Because the method is async void, the base class cannot await it. Every exception is
            // caught here, so a failure leaves Match and MatchAlertActive as they were after the
            // last step that succeeded.
            try
            {
                // Parameter must hold a boxed int. Any other value makes the cast throw; the catch
                // handles it and Match keeps its previous value. Match has to be set here before
                // the alert lookup below reads Match.MatchId.
                Match = await Match.GetMatch((int)Parameter);

                #region Set account match alert

                // With no account, the alert flag is left as it was, which is false on the first
                // load.
                Account account = await Account.GetAccount();

                if (account != null)
                {
                    int? matchAlertID = await account.GetMyMatchAlert(Match.MatchId);

                    // On when an alert is found, off when none is.
                    MatchAlertActive = matchAlertID.HasValue;
                }

                #endregion
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// The over/under line id goes in the second argument of AddBetTicketLine. The spread and
        /// straight-up methods below pass nulls first, so their id lands in the third or fourth
        /// argument. The argument position therefore selects the bet type. A null id is passed on
        /// unchanged.
        /// </summary>
        private void PlaceBetOverUnder(int? lineOverUnderID)
        {
            try
            { 
                // The line is added before navigation, so if AddBetTicketLine throws, the catch
                // runs and BetTicketPage is not requested.
                BetTicket.Instance.AddBetTicketLine(Match, lineOverUnderID);

                Messages.RequestPageSend(this, typeof(BetTicketPage));
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        private void PlaceBetSpread(int? lineSpreadID)
        {
            try
            { 
                BetTicket.Instance.AddBetTicketLine(Match, null, lineSpreadID);

                Messages.RequestPageSend(this, typeof(BetTicketPage));

            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        private void PlaceBetStraightUp(int? lineStraightUpID)
        {
            try
            { 
                BetTicket.Instance.AddBetTicketLine(Match, null, null, lineStraightUpID);

                Messages.RequestPageSend(this, typeof(BetTicketPage));
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Because the method is async void, callers cannot await it, and every failure ends in the
        /// catch below. If LoadData has not yet stored a match, Match is null and the call throws
        /// into that catch.
        /// </summary>
        private async void MatchAlertToggle()
        {
            try
            {
                // If ToggleMatchAlert throws, the catch resets IsBusy too.
                IsBusy = true;

                // This method does not update MatchAlertActive.
                await Match.ToggleMatchAlert();

                IsBusy = false;
            }
            catch (Exception ex)
            {
                IsBusy = false;
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// The team id bound as the command parameter is passed on as the page parameter for
        /// TeamStatsPage.
        /// </summary>
        private void ViewStats(int teamID)
        {
            try
            {
                Messages.RequestPageSend(this, typeof(TeamStatsPage), teamID);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
    }
}
