/*
 * Lists free-play matches grouped into one section per start day, and opens a match's page when
 * one is picked. Browsed matches are fetched 20 at a time and kept in allLoadedMatches, whose
 * count is the offset of the next page. Search hits go only into GroupedMatches, so emptying the
 * search text regroups the cached matches without a fetch. Toggling PastSelected empties the cache
 * and runs ReloadData, which replaces the groups and then calls SearchData or LoadData depending
 * on whether SearchText is blank. The sport and favorites filters come from the
 * FreePlayGamesViewModelArguments passed as Parameter, read again on each fetch.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace DalleVik
{
    public class FreePlayGamesViewModel : BaseViewModel
    {
        #region Fields

        /// <summary>
        /// Day groups the view binds to; reloads and cleared searches replace this collection with
        /// a new one rather than emptying it, and each change raises a change event.
        /// </summary>
        ObservableCollection<MatchGroup> groupedMatches = new ObservableCollection<MatchGroup>();
        ICommand pastSelectedCommand;
        bool pastSelected;
        bool sportSelected;
        /// <summary>
        /// Browsed matches in the order their pages arrived; its Count is the offset of the next
        /// page, so anything that empties it restarts paging from the first match.
        /// </summary>
        List<Match> allLoadedMatches = new List<Match>();
        Match selectedMatch;
        /// <summary>
        /// Starts empty rather than null, so the first LoadData passes its no-search check and
        /// fetches the first page.
        /// </summary>
        string searchText = string.Empty;
        bool noMatches;

        #endregion

        #region Constructors

        public FreePlayGamesViewModel()
        {
            try
            {
                // The command only flips PastSelected; the property setter does the cache clearing
                // and the reload, so the command itself fetches nothing.
                PastSelectedCommand = new Command(() => { PastSelected = !PastSelected; });
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        #endregion

        #region Properties

        public ICommand PastSelectedCommand
        {
            get { return pastSelectedCommand; }
            protected set
            {
                if (pastSelectedCommand == value) return;
                pastSelectedCommand = value;
                OnPropertyChanged(new PropertyChangedEventArgs("PastSelectedCommand"));
            }
        }

        public bool PastSelected
        {
            get
            {
                try
                {
                    return pastSelected;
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
                    // Setting the value it already has does nothing, so no cache clear and no
                    // reload happen.
                    if (pastSelected != value)
                    {
                        pastSelected = value;
                        OnPropertyChanged(new PropertyChangedEventArgs("PastSelected"));
                        OnPropertyChanged(new PropertyChangedEventArgs("PastSelected"));
                        // The cached games are of the other kind now, search or not.
                        allLoadedMatches.Clear();
                        ReloadData();
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.HandleException(ex);
                }
            }
        }

        public bool SportSelected
        {
            get { return sportSelected; }
            set
            {
                if (sportSelected == value) return;
                sportSelected = value;
                OnPropertyChanged(new PropertyChangedEventArgs("SportSelected"));
            }
        }

        public ObservableCollection<MatchGroup> GroupedMatches
        {
            get
            {
                try
                {
                    return groupedMatches;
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
                    if (groupedMatches != value)
                    {
                        groupedMatches = value;
                        OnPropertyChanged(new PropertyChangedEventArgs("GroupedMatches"));
                        OnPropertyChanged(new PropertyChangedEventArgs("GroupedMatches"));
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.HandleException(ex);
                }
            }
        }

        public Match SelectedMatch
        {
            get
            {
                try
                {
                    return selectedMatch;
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
                    // Navigation happens only for a new, non-null match.
                    if (selectedMatch != value)
                    {
                        selectedMatch = value;
                        OnPropertyChanged(new PropertyChangedEventArgs("SelectedMatch"));
                        OnPropertyChanged(new PropertyChangedEventArgs("SelectedMatch"));
                        if (selectedMatch != null)
                        {
                            // A match that has started opens its summary page and one that has not
                            // opens the bet page; both receive the MatchId as the page parameter.
                            if (selectedMatch.Started)
                            {
                                Messages.RequestPageSend(this, typeof(FreePlayMatchSummaryPage), selectedMatch.MatchId);
                            }
                            else
                            {
                                Messages.RequestPageSend(this, typeof(BetPage), selectedMatch.MatchId);
                            }
                        }
                    }
                    // Runs after every set, even a repeat or a null, so the list shows no
                    // selection afterwards and tapping the same match again is a new change that
                    // navigates again.
                    selectedMatch = null;
                    OnPropertyChanged(new PropertyChangedEventArgs("SelectedMatch"));
                }
                catch (Exception ex)
                {
                    ExceptionHandler.HandleException(ex);
                }
            }
        }

        public string SearchText
        {
            get
            {
                try
                {
                    return searchText;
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
                    if (searchText != value)
                    {
                        searchText = value;
                        OnPropertyChanged(new PropertyChangedEventArgs("SearchText"));
                        OnPropertyChanged(new PropertyChangedEventArgs("SearchText"));
                        // A null, empty or whitespace value rebuilds the groups from the cache
                        // with no fetch; a non-blank value only stores the text, and the groups
                        // change when SearchData or ReloadData runs.
                        if (string.IsNullOrWhiteSpace(searchText))
                        {
                            GroupedMatches = new ObservableCollection<MatchGroup>();
                            AddMatchesToGroup(allLoadedMatches);
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.HandleException(ex);
                }
            }
        }

        public bool NoMatches
        {
            get { return noMatches; }
            set
            {
                if (noMatches == value) return;
                noMatches = value;
                OnPropertyChanged(new PropertyChangedEventArgs("NoMatches"));
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Only loads when there is no search text; with search text, ReloadData sends the request
        /// through SearchData. A page opened with no arguments (the home page, the footer) lists the
        /// default sport.
        /// </summary>
        protected async override void LoadData()
        {
            try
            {
                var args = this.Parameter as FreePlayGamesViewModelArguments ?? new FreePlayGamesViewModelArguments();
                // Called with null before the fetch, on every load including each further page.
                Contest.SetContestMode(null);

                if (SearchText == null || SearchText == string.Empty)
                {
                    // For example, after two full pages Count is 40, so the next call asks for
                    // matches 40 to 59; search hits never enter the cache, so they do not move
                    // this offset.
                    var tempList = new List<Match>();
                    // Asks for the 20 after the matches already loaded, so calling it again for
                    // more data fetches the next page.
                    var matches = await Match.GetMatches(
                        args.Sport ?? "soccer",
                        favorites: args.Favorites,
                        completed: PastSelected,
                        limit: 20,
                        offset: allLoadedMatches.Count);
                    // A null result adds nothing, so the cache size and the next offset stay the
                    // same.
                    if (matches != null)
                        tempList.AddRange(matches);

                    // The new results are both cached and grouped; a reload empties the cache first.
                    allLoadedMatches.AddRange(tempList);
                    AddMatchesToGroup(tempList);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Reuses LoadData without clearing the cache, so the offset moves past pages already shown
        /// and new matches join the day groups already on screen. LoadData is not awaited; this
        /// method continues as soon as it reaches its first await.
        /// </summary>
        protected async override void LoadMoreData()
        {
            try
            {
                LoadingMessage = "Fetching more games...";
                LoadData();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        protected override void ReloadData()
        {
            try
            {
                // The groups are replaced before fetching, so results from a different filter
                // never mix with the old groups in view; a load empties the cache too.
                this.GroupedMatches = new ObservableCollection<MatchGroup>();

                // Whitespace-only text counts as no search here, matching the SearchText setter.
                if (!string.IsNullOrWhiteSpace(SearchText))
                {
                    // The cache is kept on this path, so clearing the search later brings back the
                    // browsed list.
                    SearchData();
                }
                else
                {
                    allLoadedMatches.Clear();
                    LoadData();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        protected async override void SearchData()
        {
            try
            {
                var args = this.Parameter as FreePlayGamesViewModelArguments ?? new FreePlayGamesViewModelArguments();

                // Repeats the blank check so a call without search text changes nothing.
                if (!string.IsNullOrWhiteSpace(SearchText))
                {
                    var tempList = new List<Match>();
                    // Offset 0 and limit 20: each search asks only for the first 20 hits and
                    // starts from the first hit again every time.
                    var matches = await Match.GetMatches(
                        args.Sport ?? "soccer",
                        favorites: args.Favorites,
                        completed: PastSelected,
                        limit: 20,
                        offset: 0,
                        searchTerms: SearchText);
                    if (matches != null)
                        tempList.AddRange(matches);

                    // Search hits are only grouped; the cache keeps the browsed matches.
                    AddMatchesToGroup(tempList);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Adds each match to the group whose Title is its StartDate in the current culture's long
        /// date pattern, creating the group on first use. A match with no StartDate falls into the
        /// group for DateTime.MinValue. Groups appear in the order their first match arrives, and
        /// matches keep their arrival order within a group. Each match scans the existing groups
        /// one by one. If a match throws, the matches before it stay grouped and the rest are
        /// skipped.
        /// </summary>
        void AddMatchesToGroup(List<Match> matches)
        {
            try
            {
                foreach (Match match in matches)
                {
                    string title = match.StartDate.GetValueOrDefault().ToString("D");
                    var existingMatchGroup = GroupedMatches.FirstOrDefault(g => g.Title == title);
                    if (existingMatchGroup == null)
                    {
                        existingMatchGroup = new MatchGroup(title);
                        GroupedMatches.Add(existingMatchGroup);
                    }
                    existingMatchGroup.Add(match);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        #endregion
    }

    /// <summary>
    /// Parameter for the games page: a null Sport is fetched as "soccer", and Favorites, null
    /// included, is passed to GetMatches unchanged.
    /// </summary>
    public class FreePlayGamesViewModelArguments
    {
        public FreePlayGamesViewModelArguments()
        {
        }

        public string Sport { get; set; }
        public bool? Favorites { get; set; }
    }
}
