/*
 * Backs a team statistics screen: it loads a team's games page by page, sorts them into per-season
 * TeamMatchGroup objects in GroupedMatches, and offers a command that closes the modal. LoadData
 * reads the team id from Parameter and fetches PageSize games at Offset. It then adds each game to
 * the group for its season, recomputes every group's header, and advances CurrentPage.
 * LoadMoreData and ReloadData both end by calling LoadData, so all fetching goes through that one
 * method.
 */
namespace DalleVik
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Input;

    using Xamarin.Forms;

    public class TeamStatsViewModel : BaseViewModel
    {
        private ICommand cancelCommand;

        private string teamName;

        private bool noMatches;

        public TeamStatsViewModel()
        {
            try
            {
                // CancelCommand runs Cancel, which pops the modal page.
                this.CancelCommand = new Command(this.Cancel);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                return this.cancelCommand;
            }

            protected set
            {
                if (this.cancelCommand != value)
                {
                    this.cancelCommand = value;

                    this.OnPropertyChanged(new PropertyChangedEventArgs("CancelCommand"));
                }
            }
        }

        public string TeamName
        {
            get
            {
                return this.teamName;
            }

            set
            {
                if (string.Equals(this.teamName, value))
                {
                    return;
                }

                this.teamName = value;

                this.OnPropertyChanged(new PropertyChangedEventArgs("TeamName"));
            }
        }

        public ObservableCollection<TeamMatchGroup> GroupedMatches
        {
            get
            {
                try
                {
                    return this.groupedMatches;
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
                    // The event fires only when a different collection instance is assigned.
                    // Adding groups to the current collection relies on ObservableCollection's own
                    // change events.
                    if (this.groupedMatches != value)
                    {
                        this.groupedMatches = value;

                        this.OnPropertyChanged(new PropertyChangedEventArgs("GroupedMatches"));
                        this.OnPropertyChanged(new PropertyChangedEventArgs("GroupedMatches"));
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.HandleException(ex);
                }
            }
        }

        /// <summary>
        /// Nothing is stored: the getter returns null, and setting a non-null match only raises
        /// PropertyChanged for SelectedMatch.
        /// </summary>
        public Match SelectedMatch
        {
            get
            {
                try
                {
                    return null;
                }
                catch (Exception ex)
                {
                    ExceptionHandler.HandleException(ex);
                }

                return null;
            }

            set
            {
                if (this.SelectedMatch != value)
                {
                    try
                    {
                        value = null;
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.HandleException(ex);

                        return;
                    }

                    this.OnPropertyChanged(new PropertyChangedEventArgs("SelectedMatch"));
                }
            }
        }

        public bool NoMatches
        {
            get
            {
                return this.noMatches;
            }

            set
            {
                if (this.noMatches == value)
                {
                    return;
                }

                this.noMatches = value;

                this.OnPropertyChanged(new PropertyChangedEventArgs("NoMatches"));
            }
        }

        /// <summary>
        /// Runs when CancelCommand executes and closes the screen through PopModal.
        /// </summary>
        private async void Cancel()
        {
            try
            {
                this.PopModal();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Starting with an empty collection lets LoadData add groups before any reload has
        /// happened.
        /// </summary>
        private ObservableCollection<TeamMatchGroup> groupedMatches = new ObservableCollection<TeamMatchGroup>();

        /// <summary>
        /// Page 1 is the first page, which matches the documented counting from 1.
        /// </summary>
        private int currentPage = 1;

        private bool dataLoaded;

        /// <summary>
        /// The next page of games to load, counted from 1.
        /// </summary>
        public int CurrentPage
        {
            get
            {
                return this.currentPage;
            }

            set
            {
                if (this.currentPage != value)
                {
                    this.currentPage = value;

                    this.OnPropertyChanged(new PropertyChangedEventArgs("CurrentPage"));
                }
            }
        }

        public int PageSize
        {
            get
            {
                return 20;
            }
        }

        public int Offset
        {
            get
            {
                // Page 1 gives offset 0 and page 3 gives (3 - 1) * 20 = 40.
                return (this.CurrentPage - 1) * this.PageSize;
            }
        }

        public bool DataLoaded
        {
            get
            {
                return this.dataLoaded;
            }

            set
            {
                if (this.dataLoaded != value)
                {
                    this.dataLoaded = value;

                    this.OnPropertyChanged(new PropertyChangedEventArgs("DataLoaded"));
                }
            }
        }

        protected override async void LoadData()
        {
            try
            {
                // A page number of zero or below is not fetched but passed to LoadMoreData.
                if (this.CurrentPage <= 0)
                {
                    this.LoadMoreData();

                    return;
                }

                // Parameter must hold a boxed int team id. If the request fails, the null list
                // makes the loop throw into the catch below, so CurrentPage stays put and the same
                // page is requested next time.
                List<TeamMatch> list = await TeamMatch.GetTeamMatches((int)this.Parameter, this.PageSize, this.Offset);
            
                foreach (TeamMatch match in list)
                {
                    // Groups appear in the order their season's first game arrives. A season that
                    // spans two pages gets its later games appended to the group that already
                    // exists.
                    TeamMatchGroup group = this.GroupedMatches.FirstOrDefault(g => g.SeasonId == match.SeasonId);

                    if (group == null)
                    {
                        group = new TeamMatchGroup(match.SeasonId);

                        this.GroupedMatches.Add(group);
                    }

                    group.Add(match);
                }

                // Every group is recomputed, not only the ones this page touched, because any
                // group may have gained games.
                foreach (TeamMatchGroup group in this.groupedMatches)
                {
                    group.FinishedLoading();
                }

                // The page advances only after a page has been processed, so the next call fetches
                // the following Offset.
                ++this.CurrentPage;

                this.DataLoaded = true;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        protected override async void LoadMoreData()
        {
            try
            {
                // The message is set before loading. CurrentPage was already advanced by the
                // previous load, so LoadData fetches the next page.
                this.LoadingMessage = "Fetching more games...";

                // LoadData is async void and is not awaited, so its errors are handled by its own
                // catch and not this one.
                this.LoadData();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Replaces the groups, which the view is told of, and loads again from the first page.
        /// </summary>
        protected override async void ReloadData()
        {
            try
            {
                this.GroupedMatches = new ObservableCollection<TeamMatchGroup>();
                // Resetting to page 1 makes Offset 0 for the fresh load.
                this.CurrentPage = 1;

                this.LoadData();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
    }
}
