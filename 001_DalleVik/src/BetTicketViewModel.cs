using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace DalleVik
{
    /// <summary>
    /// The bet ticket screen: the shared ticket's lines grouped by match, the amount staked, and
    /// the command that places the whole ticket as one bet.
    /// </summary>
    public class BetTicketViewModel : BaseViewModel
    {
        #region Fields

        ObservableCollection<BetTicketLineGroup> groupedLines = new ObservableCollection<BetTicketLineGroup>();
        ICommand placeBetCommand;
        string amount;

        #endregion

        #region Constructors

        public BetTicketViewModel()
        {
            try
            {
                PlaceBetCommand = new Command(PlaceBet);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        #endregion

        #region Properties

        public ICommand PlaceBetCommand
        {
            get { return placeBetCommand; }
            protected set
            {
                if (placeBetCommand == value) return;
                placeBetCommand = value;
                OnPropertyChanged(new PropertyChangedEventArgs("PlaceBetCommand"));
            }
        }

        public ObservableCollection<BetTicketLineGroup> GroupedLines
        {
            get
            {
                try
                {
                    return groupedLines;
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
                    if (groupedLines != value)
                    {
                        groupedLines = value;
                        OnPropertyChanged(new PropertyChangedEventArgs("GroupedLines"));
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.HandleException(ex);
                }
            }
        }

        /// <summary>
        /// The stake as typed; the shared ticket, which is the body of the bet request, keeps its
        /// value, and text that is not a number (a cleared field too) stakes 0.
        /// </summary>
        public string Amount
        {
            get
            {
                try
                {
                    return amount ?? BetTicket.Instance.Amount.ToString();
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
                    if (amount != value)
                    {
                        amount = value;
                        decimal stake;
                        decimal.TryParse(value, out stake);
                        BetTicket.Instance.Amount = stake;
                        OnPropertyChanged(new PropertyChangedEventArgs("Amount"));
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.HandleException(ex);
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// One group per match, in the order the matches were first picked.
        /// </summary>
        protected override async void LoadData()
        {
            try
            {
                GroupedLines = new ObservableCollection<BetTicketLineGroup>(
                    BetTicket.Instance.Lines.GroupBy(l => l.MatchID).Select(g => new BetTicketLineGroup(g.First().Match, g)));
                OnPropertyChanged(new PropertyChangedEventArgs("Amount"));
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// A refusal (validation_error) is thrown before Bet.PlaceBet clears the ticket, so it shows
        /// as an alert and the lines stay; a placed bet closes the page and shows the server's
        /// message.
        /// </summary>
        async void PlaceBet()
        {
            try
            {
                var result = await Bet.PlaceBet(BetTicket.Instance);

                if (result.Exception == null)
                {
                    Messages.BetLinesChangedSend(this);
                    Messages.BetPlacedSend(this);
                    PopModal();
                    await ShowMessage("Bet Placed", result.Data["message"].ToString());
                }
            }
            catch (WebValidationException ex)
            {
                await DisplayAlert(ex);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        #endregion
    }
}
