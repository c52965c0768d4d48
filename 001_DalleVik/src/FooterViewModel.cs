/*
 * A view model for the footer bar. It shows the account name and level, the bet ticket's line
 * count, a countdown to the next game and the player's ranking, and has three commands that ask
 * for pages through Messages.RequestPageSend. The account, the next game's date and the ranking
 * are static, so every instance shares them. LoadData and the message handlers fill them in.
 * SubscribeMessages wires the handlers, sends two messages at once to pull fresh state, and starts
 * a one-second timer that recomputes the countdown; UnsubscribeMessages removes the handlers and
 * ends that timer.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using System.ComponentModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace DalleVik
{
    public class FooterViewModel : BaseViewModel
    {
        ICommand showBetTicketCommand;
        ICommand showBaseballCardCommand;
        ICommand showUpcomingMatchesCommand;

        /// <summary>
        /// These static fields are shared by every FooterViewModel instance, so a new footer starts
        /// from whatever the last load or handler left here, and its constructor can already show a
        /// countdown.
        /// </summary>
        static Nullable<DateTime> upcomingMatchDate;
        static Account account = null;
        static Leader accountRanking;

        /// <summary>
        /// Holds a single space whenever there is no date, the same text AccountDisplay gives when
        /// no account is loaded.
        /// </summary>
        string upcomingMatchCountDown = " ";

        /// <summary>
        /// Each call to SubscribeMessages or UnsubscribeMessages increments this counter, and each
        /// timer remembers the value it started with. For example, subscribing sets it to 1 and
        /// unsubscribing makes it 2; on its next tick the timer sees 1 != 2, returns false and
        /// stops.
        /// </summary>
        int timerGeneration;

        public FooterViewModel()
        {
            try
            {
                ShowBetTicketCommand = new Command(ShowBetTicket);
                ShowBaseballCardCommand = new Command(ShowBaseballCard);
                ShowUpcomingMatchesCommand = new Command(ShowUpcomingMatches);

                // Fills the countdown at once from the shared date, so the footer does not wait
                // for the first timer tick.
                UpdateUpcomingMatchProperties();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        public ICommand ShowBetTicketCommand
        {
            get
            {
                return showBetTicketCommand;
            }
            protected set
            {
                // Commands are compared by reference, so assigning the same instance again raises
                // no change notification.
                if (showBetTicketCommand == value)
                {
                    return;
                }
                showBetTicketCommand = value;
                OnPropertyChanged(new PropertyChangedEventArgs("ShowBetTicketCommand"));
            }
        }

        public ICommand ShowBaseballCardCommand
        {
            get
            {
                return showBaseballCardCommand;
            }
            protected set
            {
                if (showBaseballCardCommand == value)
                {
                    return;
                }
                showBaseballCardCommand = value;
                OnPropertyChanged(new PropertyChangedEventArgs("ShowBaseballCardCommand"));
            }
        }

        public ICommand ShowUpcomingMatchesCommand
        {
            get
            {
                return showUpcomingMatchesCommand;
            }
            protected set
            {
                if (showUpcomingMatchesCommand == value)
                {
                    return;
                }
                showUpcomingMatchesCommand = value;
                OnPropertyChanged(new PropertyChangedEventArgs("ShowUpcomingMatchesCommand"));
            }
        }

        public Account Account
        {
            get
            {
                try
                {
                    return account;
                }
                catch (Exception ex)
                {
                    ExceptionHandler.HandleException(ex);
                }
                return null;
            }
        }

        public string AccountDisplay
        {
            get
            {
                try
                {
                    if (Account != null)
                    {
                        // Example: level "gold" and username "player1" give "GOLD MEMBER -
                        // PLAYER1"; a blank or whitespace level gives just "PLAYER1".
                        if (!string.IsNullOrWhiteSpace(Account.AccountLevel))
                        {
                            return string.Format("{0} MEMBER - {1}", Account.AccountLevel.ToUpper(), Account.Username.ToUpper());
                        }
                        else
                        {
                            return Account.Username.ToUpper();
                        }
                    }

                    return " ";
                }
                catch (Exception ex)
                {
                    ExceptionHandler.HandleException(ex);
                }
                return null;
            }
        }

        public bool LinesAvailable
        {
            get
            {
                try
                {
                    // Reads the shared bet ticket on every get, so a binding sees a new count only
                    // when a change event makes it read again, which BetLinesChanged provides.
                    return BetTicket.Instance.Lines.Count > 0;
                }
                catch (Exception ex)
                {
                    ExceptionHandler.HandleException(ex);
                }
                return false;
            }
        }

        public string LinesDisplay
        {
            get
            {
                try
                {
                    // Only counts above one take the plural: 3 gives "3 Lines", while 1 and 0 both
                    // take the singular form.
                    if (BetTicket.Instance.Lines.Count > 1)
                    {
                        return string.Format("{0} Lines", BetTicket.Instance.Lines.Count);
                    }
                    else
                    {
                        return string.Format("{0} Line", BetTicket.Instance.Lines.Count);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.HandleException(ex);
                }
                return null;
            }
        }

        public string UpcomingMatchCountDown
        {
            get
            {
                try
                {
                    return upcomingMatchCountDown;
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
                    if (upcomingMatchCountDown != value)
                    {
                        upcomingMatchCountDown = value;
                        OnPropertyChanged(new PropertyChangedEventArgs("UpcomingMatchCountDown"));
                        OnPropertyChanged(new PropertyChangedEventArgs("UpcomingMatchCountDown"));
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.HandleException(ex);
                }
            }
        }

        public Nullable<DateTime> UpcomingMatchDate
        {
            get
            {
                try
                {
                    return upcomingMatchDate;
                }
                catch (Exception ex)
                {
                    ExceptionHandler.HandleException(ex);
                }
                return null;
            }
        }

        public Leader AccountRanking
        {
            get
            {
                try
                {
                    return accountRanking;
                }
                catch (Exception ex)
                {
                    ExceptionHandler.HandleException(ex);
                }
                return null;
            }
        }

        public override void SubscribeMessages()
        {
            try
            {
                Messages.AccountUpdatedSubscribe(this, AccountUpdated);
                Messages.BetLinesChangedSubscribe(this, BetLinesChanged);
                Messages.ContestSwitchedSubscribe(this, ContestSwitched);
                // These are sent after subscribing so that this instance's own handlers run at
                // once: the line properties are re-read and the ranking is reloaded. Every other
                // subscriber receives them as well.
                Messages.BetLinesChangedSend(this);
                Messages.ContestSwitchedSend(this);

                // The countdown ticks each second while this footer is shown; a later
                // UnsubscribeMessages or SubscribeMessages ends this timer.
                int generation = ++timerGeneration;
                Device.StartTimer(new TimeSpan(0, 0, 1), () =>
                {
                    UpdateUpcomingMatchProperties();
                    // Device.StartTimer repeats the callback for as long as it returns true.
                    return generation == timerGeneration;
                });
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        public override void UnsubscribeMessages()
        {
            try
            {
                Messages.AccountUpdatedUnsubscribe(this);
                Messages.BetLinesChangedUnsubscribe(this);
                Messages.ContestSwitchedUnsubscribe(this);
                timerGeneration++;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        void UpdateUpcomingMatchProperties()
        {
            try
            {
                // A null date, for example before LoadData has finished, shows a single space.
                if (UpcomingMatchDate == null)
                {
                    this.UpcomingMatchCountDown = " ";
                }
                else
                {
                    // The gap is measured against local time on each tick, so the text counts down
                    // one second per timer call.
                    TimeSpan ts = UpcomingMatchDate.Value - DateTime.Now;

                    // Days are only shown once a full day is left. For a gap of 1 day 2:03:04 this
                    // shows "01.02:03:04"; for 2:03:04 it shows "02:03:04". A date already past
                    // shows 00:00:00 until a new date is loaded.
                    if (ts < TimeSpan.Zero)
                        ts = TimeSpan.Zero;
                    if (ts.Days > 0)
                    {
                        // dd pads the day count to at least two digits, hh is the hours part (0 to
                        // 23) rather than total hours, and the backslashes escape the literal
                        // separators in a custom TimeSpan format.
                        this.UpcomingMatchCountDown = string.Format("{0:dd\\.hh\\:mm\\:ss} Until The Next Game!", ts);
                    }
                    else
                    {
                        this.UpcomingMatchCountDown = string.Format("{0:hh\\:mm\\:ss} Until The Next Game!", ts);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        protected async override void LoadData()
        {
            try
            {
                // The account and the date are fetched one after the other. If either call throws,
                // neither update below runs.
                var acct = await Account.GetAccount(null, false, true);
                var date = await Match.GetUpcomingMatchDate();

                // Storing the date raises no event; the running timer's next tick turns it into
                // countdown text. The account is then passed to AccountUpdated as if a message had
                // arrived with a null requester.
                UpcomingMatchUpdated(null, date);
                AccountUpdated(null, acct);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        protected void ShowBaseballCard()
        {
            try
            {
                // No request is made while the card page is already current.
                if ((NavigationPage.CurrentPage as BaseballCardPage) == null)
                {
                    Messages.RequestPageSend(this, typeof(BaseballCardPage), Account.AccountID);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        protected void ShowBetTicket()
        {
            try
            {
                Messages.RequestPageSend(this, typeof(BetTicketPage));
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        protected void ShowUpcomingMatches()
        {
            try
            {
                // Does nothing while either games page is current. Otherwise, if there is a
                // current contest the contest games page is requested, and if not the free play
                // page.
                if ((NavigationPage.CurrentPage as ContestGamesPage) == null && (NavigationPage.CurrentPage as FreePlayGamesPage) == null)
                {
                    if (Contest.GetCurrentContest() != null)
                    {
                        Messages.RequestPageSend(this, typeof(ContestGamesPage));
                    }
                    else
                    {
                        Messages.RequestPageSend(this, typeof(FreePlayGamesPage));
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        void BetLinesChanged(object requester)
        {
            try
            {
                OnPropertyChanged(new PropertyChangedEventArgs("BetTicket"));
                // LinesAvailable and LinesDisplay compute their values from BetTicket.Instance, so
                // raising their names is enough to refresh them.
                OnPropertyChanged(new PropertyChangedEventArgs("LinesAvailable"));
                OnPropertyChanged(new PropertyChangedEventArgs("LinesDisplay"));
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        void AccountUpdated(object requester, Account account)
        {
            try
            {
                // The account is written to the static field, so every footer instance reads it,
                // though only this instance raises the change events.
                FooterViewModel.account = account;
                OnPropertyChanged(new PropertyChangedEventArgs("Account"));
                OnPropertyChanged(new PropertyChangedEventArgs("AccountDisplay"));
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        void UpcomingMatchUpdated(object requester, Nullable<DateTime> date)
        {
            try
            {
                // Only stores the date; the countdown text changes on the next call to
                // UpdateUpcomingMatchProperties.
                upcomingMatchDate = date;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        async void ContestSwitched(object requester)
        {
            try
            {
                // The ranking is cleared and announced first, so bindings drop the previous
                // contest's ranking while the new one is fetched. A second notification follows
                // once it arrives. If the fetch throws, the ranking stays null.
                accountRanking = null;
                OnPropertyChanged(new PropertyChangedEventArgs("AccountRanking"));
                accountRanking = await Leaderboard.GetRanking();
                OnPropertyChanged(new PropertyChangedEventArgs("AccountRanking"));
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
    }
}
