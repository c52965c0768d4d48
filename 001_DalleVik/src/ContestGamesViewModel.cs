/*
 * Lists contest matches grouped by calendar day, paging through upcoming or past games 20 at a
 * time, or showing one set of search results. LoadData asks Match.GetMatches for the next page and
 * uses allLoadedMatches.Count as the offset. It appends each page to that cache and passes it to
 * AddMatchesToGroup, which files each match under a group titled with its long date. ReloadData
 * empties GroupedMatches and then either pages again or runs SearchData, whose results go only
 * into the groups and never into the cache. Toggling PastSelected or clearing SearchText rebuilds
 * the groups, so these paths keep the cache and the visible groups in step.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using System.Threading.Tasks;
using System.ComponentModel;

namespace DalleVik
{
    /// <summary>
    /// LoadData reads this from Parameter. It narrows the match request by sport and by favourites.
    /// </summary>
    public class ContestGamesViewModelArguments
    {
        public string Sport { get; set; }

        /// <summary>
        /// LoadData treats null and false alike; only true changes the favorites value it sends.
        /// </summary>
        public bool? Favorites { get; set; }
    }

    public class ContestGamesViewModel : BaseViewModel
    {
        [DebuggerBrowsable (DebuggerBrowsableState.Never)]
        private ICommand pastSelectedCommand;

        private bool pastSelected;

        [DebuggerBrowsable (DebuggerBrowsableState.Never)]
        private bool sportSelected;

        /// <summary>
        /// Starts empty so AddMatchesToGroup can add to it before any load. ReloadData and the
        /// SearchText setter replace it with a new instance rather than clearing it.
        /// </summary>
        private ObservableCollection<MatchGroup> groupedMatches = new ObservableCollection<MatchGroup> ();

        private Match selectedMatch;

        [DebuggerBrowsable (DebuggerBrowsableState.Never)]
        private bool noMatches;

        /// <summary>
        /// An empty or whitespace value means no search is active, and LoadData then pages
        /// normally.
        /// </summary>
        private string searchText = string.Empty;

        /// <summary>
        /// Holds every match fetched by paging, in arrival order. Its Count is the offset for the
        /// next page, and clearing the search regroups from it. Search results are never added
        /// here.
        /// </summary>
        private List<Match> allLoadedMatches = new List<Match> ();

        /// <summary>
        /// The command only flips PastSelected; the property setter does the reload.
        /// </summary>
        public ContestGamesViewModel ()
        {
            try
            {
                PastSelectedCommand = new Command (
                    () => 
                    {
                        PastSelected = !PastSelected;
                    });
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException (e);
            }
        }

        public ICommand PastSelectedCommand
        {
            get
            {
                return pastSelectedCommand;
            }
            protected set
            {
                if (pastSelectedCommand != value) 
                {
                    pastSelectedCommand = value;
                    OnPropertyChanged (new PropertyChangedEventArgs ("PastSelectedCommand"));
                }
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
                catch (Exception e)
                {
                    ExceptionHandler.HandleException (e);
                }
                return false;
            }
            set 
            {
                try
                {
                    if (pastSelected != value) 
                    {
                        pastSelected = value;
                        OnPropertyChanged (new PropertyChangedEventArgs ("PastSelected"));
                        OnPropertyChanged (new PropertyChangedEventArgs ("PastSelected"));

                        // Switching between past and upcoming changes the request arguments, so
                        // the visible groups are rebuilt instead of appended to, and the cached
                        // matches, of the other kind now, are dropped even during a search.
                        allLoadedMatches.Clear ();
                        ReloadData ();
                    }
                }
                catch (Exception e)
                {
                    ExceptionHandler.HandleException (e);
                }
            }
        }

        public bool SportSelected 
        {
            get 
            {
                return sportSelected;
            }
            set 
            {
                if (sportSelected != value) 
                {
                    sportSelected = value;
                    OnPropertyChanged (new PropertyChangedEventArgs ("SportSelected"));
                }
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
                catch (Exception e)
                {
                    ExceptionHandler.HandleException (e);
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
                        OnPropertyChanged (new PropertyChangedEventArgs ("GroupedMatches"));
                        OnPropertyChanged (new PropertyChangedEventArgs ("GroupedMatches"));
                    }
                }
                catch (Exception e)
                {
                    ExceptionHandler.HandleException (e);
                }
            }
        }

        /// <summary>
        /// A change raises notifications and asks for BetPage with the match's id; a null value
        /// requests no page.
        /// </summary>
        public Match SelectedMatch 
        {
            get 
            {
                try
                {
                    return selectedMatch;
                }
                catch (Exception e)
                {
                    ExceptionHandler.HandleException (e);
                }
                return null;
            }
            set 
            {
                try
                {
                    if (selectedMatch != value) 
                    {
                        OnPropertyChanged (new PropertyChangedEventArgs ("SelectedMatch"));

                        if (value != null)
                        {
                            Messages.RequestPageSend (this, typeof(BetPage), value.MatchId);
                        }
                    }
                }
                catch (Exception e)
                {
                    ExceptionHandler.HandleException (e);
                    return;
                }
                OnPropertyChanged (new PropertyChangedEventArgs ("SelectedMatch"));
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
                catch (Exception e)
                {
                    ExceptionHandler.HandleException (e);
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
                        OnPropertyChanged (new PropertyChangedEventArgs ("SearchText"));
                        OnPropertyChanged (new PropertyChangedEventArgs ("SearchText"));

                        // Clearing the search restores the paged list from the cache without a
                        // request. A non-empty term is only stored here; SearchData is reached
                        // through ReloadData.
                        if (string.IsNullOrWhiteSpace (searchText))
                        {
                            GroupedMatches = new ObservableCollection<MatchGroup> ();

                            AddMatchesToGroup (allLoadedMatches);
                        }
                    }
                }
                catch (Exception e)
                {
                    ExceptionHandler.HandleException (e);
                }
            }
        }

        /// <summary>
        /// Set by LoadData: a non-empty page clears it, and an empty page after earlier pages sets
        /// it.
        /// </summary>
        public bool IsLastPage
        {
            get
            {
                return isLastPage;
            }
            set
            {
                if (isLastPage != value) 
                {
                    isLastPage = value;
                    OnPropertyChanged (new PropertyChangedEventArgs ("IsLastPage"));
                }
            }
        }
        bool isLastPage;

        /// <summary>
        /// True only when the first page comes back empty; any non-empty page sets it false.
        /// </summary>
        public bool NoMatches
        {
            get
            {
                return noMatches;
            }
            set
            {
                if (noMatches != value) 
                {
                    noMatches = value;
                    OnPropertyChanged (new PropertyChangedEventArgs ("NoMatches"));
                }
            }
        }

        /// <summary>
        /// Fetches one page of 20 and appends it. The IsBusy check drops a call made while another
        /// load is still awaiting, such as one started by LoadMoreData. The finally block resets
        /// IsBusy and IsRefreshing whether the request succeeds or throws.
        /// </summary>
        protected override async void LoadData()
        {
            try
            {
                if (IsBusy)
                {
                    return;
                }

                try
                {
                    var args = Parameter as ContestGamesViewModelArguments;

                    IsBusy = true;
                    Task<List<Match>> task = null;
                    bool? favorites = null;

                    // When search text is set, the request ignores the arguments; searches are
                    // normally served by SearchData through ReloadData.
                    if (string.IsNullOrWhiteSpace (searchText))
                    {
                        if (args != null)
                        {
                            // Worked cases: upcoming with Favorites true gives true, and upcoming
                            // otherwise gives false; past with Favorites true gives false, and
                            // past otherwise gives null. So in past mode a null or false argument
                            // sends no favorites value at all.
                            favorites = (PastSelected) ? (args.Favorites.HasValue == true && args.Favorites == true) ? false : (bool?)null : (args.Favorites.HasValue == true && args.Favorites == true) ? true : false;

                            if (string.IsNullOrWhiteSpace (args.Sport))
                            {
                                // With no sport given, no sport is passed. The offset follows the
                                // cache, so after two full pages it is 40.
                                task = Match.GetMatches (limit: 20, offset: allLoadedMatches.Count, completed: PastSelected, favorites: favorites);
                            }
                            else
                            {
                                task = Match.GetMatches (args.Sport, limit: 20, offset: allLoadedMatches.Count, completed: PastSelected, favorites: favorites);
                            }
                        }
                        else
                        {
                            // Without arguments, no favorites value is passed.
                            task = Match.GetMatches (limit: 20, offset: allLoadedMatches.Count, completed: PastSelected);
                        }                            
                    }
                    else
                    {
                        task = Match.GetMatches (limit: 20, offset: allLoadedMatches.Count, completed: PastSelected);
                    }

                    // IsBusy stays true across this await until the finally block runs.
                    var matches = await task;

                    // There are three outcomes. A page with matches is cached and grouped. An
                    // empty first page sets the no-matches state. An empty later page marks the
                    // end of the list.
                    if (matches.Any())
                    {
                        allLoadedMatches.AddRange (matches);
                        AddMatchesToGroup (matches);

                        NoMatches = false;
                        IsLastPage = !matches.Any ();
                    }
                    else if (allLoadedMatches.Count == 0)
                    {
                        NoMatches = true;
                    }
                    else
                    {
                        IsLastPage = true;
                    }
                }
                finally
                {
                    IsBusy = false;
                    IsRefreshing = false;
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException (e);
            }
        }

        /// <summary>
        /// Sets the loading message and starts LoadData without waiting. The next offset comes from
        /// the cache count, so no page number is kept here.
        /// </summary>
        protected override async void LoadMoreData ()
        {
            try
            {
                this.LoadingMessage = "Fetching more games...";
                this.LoadData ();
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException (e);
            }

            return;
        }

        protected override async void ReloadData ()
        {
            try
            {
                // A fresh collection is swapped in before loading because AddMatchesToGroup
                // appends into whatever GroupedMatches currently holds. A load starts again from
                // the first page, as LoadData pages by the count of matches kept.
                GroupedMatches = new ObservableCollection<MatchGroup> ();

                // The cache is kept while a search is shown, so clearing the search can restore
                // it.
                if (!string.IsNullOrWhiteSpace (SearchText))
                {
                    SearchData ();
                }
                else
                {
                    allLoadedMatches.Clear ();
                    LoadData ();
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException (e);
            }

            return;
        }

        /// <summary>
        /// Fetches every match for SearchText in one call, without paging, and appends the filtered
        /// list to the current groups. Callers therefore empty GroupedMatches first, as ReloadData
        /// does.
        /// </summary>
        protected override async void SearchData ()
        {
            try
            {
                var matches = await Match.GetMatches (searchTerms: SearchText);

                // The search call does not split past from upcoming games, so the split is done
                // here by StartDate against UTC now. A match starting exactly now falls in neither
                // list.
                var filteredMatches = matches.Where (m => PastSelected == true
                                                    ? m.StartDate < DateTime.UtcNow : m.StartDate > DateTime.UtcNow);

                // Results go only into the groups and not into allLoadedMatches, so the paging
                // offset is unaffected.
                AddMatchesToGroup (filteredMatches.ToList ());
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException (e);
            }
        }

        /// <summary>
        /// Groups matches by the long date string of StartDate in the current culture; a match with
        /// no StartDate falls under the date of DateTime's default value. Each lookup is a linear
        /// search over the existing groups, and new groups go at the end. Group order is therefore
        /// the order in which dates are first seen: matches on the 5th, 3rd and 5th give groups for
        /// the 5th and then the 3rd.
        /// </summary>
        private void AddMatchesToGroup (List<Match> matches)
        {
            try
            {
                foreach (Match match in matches)
                {
                    var title = match.StartDate.GetValueOrDefault ().ToString ("D");

                    var matchingGroup = GroupedMatches.FirstOrDefault (g => g.Title == title);

                    if (matchingGroup == null)
                    {
                        matchingGroup = new MatchGroup (title);

                        GroupedMatches.Add (matchingGroup);
                    }

                    matchingGroup.Add (match);
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException (e);
            }
        }
    }
}
